/*
 * Signal payload naming the target that InteractableManager removes.
 */
using Game.Entities.Interactable.Interfaces;

namespace Game.Managers.InteractableManager.Signals
{
    public class InteractableDestroyedSignal
    {
        public IInteractableTarget InteractableTarget;
    }
}
