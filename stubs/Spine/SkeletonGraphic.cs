// Stand-in for Spine.Unity.SkeletonGraphic (Spine Unity runtime): a UI skeleton whose AnimationState advances every frame.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    /// <summary>
    /// UI counterpart of SkeletonAnimation: a Graphic (colour, raycastTarget) holding an
    /// <see cref="AnimationState"/> built by Initialize (Awake at the latest), starting
    /// <see cref="startingAnimation"/> and advanced in Update by Time.deltaTime * timeScale.
    /// </summary>
    public class SkeletonGraphic : MaskableGraphic, ISkeletonComponent
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string startingAnimation;
        public bool startingLoop;
        public float timeScale = 1f;
        public bool freeze;

        [NonSerialized] private AnimationState _state;
        [NonSerialized] private bool _isValid;

        public bool IsValid => _isValid;

        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return _state;
            }
        }

        /// <summary>Builds the state; with <paramref name="overwrite"/> an existing one is rebuilt.</summary>
        public void Initialize(bool overwrite)
        {
            if (IsValid && !overwrite)
                return;
            _state?.ClearTracks();
            _state = new AnimationState(SkeletonDataUtility.DataOf(skeletonDataAsset));
            _isValid = true;
            if (!string.IsNullOrEmpty(startingAnimation))
                _state.SetAnimation(0, startingAnimation, startingLoop);
        }

        protected override void Awake()
        {
            base.Awake();
            Initialize(false);
        }

        public virtual void Update()
        {
            if (freeze)
                return;
            Update(Time.deltaTime);
        }

        public virtual void Update(float deltaTime)
        {
            if (!IsValid)
                return;
            _state.Update(deltaTime * timeScale);
        }
    }
}
