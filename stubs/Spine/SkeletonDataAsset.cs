// Stand-in for Spine.Unity.SkeletonDataAsset and ISkeletonComponent (Spine Unity runtime): animation names and durations from asset data.
using System;
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>
    /// Skeleton asset. There is no Spine export here: the stand-in field <see cref="animations"/>
    /// (filled from the JSON asset) lists the animation names and their durations in seconds.
    /// </summary>
    public class SkeletonDataAsset : ScriptableObject
    {
        [Serializable]
        public class AnimationInfo
        {
            public string name;
            public float duration = SkeletonData.DefaultDuration;
        }

        public AnimationInfo[] animations = new AnimationInfo[0];

        [NonSerialized] private SkeletonData _skeletonData;

        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (_skeletonData == null)
            {
                _skeletonData = new SkeletonData();
                if (animations != null)
                {
                    foreach (var info in animations)
                    {
                        if (info != null)
                            _skeletonData.AddAnimation(info.name, info.duration);
                    }
                }
            }

            return _skeletonData;
        }
    }

    public interface ISkeletonComponent
    {
    }

    internal static class SkeletonDataUtility
    {
        public static SkeletonData DataOf(SkeletonDataAsset asset)
        {
            return asset != null ? asset.GetSkeletonData(false) : new SkeletonData();
        }
    }
}
