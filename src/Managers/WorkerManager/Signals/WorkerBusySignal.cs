/*
 * Signal carrying a single IWorker reference to its subscribers.
 */
namespace Game.Managers.WorkerManager.Signals
{
    public class WorkerBusySignal
    {
        public IWorker Worker;
    }
}
