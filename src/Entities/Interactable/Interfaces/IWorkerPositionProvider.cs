/*
 * Worker positions as an array, by int index, or for a specific IWorker. The overload is chosen by
 * the argument's type.
 */
using Game.Managers.WorkerManager;
using UnityEngine;

namespace Game.Entities.Interactable.Interfaces {
    public interface IWorkerPositionProvider {
        Vector3[] GetWorkerPositions();

        Vector3 GetWorkerPosition(int number);

        Vector3 GetWorkerPosition(IWorker worker);
    }
}
