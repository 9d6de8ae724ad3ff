/*
 * Adds a temporary worker while the AdditionalWorker spell runs and removes it when the spell
 * stops. On the start signal it creates a worker at the building for worker type Worker, registers
 * it with both the worker manager and that building, and marks the spell unavailable. On the stop
 * signal it runs a coroutine that first settles the worker's task, then removes the worker and
 * restores availability. Subscriptions are made in the constructor and released in Dispose.
 */
using Game.Entities.Enums;
using Game.Entities.Worker;
using Game.Managers.AsyncManager;
using Game.Managers.BuildingManager;
using Game.Managers.SpellManager.Signals;
using Game.Managers.TaskManager;
using System;
using System.Collections;
using UnityEngine;
using Zenject;

namespace Game.Managers.SpellManager
{
    public class SpellAdditionalWorkerHandler : IDisposable
    {
        private readonly AsyncManager.AsyncManager _asyncManager;
        private readonly BuildingManager.BuildingManager _buildingManager;
        private readonly SignalBus _signalBus;
        private readonly WorkerManager.WorkerManager _workerManager;
        private readonly TaskManager.TaskManager _taskManager;

        /// <summary>
        /// Read by SpellAviabilityHandler. It is false from worker creation until RemoveWorker,
        /// which keeps the spell from being cast again while its worker exists.
        /// </summary>
        private bool _isAviability = true;
        private WorkerManager.IWorker _worker;

        public SpellAdditionalWorkerHandler(AsyncManager.AsyncManager asyncManager, SignalBus signalBus, BuildingManager.BuildingManager buildingManager, WorkerManager.WorkerManager workerManager, TaskManager.TaskManager taskManager)
        {
            _asyncManager = asyncManager;
            _buildingManager = buildingManager;
            _signalBus = signalBus;
            _workerManager = workerManager;
            _taskManager = taskManager;
            
            _signalBus.Subscribe<SpellStartedSignal>(OnSpellStarted);
            _signalBus.Subscribe<SpellStopedSignal>(OnSpellStoped);
        }

        public bool IsAviability()
        {
            return _isAviability;
        }

        public void OnSpellStarted(SpellStartedSignal signal)
        {
            if (signal.SpellType == ESpellType.AdditionalWorker)
            {
                var siteHouse = _buildingManager.GetBuildingForWorkerType(EWorkerType.Worker);
                _worker = _workerManager.CreateWorker(EWorkerType.Worker);
                // The worker is moved to the building's position before it is registered and
                // enters.
                _worker.GetGameObject().transform.position = siteHouse.GetGameObject().transform.position;

                _workerManager.RegisterWorker(_worker);
                siteHouse.RegisteredWorker(_worker);
                siteHouse.WorkerEnter(_worker);
                _isAviability = false;
            }
        }

        public void OnSpellStoped(SpellStopedSignal signal)
        {
            if (signal.SpellType == ESpellType.AdditionalWorker)
            {
                _asyncManager.StartCoroutine(SpellStoped());
            }
        }

        /// <summary>
        /// Order matters here. The building and the worker manager drop the worker before its
        /// object is destroyed, and the reference is cleared last because every earlier step uses
        /// it.
        /// </summary>
        private void RemoveWorker()
        {
            _isAviability = true;
            _buildingManager.GetBuildingForWorkerType(EWorkerType.Worker).UnregisteredWorker(_worker);
            _workerManager.RemoveWorker(_worker);
            (_worker as WorkerFacade)?.WorkerView.SetVisibility(false);
            _asyncManager.DestroyObject(_worker.GetGameObject());
            _worker = null;
        }

        /// <summary>
        /// Has three outcomes. With no task, the worker leaves at once. With a task that is still
        /// pending, preparing or waiting, the task's ignore-cancel flag is cleared and the task at
        /// its target is cancelled before removal. Otherwise the task is under way, so removal
        /// waits frame by frame until the worker is no longer busy.
        /// </summary>
        public IEnumerator SpellStoped()
        {
            var task = _taskManager.GetTaskForWorker(_worker);

            if (task == null)
            {
                RemoveWorker();
                yield break;
            }
            else if (task.GetStatus() == ETaskStatus.Pending ||
                     task.GetStatus() == ETaskStatus.Preparing ||
                     task.GetStatus() == ETaskStatus.WaitingOthers ||
                     task.GetStatus() == ETaskStatus.WaitingCancel)
            {
                task.SetIgnoreCancel(false);
                _taskManager.TryCancelTask(task.GetTarget(), false);

                RemoveWorker();
                yield break;
            }

            yield return new WaitWhile(() => _worker.GetWorkerState().IsBusy());
            RemoveWorker();
        }

        public void Dispose()
        {
            _signalBus.Unsubscribe<SpellStartedSignal>(OnSpellStarted);
            _signalBus.Unsubscribe<SpellStopedSignal>(OnSpellStoped);
        }  
    }
}
