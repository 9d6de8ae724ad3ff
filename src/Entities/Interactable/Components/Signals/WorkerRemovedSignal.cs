/*
 * Carries the removed worker; the icon controller hides its icon and frees it.
 */
using Game.Managers.WorkerManager;

namespace Game.Entities.Interactable.Components.Signals
{
    public class WorkerRemovedSignal
    {
        public IWorker Worker;
    }
}
