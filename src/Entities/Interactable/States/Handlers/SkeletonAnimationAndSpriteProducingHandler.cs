/*
 * Switches an interactable between a static sprite and a Spine skeleton animation while its
 * restoreable tap runs, and stretches the animation to the tap's length. Construct finds the
 * renderers, subscribes to the three tap signals on the shared SignalBus and builds the skeleton.
 * Start freezes track 0 and shows the sprite. A start signal reveals the skeleton and sets its
 * speed, speed-change signals rescale it, and a stop signal freezes and rewinds it and shows the
 * sprite again. _latestNecessaryAnimationTime carries the duration from the start signal to later
 * speed changes.
 */
using Game.UI.RoundBar.Signals;
using Spine.Unity;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.States.Handlers
{
    public class SkeletonAnimationAndSpriteProducingHandler : MonoBehaviour
    {
        /// <summary>
        /// Duration taken from the last matching start signal; speed changes divide by it, so it
        /// only holds a real value after a start for this object.
        /// </summary>
        private float _latestNecessaryAnimationTime;

        private SignalBus _signalBus;

        public SkeletonAnimation SkeletonAnimation;
        public SpriteRenderer SpriteRenderer;

        [Inject]
        public void Construct(SignalBus signalBus)
        {
            _signalBus = signalBus;

            if (SkeletonAnimation == null)
            {
                SkeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
            }

            if (SpriteRenderer == null)
            {
                SpriteRenderer = GetComponentInChildren<SpriteRenderer>();
            }

            _signalBus?.Subscribe<RestoreableTapStartSignal>(OnRestoreableTapStart);
            _signalBus?.Subscribe<RestoreableTapStopSignal>(OnRestoreableTapStop);
            _signalBus?.Subscribe<RestoreableTapSpeedChangedSignal>(OnRestoreableTapSpeedChanged);

            // Builds the skeleton without overwriting existing data, so AnimationState is ready
            // when Start and the signal handlers read track 0.
            SkeletonAnimation?.Initialize(false);
        }

        private void OnRestoreableTapSpeedChanged(RestoreableTapSpeedChangedSignal signal)
        {
            // Signals go to every subscribed handler, so each one reacts only when the signal's
            // state belongs to its own GameObject.
            if (signal.State.GetGameObject() == gameObject)
            {
                var track = SkeletonAnimation.AnimationState.GetCurrent(0);

                if (track != null)
                {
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
                    // Freezes the track and puts it back just after its start, so the next start
                    // plays from the beginning.
                    track.TrackTime = 0.001f;
                }

                SkeletonAnimation.gameObject.SetActive(false);
                SpriteRenderer.enabled = true;
            }
        }

        private void Start()
        {
            var track = SkeletonAnimation.AnimationState.GetCurrent(0);

            if (track != null)
            {
                track.TimeScale = 0;
            }

            SkeletonAnimation.gameObject.SetActive(false);
            SpriteRenderer.enabled = true;
        }

        private void OnRestoreableTapStart(RestoreableTapStartSignal signal)
        {
            if (signal.ResourceTapProviderState.GetGameObject() == gameObject)
            {
                SkeletonAnimation.gameObject.SetActive(true);
                SpriteRenderer.enabled = false;

                var track = SkeletonAnimation.AnimationState.GetCurrent(0);

                if (track != null)
                {
                    _latestNecessaryAnimationTime = signal.Value;
                    // Example: a 2 s animation and a Value of 4 give a scale of 0.5; at Speed 1
                    // one pass of the animation lasts the full 4 s, and at Speed 2 it lasts 2 s.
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
