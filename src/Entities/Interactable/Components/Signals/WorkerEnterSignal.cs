/*
 * Carries the worker that entered; the icon controller marks its icon enabled.
 */
using Game.Managers.WorkerManager;

namespace Game.Entities.Interactable.Components.Signals
{
    public class WorkerEnterSignal
    {
        public IWorker Worker;
    }
}
