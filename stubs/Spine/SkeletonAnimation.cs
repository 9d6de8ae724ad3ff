// Stand-in for Spine.Unity.SkeletonAnimation (Spine Unity runtime): a world-space skeleton whose AnimationState advances every frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>
    /// Holds an <see cref="AnimationState"/> that is built by Initialize (Awake at the latest) and
    /// advanced in Update by Time.deltaTime * timeScale. Setting <see cref="AnimationName"/>
    /// plays that animation on track 0 with <see cref="loop"/>. Without a data asset every
    /// animation name plays for the default duration.
    /// </summary>
    public class SkeletonAnimation : MonoBehaviour, ISkeletonComponent
    {
        public SkeletonDataAsset skeletonDataAsset;
        [SerializeField] protected string _animationName;
        public bool loop;
        public float timeScale = 1f;
        public bool initialFlipX;

        [NonSerialized] private AnimationState _state;
        [NonSerialized] private bool _valid;
        [NonSerialized] private readonly Dictionary<Material, Material> _customMaterialOverride = new Dictionary<Material, Material>();

        public bool valid => _valid;

        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return _state;
            }
        }

        public Dictionary<Material, Material> CustomMaterialOverride => _customMaterialOverride;

        public string AnimationName
        {
            get
            {
                if (!valid)
                    return _animationName;
                var entry = _state.GetCurrent(0);
                return entry == null ? null : entry.Animation.Name;
            }
            set
            {
                Initialize(false);
                if (_animationName == value)
                {
                    var entry = _state.GetCurrent(0);
                    if (entry != null && entry.Loop == loop)
                        return;
                }

                _animationName = value;
                if (string.IsNullOrEmpty(value))
                    _state.ClearTrack(0);
                else
                    _state.SetAnimation(0, value, loop);
            }
        }

        /// <summary>Builds the state; with <paramref name="overwrite"/> an existing one is rebuilt.</summary>
        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
                return;
            _state?.ClearTracks();
            _state = new AnimationState(SkeletonDataUtility.DataOf(skeletonDataAsset));
            _valid = true;
            if (!string.IsNullOrEmpty(_animationName))
                _state.SetAnimation(0, _animationName, loop);
        }

        public virtual void Awake()
        {
            Initialize(false);
        }

        public virtual void Update()
        {
            Update(Time.deltaTime);
        }

        public virtual void Update(float deltaTime)
        {
            if (!valid)
                return;
            _state.Update(deltaTime * timeScale);
        }
    }
}
