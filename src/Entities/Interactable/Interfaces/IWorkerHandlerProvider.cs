/*
 * Worker handler: the current worker count, an IWorker instance and a worker spawn position.
 */
using Game.Managers.WorkerManager;
using UnityEngine;

namespace Game.Entities.Interactable.Interfaces {
    public interface IWorkerHandlerProvider {
        int GetCurrentWorkerCount();

        IWorker GetWorker();

        Vector3 GetWorkerSpawnPosition();
    }
}
