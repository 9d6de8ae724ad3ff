/*
 * Runs an object that switches between its first and last state. From any other state, NextState
 * jumps straight to the last one, starts a countdown from the balance InteractionTime and
 * announces that production has started. When the countdown in Update runs out, it returns to
 * state 0 and announces that production has stopped and that the path has changed. An Acceleration
 * booster scales the countdown speed. Through ISelectStateProvider, other code can block the
 * object, which hides its interaction, hint, outline and bonus.
 */
using System.Linq;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.Signals;
using Game.Entities.Interactable.States;
using Game.Interfaces;
using Game.Managers.BonusManager;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.PathFinding.Signals;
using Game.UI.ProducingBar.Signals;
using UnityEngine;

namespace Game.Entities.Interactable
{
    public class SelectStateController : StateController, ISelectStateProvider
    {
        private bool _isBlocked;
        private float _multiplier = 1f;
        private float _timeout;

        protected override void Update()
        {
            base.Update();

            if (IsLastState())
            {
                // The check comes before the decrement, so the switch happens on the first frame
                // after the timeout goes negative. Example: an InteractionTime of 3 with a
                // multiplier of 2 ends after about 1.5 seconds.
                if (_timeout < 0f)
                {
                    NextState();
                }
                _timeout -= Time.deltaTime * _multiplier;
            }
        }

        public override void AppliedBooster(BoosterType boosterType, params object[] args)
        {
            base.AppliedBooster(boosterType, args);

            if (boosterType == BoosterType.Acceleration)
                _multiplier = (float) args[0];
        }

        void ISelectStateProvider.Blocked()
        {
            _isBlocked = true;
            _signalBus.Fire(new StateChangedSignal());
        }

        void ISelectStateProvider.Unblocked()
        {
            _isBlocked = false;
        }

        bool ISelectStateProvider.IsBlocked()
        {
            // The last two states count as blocked. Example: with three states, only index 0 is
            // free.
            return _isBlocked || _currentState >= States.Length - 2 || !_taskManager.CheckTaskNotDuplicated(this);
        }

        void ISelectStateProvider.NextState()
        {
            // Calls the base rule directly, so advancing through the interface skips this class's
            // jump to the last state and its production signals.
            base.NextState();
        }

        public override bool IsLastState()
        {
            return CurrentState == States.Last();
        }

        public override void NextState()
        {
            if (IsLastState())
            {
                _signalBus.Fire(new ProducingStopSignal()
                {
                    State = CurrentState as BaseState
                });
                SetState(0);
                _signalBus?.Fire(new PathChangedSignal());
            }
            else
            {
                SetState(States.Length - 1);
                var time = (CurrentState as BaseState)?.GetBalanceSettings().InteractionTime;
                // With no BaseState or no settings the timeout is 0, and the state ends on the
                // second Update after this.
                _timeout = time ?? 0f;
                
                
                _signalBus.Fire(new ProducingStartSignal()
                {
                    State = CurrentState as BaseState,
                    Speed = _multiplier,
                    Value = _timeout
                });
            }
        }

        public override void OnInteractionFinished(int multiplier = 1)
        {
            base.OnInteractionFinished(multiplier);
            NextState();
            this._signalBus?.Fire(new UpdateBonusSignal {BonusType = BonusType.MultifunctionalHammer});
        }

        public override bool IsInteractable()
        {
            // Only the flag set through Blocked is checked here, not the wider IsBlocked rule.
            return base.IsInteractable() && !_isBlocked;
        }

        public override bool IsShowingHint()
        {
            return base.IsShowingHint() && !_isBlocked;
        }

        public override bool IsShowingOutline()
        {
            return base.IsShowingOutline() && !_isBlocked;
        }

        public override bool IsAvailableBonus()
        {
            return base.IsAvailableBonus() && !_isBlocked;
        }
        

        public override ResourceStack[] GetProvidedResourcesForDeadlockManager()
        {
            if (this.States.Length > 1)
            {
                if (this.States[1] is IResourceProvider resourceProvider)
                {
                    return resourceProvider.GetProvidedResourcesForDeadlockManager();
                }
            }
            
            return base.GetProvidedResourcesForDeadlockManager();
        }

        public override bool IsInteractableOrWorkingForDeadlockManager()
        {
            return true;
        }
    }
}
