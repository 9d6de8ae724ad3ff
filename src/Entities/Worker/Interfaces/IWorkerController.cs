/*
 * Worker-control contract covering tasks that run, wait on a delay or are cancelled, trips home or
 * to a spawn point, drag-and-drop, teleports and speed multipliers. It also inherits
 * SetTotemMultiplier from ITotemEffectProvider.
 */
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager;
using UnityEngine;

namespace Game.Entities.Worker.Interfaces {
    public interface IWorkerController: ITotemEffectProvider{
        void RunTask (Task task);
        
        float GetLastTimeCurrentTask ();

        void StartExitSequence (GameObject target);

        /// <summary>
        /// Through this interface, omitting withCallback passes true, whatever default an
        /// implementation declares.
        /// </summary>
        void CancelTask (bool withCallback = true);

        void GoToSpawnPoint (Vector3 point);

        void GoToWorkInDelayTask (Task task, float delay);

        void GoHomeTask (float delay);

        void DragAndDrop (Vector3 lastPosition);

        void SetSpeedMultiplier (float multiplier);

        void TeleportationToHome (bool force);

        void Scary ();

        bool IsContainsResources();

        bool IsReturningHome();

        void TeleportWhileReturningHome();

        float GetTotalMultiplier();
    }
}
