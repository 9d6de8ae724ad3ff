/*
 * Lets a state-machine object answer worker and drop queries by forwarding each one to its current
 * state when that state implements the matching interface. Otherwise it falls back to zero
 * workers, no worker, its own position or not droppable. A finished interaction also sends
 * ON_RESOURCE_TASK_FINISHED to the state machine after the base handling.
 */
using Game.Entities.Interactable.Interfaces;
using Game.Managers.WorkerManager;
using UnityEngine;

namespace Game.Entities.Interactable
{
    public class DroppableStateController : StateController, IDroppableTarget, IWorkerHandlerProvider
    {
        public int GetCurrentWorkerCount()
        {
            return (CurrentState as IWorkerHandlerProvider)?.GetCurrentWorkerCount() ?? 0;
        }

        public IWorker GetWorker()
        {
            return (CurrentState as IWorkerHandlerProvider)?.GetWorker() ?? null;
        }

        public Vector3 GetWorkerSpawnPosition()
        {
            return (CurrentState as IWorkerHandlerProvider)?.GetWorkerSpawnPosition() ?? transform.position;
        }

        public bool IsDroppableState()
        {
            return (CurrentState as IDroppableTarget)?.IsDroppableState() ?? false;
        }
        
        public override void OnInteractionFinished(int multiplier = 1)
        {
            base.OnInteractionFinished(multiplier);
            SendFsmEvent("ON_RESOURCE_TASK_FINISHED");
        }
    }
}
