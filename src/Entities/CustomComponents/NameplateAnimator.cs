/*
 * Replays a Spine nameplate animation on track 0 whenever the idle timer fires, and Update skips
 * it while a play is running. The Complete handler rewinds the track, unhooks itself and restarts
 * the timer.
 */
using Game.Helpers;
using Spine.Unity;
using UnityEngine;

namespace Game.Entities.CustomComponents
{
    public class NameplateAnimator : MonoBehaviour
    {
        private readonly Game.Helpers.Timer _timer = new Game.Helpers.Timer(1f, -1);

        public SkeletonAnimation NameplateAnimation;
        private bool _isAnimated;
        public float IdleTimeout = -1;

        private void Awake()
        {
            // A random initial offset below IdleTimeout staggers several nameplates.
            RestartTimer(IdleTimeout > 0 ? Random.Range(0, IdleTimeout) : 0);
        }

        private void OnFishAnimationComplete(Spine.TrackEntry trackentry)
        {
            var current = NameplateAnimation.AnimationState.GetCurrent(0);
            var trackTime = 0f;
            if (current != null)
            {
                trackTime = current.TrackTime;
                current.TrackTime = 0.001f;
                current.Complete -= OnFishAnimationComplete;
            }

            _isAnimated = false;
            // With a positive IdleTimeout, the next wait adds the finished track time: IdleTimeout
            // 4 and track time 1.5 give Restart(5.5). Otherwise Restart gets IdleTimeout alone.
            RestartTimer(IdleTimeout > 0 ? trackTime : 0);
        }

        private void RestartTimer(float increaseTimer = 0)
        {
            _timer.Restart(IdleTimeout + increaseTimer);
        }

        void Update()
        {
            if (_isAnimated || !_timer.Tick(-1))
                return;

            SetFishState();
        }

        private void SetFishState()
        {
            var current = NameplateAnimation.AnimationState.GetCurrent(0);
            if (current != null)
            {
                current.TrackTime = 0.001f;
                current.Complete += OnFishAnimationComplete;
                _isAnimated = true;
            }
        }
    }
}
