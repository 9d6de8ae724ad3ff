/*
 * Cancel command that is never possible. It keeps the base class's empty Execute and only
 * announces itself when created.
 */
using Game.Managers.WorkerManager;
using Zenject;

namespace Game.Systems.CommandSystem
{
    public class UncancelCommand : CancelCommand
    {
        public class Factory : PlaceholderFactory<IWorker, UncancelCommand> { }
        
        public UncancelCommand(IWorker worker, SignalBus signalBus) : base(worker, signalBus)
        {
        }

        public override bool IsPossible()
        {
            return false;
        }
    }
}
