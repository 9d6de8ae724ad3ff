/*
 * Carries a newly created worker; the icon controller gives it a free icon.
 */
using Game.Managers.WorkerManager;

namespace Game.Entities.Interactable.Components.Signals
{
    public class WorkerCreatedSignal
    {
        public IWorker Worker;
    }
}
