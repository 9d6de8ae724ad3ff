/*
 * Carries the worker that left; the icon controller marks its icon disabled.
 */
using Game.Managers.WorkerManager;


namespace Game.Entities.Interactable.Components.Signals
{
    public class WorkerExitSignal
    {
        public IWorker Worker;
    }
}
