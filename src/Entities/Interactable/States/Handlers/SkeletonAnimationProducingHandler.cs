/*
 * Drives a Spine skeleton's first track from restoreable tap signals so that one pass of the
 * animation matches the tap's duration. Construct subscribes to the start, stop and speed-change
 * signals on the SignalBus. Start freezes the track. A start signal records the duration, sets
 * TimeScale and rewinds; a speed change rescales from the stored duration; a stop freezes and
 * rewinds. OnDestroy removes the subscriptions so the bus stops calling into the destroyed
 * component.
 */
using Game.UI.RoundBar.Signals;
using Spine.Unity;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.States.Handlers
{
    public class SkeletonAnimationProducingHandler : MonoBehaviour
    {
        /// <summary>
        /// Value from the latest matching start signal, reused by speed changes to recompute the
        /// base scale.
        /// </summary>
        private float _latestNecessaryAnimationTime;

        private SignalBus _signalBus;

        public SkeletonAnimation SkeletonAnimation;

        [Inject]
        public void Construct(SignalBus signalBus)
        {
            _signalBus = signalBus;

            if (SkeletonAnimation == null)
            {
                SkeletonAnimation = GetComponent<SkeletonAnimation>();
            }

            _signalBus?.Subscribe<RestoreableTapStartSignal>(OnRestoreableTapStart);
            _signalBus?.Subscribe<RestoreableTapStopSignal>(OnRestoreableTapStop);
            _signalBus?.Subscribe<RestoreableTapSpeedChangedSignal>(OnRestoreableTapSpeedChanged);

            SkeletonAnimation?.Initialize(false);
        }

        private void OnRestoreableTapSpeedChanged(RestoreableTapSpeedChangedSignal signal)
        {
            // Handles only signals whose state lives on this GameObject.
            if (signal.State.GetGameObject() == gameObject)
            {
                var track = SkeletonAnimation.AnimationState.GetCurrent(0);

                if (track != null)
                {
                    // Same formula as the start handler with the new speed: a 3 s animation over a
                    // stored 6 s gives 0.5, and a Value of 3 makes TimeScale 1.5.
                    var necessaryScale = track.Animation.Duration / _latestNecessaryAnimationTime;
                    track.TimeScale = necessaryScale * signal.Value;
                }
            }
        }

        private void OnRestoreableTapStop(RestoreableTapStopSignal signal)
        {
            if (signal.ResourceTapProviderState.GetGameObject() == gameObject)
            {
                var track = SkeletonAnimation.AnimationState.GetCurrent(0);

                if (track != null)
                {
                    track.TimeScale = 0;
                    track.TrackTime = 0.001f;
                }
            }
        }

        private void Start()
        {
            var track = SkeletonAnimation.AnimationState.GetCurrent(0);

            if (track != null)
            {
                // Freezes whatever animation the skeleton begins with until a tap starts.
                track.TimeScale = 0;
            }
        }

        private void OnRestoreableTapStart(RestoreableTapStartSignal signal)
        {
            if (signal.ResourceTapProviderState.GetGameObject() == gameObject)
            {
                var track = SkeletonAnimation.AnimationState.GetCurrent(0);

                if (track != null)
                {
                    _latestNecessaryAnimationTime = signal.Value;
                    var necessaryScale = track.Animation.Duration / signal.Value;
                    track.TimeScale = necessaryScale * signal.Speed;
                    track.TrackTime = 0.001f;
                }
            }
        }

        private void OnDestroy()
        {
            _signalBus?.Unsubscribe<RestoreableTapStartSignal>(OnRestoreableTapStart);
            _signalBus?.Unsubscribe<RestoreableTapStopSignal>(OnRestoreableTapStop);
            _signalBus?.Unsubscribe<RestoreableTapSpeedChangedSignal>(OnRestoreableTapSpeedChanged);
        }
    }
}
