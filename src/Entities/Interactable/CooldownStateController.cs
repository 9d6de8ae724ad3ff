/*
 * Advances a forward state machine on its own once a cooldown state reports completion. If an
 * interaction finishes while a cooldown state is current, the finish goes to that state and the
 * object is destroyed instead of advancing.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.States;

namespace Game.Entities.Interactable
{
    public class CooldownStateController : ForwardStateController
    {
        public override void OnInteractionFinished(int multiplier = 1)
        {
            if (CurrentState is CooldownState)
            {
                (CurrentState as IInteractableTarget)?.OnInteractionFinished(multiplier);
                SafeDestroy();
            }
            else
            {
                base.OnInteractionFinished(multiplier);
            }
        }

        protected override void Tick()
        {
            base.Tick();

            if ((CurrentState as CooldownState)?.IsCompleted ?? false)
                NextState();
        }
    }
}
