/*
 * Plays a Spine animation on track 0 once per idle period, but only while availability is on.
 * Start freezes the track at a fixed frame. SetState rewinds it, runs it at speed 1.1 and hooks
 * Complete, which rewinds and freezes it again. Availability flips on each AviabilityChangedSignal
 * from the SignalBus, and turning it on plays the animation at once; OnDestroy drops the
 * subscription.
 */
using Game.Entities.Interactable.Signals;
using Game.Helpers;
using Spine.Unity;
using UnityEngine;
using Zenject;

namespace Game.Entities.CustomComponents
{
    public class ForwardItemAnimator : MonoBehaviour
    {
        private readonly Game.Helpers.Timer _timer = new Game.Helpers.Timer(1f, -1);

        public SkeletonAnimation Animation;
        private bool _isAnimated;
        private bool _isAviability;
        public float IdleTimeout = -1;
        private bool _isRestart;
        private SignalBus _signalBus;

        [Inject]
        public void Construct(SignalBus signalBus)
        {
            _signalBus = signalBus;
            // Idle replays in Update need a positive IdleTimeout; the default -1 leaves only the
            // availability signal to start the animation.
            _isRestart = IdleTimeout > 0f;
            _signalBus.Subscribe<AviabilityChangedSignal>(OnAviabilityChanged);
        }
        
        private void Awake()
        {
            // With a positive IdleTimeout, the first wait is IdleTimeout plus a random extra below
            // it (4 gives 4 to 8), which staggers instances.
            RestartTimer(IdleTimeout > 0 ? Random.Range(0, IdleTimeout) : 0);
        }

        private void Start()
        {
            var current = Animation.AnimationState.GetCurrent(0);
            if (current != null)
            {
                current.TrackTime = 1f;
                current.TimeScale = 0f;
            }
        }

        private void OnAnimationComplete(Spine.TrackEntry trackentry)
        {
            var current = Animation.AnimationState.GetCurrent(0);
            var trackTime = 0f;
            if (current != null)
            {
                trackTime = current.TrackTime;
                current.TrackTime = 0.001f;
                current.TimeScale = 0f;
                current.Complete -= OnAnimationComplete;
            }

            _isAnimated = false;
            if (!_isRestart)
            {
                RestartTimer(IdleTimeout > 0 ? trackTime : 0);
            }
        }

        private void RestartTimer(float increaseTimer = 0)
        {
            _timer.Restart(IdleTimeout + increaseTimer);
        }

        void Update()
        {
            if (!_isRestart || _isAnimated || !_isAviability || !_timer.Tick(-1))
                return;

            SetState();
        }

        private void SetState()
        {
            var current = Animation.AnimationState.GetCurrent(0);
            if (current != null)
            {
                current.TrackTime = 0.001f;
                current.TimeScale = 1.1f;
                current.Complete += OnAnimationComplete;
                _isAnimated = true;
            }
        }

        private void OnAviabilityChanged(AviabilityChangedSignal signal)
        {
            // The signal's contents are not read. Every signal flips the flag, so the state stays
            // correct only if on and off signals alternate.
            _isAviability = !_isAviability;
            if (_isAviability)
            {
                SetState();
            }
        }

        public void OnDestroy()
        {
            _signalBus.Unsubscribe<AviabilityChangedSignal>(OnAviabilityChanged);
        }
    }
}
