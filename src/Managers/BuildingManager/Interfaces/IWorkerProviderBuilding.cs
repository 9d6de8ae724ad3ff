/*
 * Worker-providing building. It combines IBuilding and IWorkerPositionProvider, so implementers
 * also supply worker positions, and it adds the provided worker type, enter/exit and
 * register/unregister pairs, and two separate worker counts.
 */
using Game.Entities.Enums;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.WorkerManager;

namespace Game.Managers.BuildingManager.Interfaces {
    public interface IWorkerProviderBuilding: IBuilding, IWorkerPositionProvider {
        bool IsProvideWorkers ();

        EWorkerType GetProvidedWorkerType ();
        
        void WorkerEnter (IWorker worker);
        
        void WorkerExit (IWorker worker);
        
        void RegisteredWorker (IWorker worker);
        
        void UnregisteredWorker (IWorker worker);
        
        int WorkerCount();
        
        int WorkerInBuildingCount();
    }
}
