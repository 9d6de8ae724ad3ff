/*
 * Signal payload carrying the target that InteractableManager registers.
 */
using Game.Entities.Interactable.Interfaces;

namespace Game.Managers.InteractableManager.Signals
{
    public class InteractableCreatedSignal
    {
        public IInteractableTarget InteractableTarget;
    }
}
