/*
 * Makes a created hero pass straight through the building. Creation names and stores the worker,
 * fires WorkerCreatedSignal and runs WorkerEnter. WorkerEnter adds the worker to the in-building
 * set, fires the enter signal and immediately calls the worker's own WorkerExit. WorkerExit
 * removes the worker and fires the exit signal, and all three signals use TryFire.
 */
using Game.Entities.Interactable.Components.Signals;
using Game.Entities.Settings;
using Game.Entities.Worker;
using Game.Managers.WorkerManager;

namespace Game.Entities.Interactable
{
    public class HeroBuilding : WorkerBuilding
    {
        protected override void CreatedWorker(IWorker worker)
        {
            worker.GetGameObject().name = $"Hero{_workers.Count}";
            _workers.Add(worker);
            (worker as WorkerFacade)?.SetSpeedMultiplier(_boosterMultiplier);

            _signalBus.TryFire(new WorkerCreatedSignal {Worker = worker});

            worker.BuildingRegister(this);

            WorkerEnter(worker);
        }

        public override void WorkerEnter(IWorker worker)
        {
            _workersInBuilding.Add(worker);
            worker.WorkerEnter();
            
            _signalBus.TryFire(new WorkerEnterSignal {Worker = worker});

            worker.WorkerExit();
        }

        public override void WorkerExit(IWorker worker)
        {
            _workersInBuilding.Remove(worker);
            
            _signalBus.TryFire(new WorkerExitSignal {Worker = worker});
        }
    }
}
