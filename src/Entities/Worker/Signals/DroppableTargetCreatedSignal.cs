/*
 * Signal whose payload is a single public interactable target field.
 */
using Game.Entities.Interactable.Interfaces;

namespace Game.Entities.Worker.Signals
{
    public class DroppableTargetCreatedSignal
    {
        public IInteractableTarget InteractableTarget;
    }
}
