/*
 * A worker that runs, cancels and reports its current task, moves to a spawn point or an exit
 * target, and tracks entering and leaving a building. GetLastTimeCurrentTask, GetSpeed and
 * GetInteractMultiplier expose timing and rate figures. GetIconStack and IsWorkerBlocked expose
 * its display and blocked state.
 */
using Game.Entities.Enums;
using Game.Entities.Interactable.Components;
using Game.Managers.BuildingManager.Interfaces;
using Game.Managers.TaskManager;
using UnityEngine;

namespace Game.Managers.WorkerManager
{
    public interface IWorker
    {
        EWorkerType GetWorkerType();
        EWorkerState GetWorkerState();
        void SetWorkerType(EWorkerType workerType);
        void RunTask(Task task);
        void StartExitSequence(GameObject exitTarget);
        void GoToSpawnPoint(Vector3 point);
        void CancelTask();
        Task GetCurrentTask();
        float GetLastTimeCurrentTask();
        float GetSpeed();
        GameObject GetGameObject();
        IconStack GetIconStack();
        bool IsWorkerBlocked();
        bool IsWorkerInBuilding();
        /// <summary>
        /// Links the worker to an IWorkerProviderBuilding. WorkerEnter and WorkerExit are separate
        /// calls for the moves in and out.
        /// </summary>
        void BuildingRegister(IWorkerProviderBuilding building);
        void WorkerEnter();
        void WorkerExit();
        void Scary();
        float GetInteractMultiplier();
    }
}
