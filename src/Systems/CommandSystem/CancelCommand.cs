/*
 * Base for the cancel commands. Its constructor announces the new command through
 * CancelCommandCreatedSignal. It also supplies defaults that subclasses override: Tick and Execute
 * do nothing, and IsPossible returns true.
 */
using Game.Managers.CancelManager;
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager;
using Zenject;

namespace Game.Systems.CommandSystem
{
    

    public class CancelCommand : ICommand, ITickable
    {
        protected const float TIME_TO_BONUS_SHOW = 10f;

        protected readonly SignalBus _signalBus;
        protected readonly IWorker _worker;

        public CancelCommand(IWorker worker, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _worker = worker;
            // Runs before any subclass constructor body, so handlers see the subclass's field
            // initializers but not the fields its constructor assigns.
            _signalBus.Fire(new CancelCommandCreatedSignal
            {
                CancelCommand = this
            });
        }

        public virtual void Tick()
        {
        }

        public IWorker GetWorker()
        {
            return _worker;
        }

        public virtual bool IsPossible()
        {
            return true;
        }

        public virtual void Execute()
        {
        }
    }
}
