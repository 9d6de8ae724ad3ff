/*
 * Delays each forward step by Timeout seconds: NextState only exits the current state and starts a
 * countdown, and Tick makes the switch when the countdown runs out. While the switch is pending
 * the object is neither interactable nor outlined. Past the last state the object is destroyed
 * instead of advanced.
 */
using Game.Entities.Interactable.Signals;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable
{
    public class ForwardStateControllerWithDelay : ForwardStateController
    {
        public float Timeout = 1f;
        private float _timeout;
        private State _state;
        
        enum State
        {
            Current,
            Next
        }
        
        [Inject]
        private MaterialAnimator _materialAnimator;

        /// <summary>
        /// Does not call the base NextState, so the layer decrement and realignment done there on
        /// reaching the last state do not happen on this path.
        /// </summary>
        public override void NextState()
        {
            _timeout = Timeout;
            _state = State.Next;
            CurrentState.Exit();
        }

        public override bool IsInteractable()
        {
            return base.IsInteractable() && _state == State.Current;
        }

        public override bool IsShowingOutline()
        {
            return base.IsShowingOutline() && _state == State.Current;
        }

        protected override void Tick()
        {
            base.Tick();

            if (_state == State.Next)
            {
                _timeout -= Time.deltaTime;

                if (_timeout <= 0)
                {
                    NextStateAfterDelay();
                    _state = State.Current;
                }
            }
        }

        private void NextStateAfterDelay()
        {
            CurrentState.GetGameObject().SetActive(false);
            if (_currentState < States.Length - 1)
            {
                _currentState++;
                CurrentState.GetGameObject().SetActive(true);
                CurrentState.Enter();
                if (IsLightRestorable)
                {
                    StartLightRestorable();
                }
                _signalBus.Fire(new StateChangedSignal());
            }
            else
            {
                SafeDestroy();
            }

            // Checked after the switch, so with Timeout 1 the finish event fires about a second
            // after NextState, when the last state has just become active.
            if (IsLastState())
            {
                SendFsmEvent("ON_RESOURCE_TASK_FINISHED");
            }
        }
    }
}
