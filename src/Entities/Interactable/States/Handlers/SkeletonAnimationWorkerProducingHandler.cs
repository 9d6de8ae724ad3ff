/*
 * Polls, every frame, whether the BaseState on this object is interacting. When interaction
 * begins, track 0 restarts from near zero at double speed; when it ends, the track freezes. _state
 * remembers the last transition, so the track changes only when interaction changes.
 */
using Spine.Unity;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.States.Handlers
{
    public class SkeletonAnimationWorkerProducingHandler : MonoBehaviour
    {
        private enum EState
        {
            Start,
            Stop
        }

        private float _latestNecessaryAnimationTime;

        private SignalBus _signalBus;
        private EState _state = EState.Stop;
        public SkeletonAnimation SkeletonAnimation;

        private BaseState _baseState;
        [Inject]
        public void Construct(SignalBus signalBus)
        {
            _signalBus = signalBus;
            // BaseState must be on this same object, since Update reads it every frame.
            _baseState = GetComponent<BaseState>();

            if (SkeletonAnimation == null)
            {
                SkeletonAnimation = GetComponent<SkeletonAnimation>();
            }

            SkeletonAnimation?.Initialize(false);
        }


        /// <summary>
        /// Frozen at start, so the animation moves only during an interaction.
        /// </summary>
        private void Start()
        {
            var trackEntry = SkeletonAnimation.AnimationState.GetCurrent(0);
            if (trackEntry != null)
            {
                trackEntry.TimeScale = 0;
            }
        }

        private void Update()
        {
            if (_baseState.IsInteractaion() && _state == EState.Stop)
            {
                OnInteractionStart();
            }
            if (!_baseState.IsInteractaion() && _state == EState.Start)
            {
                OnInteractionStop();
            }
        }
        private void OnInteractionStart()
        {
            _state = EState.Start;
            var trackEntry = SkeletonAnimation.AnimationState.GetCurrent(0);
            if (trackEntry != null)
            {
                trackEntry.TimeScale = 2;
                // Setting TrackTime just past zero restarts the animation from its beginning on
                // each new interaction.
                trackEntry.TrackTime = 0.001f;
            }
        }

        private void OnInteractionStop()
        {
            _state = EState.Stop;
            var trackEntry = SkeletonAnimation.AnimationState.GetCurrent(0);
            if (trackEntry != null)
            {
                trackEntry.TimeScale = 0;
            }
        }
    }
}
