/*
 * Passes each finished interaction to the current state first. A ManyInteractState advances only
 * once its interaction has ended and is complete, and one that ended incomplete is reset to try
 * again. Other states advance at once. Every call refreshes the hammer bonus, and the base
 * OnInteractionFinished is not called.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using UnityEngine;

namespace Game.Entities.Interactable
{
    public class ManyInteractController : ForwardStateController
    {
        public override void OnInteractionFinished(int multiplier = 1)
        {
            (CurrentState as IInteractableTarget)?.OnInteractionFinished(multiplier);

            States.ManyInteractState manyInteractState = CurrentState as States.ManyInteractState;

            if (manyInteractState != null)
            {
                if (manyInteractState.IsEndInteraction())
                {
                    if (manyInteractState.IsCompleted())
                    {
                        NextState();
                    }
                    else
                    {
                        manyInteractState.ResetState();
                    }
                }
            }
            else
            {
                NextState();
            }
            
            _signalBus?.Fire(new UpdateBonusSignal { BonusType = BonusType.MultifunctionalHammer });
        }
    }
}
