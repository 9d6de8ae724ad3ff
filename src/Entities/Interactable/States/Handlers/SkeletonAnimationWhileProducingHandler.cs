/*
 * Plays a Spine animation only while this object's producing state runs. Start freezes track 0.
 * Start and stop signals set its TimeScale to 1 or 0, and a speed change sets 0 or 1. Each handler
 * acts only when the signal's state belongs to this game object.
 */
using Game.UI.RoundBar.Signals;
using Spine.Unity;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.States.Handlers
{
    public class SkeletonAnimationWhileProducingHandler : MonoBehaviour
    {
        private float _latestNecessaryAnimationTime;

        private SignalBus _signalBus;
        public SkeletonAnimation SkeletonAnimation;

        [Inject]
        public void Construct(SignalBus signalBus)
        {
            _signalBus = signalBus;
            // Falls back to a SkeletonAnimation on the same object when none is assigned in the
            // Inspector.
            if (SkeletonAnimation == null)
            {
                SkeletonAnimation = GetComponent<SkeletonAnimation>();
            }

            _signalBus?.Subscribe<RestoreableTapStartSignal>(OnProducingStart);
            _signalBus?.Subscribe<RestoreableTapStopSignal>(OnProducingStop);
            _signalBus?.Subscribe<RestoreableTapSpeedChangedSignal>(OnProducingSpeedChanged);

            // Initialized here so that AnimationState can be read by Start and by the signal
            // handlers.
            SkeletonAnimation?.Initialize(false);
        }


        private void OnProducingStop(RestoreableTapStopSignal signal)
        {
            if (signal.ResourceTapProviderState.GetGameObject() == gameObject)
            {
                var trackEntry = SkeletonAnimation.AnimationState.GetCurrent(0);
                if (trackEntry != null)
                {
                    trackEntry.TimeScale = 0;
                }
            }
        }

        /// <summary>
        /// Freezes the animation until a producing start signal arrives.
        /// </summary>
        private void Start()
        {
            var trackEntry = SkeletonAnimation.AnimationState.GetCurrent(0);
            if (trackEntry != null)
            {
                trackEntry.TimeScale = 0;
            }
        }

        private void OnProducingStart(RestoreableTapStartSignal signal)
        {
            if (signal.ResourceTapProviderState.GetGameObject() == gameObject)
            {
                var trackEntry = SkeletonAnimation.AnimationState.GetCurrent(0);
                if (trackEntry != null)
                {
                    trackEntry.TimeScale = 1;
                }
            }
        }

        private void OnProducingSpeedChanged(RestoreableTapSpeedChangedSignal signal)
        {
            if (signal.State.GetGameObject() == gameObject)
            {
                var trackEntry = SkeletonAnimation.AnimationState.GetCurrent(0);
                if (trackEntry != null)
                {
                    // Speed only switches playback on or off and never scales it: a magnitude
                    // below 0.001 counts as stopped. For example, 0.0005 gives 0, while 0.5 or −2
                    // gives 1.
                    trackEntry.TimeScale = Mathf.Abs(signal.Value) < 0.001f ? 0 : 1;
                }
            }
        }


        private void OnDestroy()
        {
            _signalBus?.Unsubscribe<RestoreableTapStartSignal>(OnProducingStart);
            _signalBus?.Unsubscribe<RestoreableTapStopSignal>(OnProducingStop);
            _signalBus?.Unsubscribe<RestoreableTapSpeedChangedSignal>(OnProducingSpeedChanged);
        }
    }
}
