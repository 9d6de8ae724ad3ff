/*
 * Signal fired by WorkerManager.RegisterWorker with the newly registered worker.
 */
namespace Game.Managers.WorkerManager.Signals
{
    public class WorkerCreatedSignal
    {
        public IWorker Worker;
    }
}
