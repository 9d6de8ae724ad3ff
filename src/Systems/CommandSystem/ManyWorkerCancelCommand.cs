/*
 * Cancel command that is always possible and has no timer. Execute cancels the worker's task and
 * then fires WorkerFreeSignal, so listeners can treat the worker as free.
 */
using Game.Managers.WorkerManager;
using Game.Managers.WorkerManager.Signals;
using Zenject;
#pragma warning disable 618

namespace Game.Systems.CommandSystem
{
    public class ManyWorkerCancelCommand : CancelCommand
    {
        public class Factory : PlaceholderFactory<IWorker, ManyWorkerCancelCommand> { }
        
        public ManyWorkerCancelCommand(IWorker worker, SignalBus signalBus) : base(worker, signalBus)
        {
        }
        
        public override void Execute()
        {
            _worker.CancelTask();
            _signalBus.Fire(new WorkerFreeSignal() {Worker = _worker});
        }
    }
    
    
}
