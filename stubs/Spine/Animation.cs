// Stand-in for Spine.Animation and Spine.SkeletonData (Spine runtime): named animations with durations, no bones.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; }

        /// <summary>Length of the animation in seconds.</summary>
        public float Duration { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// The animations of one skeleton. Since no Spine export exists here, a name that is not listed
    /// is answered with a new animation of <see cref="DefaultDuration"/> seconds.
    /// </summary>
    public class SkeletonData
    {
        public const float DefaultDuration = 1f;

        private readonly Dictionary<string, Animation> _animations = new Dictionary<string, Animation>();

        public void AddAnimation(string name, float duration)
        {
            if (!string.IsNullOrEmpty(name))
                _animations[name] = new Animation(name, duration);
        }

        public Animation FindAnimation(string animationName)
        {
            if (animationName == null)
                return null;
            if (!_animations.TryGetValue(animationName, out var animation))
            {
                animation = new Animation(animationName, DefaultDuration);
                _animations[animationName] = animation;
            }

            return animation;
        }
    }
}
