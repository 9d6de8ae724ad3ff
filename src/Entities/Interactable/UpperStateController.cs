/*
 * Controls a building that climbs through its states one interaction at a time and stops at the
 * last. Each finished interaction fires a bonus update for the multifunctional hammer, including
 * at the last state.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.States;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.PathFinding;

namespace Game.Entities.Interactable
{
    public class UpperStateController : StateController
    {
        public override void OnInteractionFinished(int multiplier = 1)
        {
            base.OnInteractionFinished(multiplier);

            if (!IsLastState())
            {
                NextState();
            }
            _signalBus?.Fire(new Managers.BonusManager.Signals.UpdateBonusSignal() {BonusType = BonusType.MultifunctionalHammer});
        }

        public override bool IsAvailableBonus()
        {
            return base.IsAvailableBonus() && IsInteractable();
        }

        public override bool IsCountGoals()
        {
            var state = GetCurrentState() as IInteractableTarget;
            return state == null || !state.IsInteractable() || !state.GetGameObject().activeSelf;
        }

        public override bool IsPathWillUnblocked()
        {
            if (GetCurrentStateIndex() + 1 == GetStatesCount())
            {
                return true;
            }

            // On the last state this returns true. Otherwise the next state must be a BaseState
            // with Attached false, because a null from ?. compares unequal to false.
            return ((States[GetCurrentStateIndex() + 1] as BaseState)?.GetPathSettings().Attached == false);
        }

        public override void ToEndState()
        {
            // Steps through NextState one state at a time rather than jumping, so each
            // intermediate transition runs.
            while (!IsLastState())
            {
                NextState();
            }
        }
    }
}
