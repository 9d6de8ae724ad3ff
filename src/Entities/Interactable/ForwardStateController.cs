/*
 * Moves an interactable strictly forward through its state list: each finished interaction
 * advances one state and refreshes the hammer bonus. Path queries look at the path settings of the
 * next state or the last state. On arriving at the last state it lowers its layer by one and
 * realigns itself, and DontExitFromLastState makes the last state final.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Systems.VirtualSortingSystem;

namespace Game.Entities.Interactable
{
    public class ForwardStateController : StateController
    {
        public bool DontExitFromLastState = false;
        
        public override void OnInteractionFinished(int multiplier = 1)
        {
            base.OnInteractionFinished(multiplier);
            NextState();
            
            _signalBus?.Fire(new UpdateBonusSignal { BonusType = BonusType.MultifunctionalHammer });
        }

        public override bool IsAvailableBonus()
        {
            return base.IsAvailableBonus() && IsInteractable();
        }

        public override bool IsCountGoals()
        {
            return !(GetCurrentState() is IInteractableTarget interactableTarget && interactableTarget.IsInteractable() && interactableTarget.GetGameObject().activeSelf);
        }

        public override bool IsPathWillUnblocked()
        {
            var nextStateIndex = GetCurrentStateIndex() + 1;
            // True when the current state is the last one, or when the next state is a BaseState
            // whose path settings are not attached. For example, with 3 states at index 2 the next
            // index is 3, which equals the count.
            return nextStateIndex == GetStatesCount() || (States[nextStateIndex] as States.BaseState)?.GetPathSettings().Attached == false;
        }

        public override bool IsPathWillBeUnlockedDuringGameplay()
        {
            var lastStateIndex = GetStatesCount() - 1;
            return (States[lastStateIndex] as States.BaseState)?.GetPathSettings().Attached ?? false;
        }

        public override void NextState()
        {
            if (IsLastState() && DontExitFromLastState)
            {
                return;
            }
            
            base.NextState();

            if (IsLastState())
            {
                Layer--;
                _alignManager.Realign(this);
            }
        }

        public override void ToEndState()
        {
            // Once the loop reaches the last state, one more NextState runs if the object is still
            // interactable; DontExitFromLastState turns that call into a no-op.
            while (!IsLastState())
            {
                NextState();
            }
            
            if (IsInteractable())
            {
                NextState();
            }
        }
    }
}
