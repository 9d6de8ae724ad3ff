using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable
{
    /// <summary>
    /// On reaching the last state it waits Timeout seconds, fading alpha during the part after
    /// FadeTimeout, then steps past the last state.
    /// </summary>
    public class FinalAnimationStateController : ForwardStateController
    {
        public float Timeout = 1.55f;
        public float FadeTimeout = 1f;
        private float _timeout;
        private float _fadeTimeout;

        [Inject]
        private MaterialAnimator _materialAnimator;

        public override void NextState()
        {
            base.NextState();

            // Entering the last state starts the countdown and marks the object as no longer
            // alive.
            if (GetCurrentStateIndex() == GetStatesCount() - 1)
            {
                _timeout = Timeout;
                _fadeTimeout = FadeTimeout;
                _isAlive = false;
            }
        }

        protected override void Tick()
        {
            base.Tick();

            if (_timeout > 0)
            {
                _timeout -= Time.deltaTime;

                // A copy of FadeTimeout counts down first; after that alpha is remaining time over the fade
                // span, e.g. 1.55 and 1 give a span of about 0.55, so alpha falls from 1 to 0.
                if (_fadeTimeout < 0)
                {
                    _materialAnimator.SetAlpha(_timeout / (Timeout - FadeTimeout));
                }
                else
                {
                    _fadeTimeout -= Time.deltaTime;
                }

                if (_timeout <= 0)
                {
                    NextState();
                }
            }
        }
    }
}
