/*
 * Switches a GameObject between an idle top object and a Spine fish animation. Awake shows the top
 * and starts the idle timer with a random length. When Update sees the timer's Tick report true,
 * it shows the fish, rewinds track 0 and hooks Complete. That handler then swaps back to the top
 * and draws a new idle length, so each cycle adds and removes one handler.
 */
using Game.Helpers;
using Spine.Unity;
using UnityEngine;

namespace Game.Entities.CustomComponents
{
    public class FishAnimator : MonoBehaviour
    {
        private readonly Game.Helpers.Timer _timer = new Game.Helpers.Timer(1f, -1);

        public SkeletonAnimation FishAnimation;
        public GameObject FishGameObject;
        public GameObject TopGameObject;
        public float IdleTimeoutMax = 15;
        public float IdleTimeoutMin = 5;

        private void Awake()
        {
            RestartTimer();
            SetTopState();
        }

        private void Start()
        {
            var animator = TopGameObject.GetComponent<Animator>();
            // Restarts the top's current Animator state at a random normalized time, so several
            // instances don't move in step.
            if (animator != null)
                animator.Play(animator.GetCurrentAnimatorStateInfo(0).fullPathHash, 0, Random.Range(0.0f, 1.0f));
        }

        private void OnFishAnimationComplete(Spine.TrackEntry trackentry)
        {
            var current = FishAnimation.AnimationState.GetCurrent(0);
            if (current != null)
            {
                current.TrackTime = 0.001f;
                // Unhooking here keeps only one Complete handler attached per cycle, since
                // SetFishState adds a new one each time.
                current.Complete -= OnFishAnimationComplete;
            }

            SetTopState();
            RestartTimer();
        }

        private void SetTopState()
        {
            FishGameObject.SetActive(false);
            TopGameObject.SetActive(true);
        }

        private void RestartTimer()
        {
            _timer.Restart(Random.Range(IdleTimeoutMin, IdleTimeoutMax));
        }

        void Update()
        {
            if (!_timer.Tick(-1))
                return;

            SetFishState();

        }

        private void SetFishState()
        {
            TopGameObject.SetActive(false);

            FishGameObject.SetActive(true);
            var current = FishAnimation.AnimationState.GetCurrent(0);
            if (current != null)
            {
                current.TrackTime = 0.001f;
                current.Complete += OnFishAnimationComplete;
            }
        }
    }
}
