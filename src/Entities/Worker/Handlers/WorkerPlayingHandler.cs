/*
 * Watches path, task and worker-free signals and sends a worker home when the route between it and
 * its provider building is blocked. CheckPathStatus underlies every decision. Blocked workers are
 * teleported home unless the game is in Victory, waiting workers walk home once the path is Ok
 * again, and pending tasks whose targets became unreachable are cancelled. Subscriptions are made
 * in the constructor and removed in Dispose.
 */
using System;
using System.Linq;
using Game.Entities.Enums;
using Game.Managers.BuildingManager;
using Game.Managers.BuildingManager.Interfaces;
using Game.Managers.GameManager;
using Game.Managers.PathFinding;
using Game.Managers.PathFinding.Interfaces;
using Game.Managers.PathFinding.Signals;
using Game.Managers.TaskManager;
using Game.Managers.TaskManager.Signals;
using Game.Managers.WorkerManager.Signals;
using Game.UI.Hint;
using UnityEngine;
using Zenject;

namespace Game.Entities.Worker.Handlers
{
	public class WorkerPlayingHandler : IDisposable
	{
		public WorkerPlayingHandler(WorkerFacade workerFacade, SignalBus signalBus, BuildingManager buildingManager, TaskManager taskManager, IPathGraph pathGraph, GameManager gameManager)
		{
			_workerFacade = workerFacade;
			_signalBus = signalBus;
			_buildingManager = buildingManager;
			_taskManager = taskManager;
			_gameManager = gameManager;
			_pathGraph = pathGraph;

			_signalBus?.Subscribe<PathChangedSignal>(OnPathChanged);
			_signalBus?.Subscribe<WorkerFreeSignal>(OnWorkerFree);
			_signalBus?.Subscribe<TaskStatusChangedSignal>(OnTaskStatusChanged);
		}

		public void Dispose()
		{
			_signalBus?.Unsubscribe<PathChangedSignal>(OnPathChanged);
			_signalBus?.Unsubscribe<WorkerFreeSignal>(OnWorkerFree);
			_signalBus?.Unsubscribe<TaskStatusChangedSignal>(OnTaskStatusChanged);
		}

		public bool IsBlockedOrWillBlocked()
		{
			// Updated only by OnPathChanged for workers not in the Waiting state, so it keeps its
			// last value in between.
			return _isBlocked;
		}

		public void OnTaskStatusChanged(TaskStatusChangedSignal signal)
		{
			// Reacts only to a Finished task that lists this worker among its assigned workers.
			if (_workerFacade.WorkerModel.GetWorkerState() != EWorkerState.Waiting && signal.ETaskStatus == ETaskStatus.Finished && signal.Task.GetAssignedWorkers().Any(x => x == _workerFacade))
			{
				if (CheckPathStatus() == Path.EPathStatus.Blocked)
				{
					if(_gameManager.GetCurrentState() == GameState.Victory)
						return;

					_workerFacade.WorkerController.TeleportationToHome(true);
				}
			}
		}

		private void OnPathChanged()
		{
			if (_workerFacade.WorkerModel.GetWorkerState() == EWorkerState.Waiting)
			{
				if (CheckPathStatus() == Path.EPathStatus.Ok)
				{
					// A waiting worker starts walking home with no delay as soon as its route is
					// open again.
					_workerFacade.WorkerController.GoHomeTask(0.0f);
				}
			}
			else
			{

				var assignedTask = _taskManager.GetTaskForWorker(_workerFacade);

				// Cancels only a task that is not running, finished or being cancelled, and only
				// when its target can no longer be reached.
				if (assignedTask != null && assignedTask.GetStatus() != ETaskStatus.Running && assignedTask.GetStatus() != ETaskStatus.Finished 
							&& assignedTask.GetStatus() != ETaskStatus.Cancelled && assignedTask.GetStatus() != ETaskStatus.WaitingCancel
							&& !_taskManager.CheckPathAvailable(assignedTask.GetTarget(), _workerFacade))
				{
					_taskManager.TryCancelTask(assignedTask.GetTarget(), false);
				}

				var pathStatus = CheckPathStatus();
				if (pathStatus == Path.EPathStatus.Blocked)
				{
					// A busy worker is teleported only if it is already returning home; busy
					// workers doing other work are left alone here.
					if (_workerFacade.GetWorkerState() == EWorkerState.Busy)
					{
						if (_workerFacade.WorkerController.IsReturningHome())
						{
							_workerFacade.WorkerController.TeleportWhileReturningHome();
						}
					}
					else
					{
						// Returning here in Victory skips the _isBlocked update below.
						if(_gameManager.GetCurrentState() == GameState.Victory)
							return;
						
						_workerFacade.WorkerController.TeleportationToHome(true);
					}
				}
				
				_isBlocked = pathStatus == Path.EPathStatus.Blocked;
			}
			

		}

		public void OnWorkerFree(WorkerFreeSignal signal)
		{
			if (_workerFacade.WorkerModel.GetWorkerState() != EWorkerState.Waiting && _workerFacade == (WorkerFacade)signal.Worker)
			{
				var pathStatus = CheckPathStatus();
				if (pathStatus == Path.EPathStatus.Blocked)
				{
						
					BlockedWorker();
				}
			}
		}

		private void BlockedWorker()
		{
			if(_gameManager.GetCurrentState() == GameState.Victory)
				return;
					
			_workerFacade.WorkerController.TeleportationToHome(true);
		}

		private Path.EPathStatus CheckPathStatus()
		{
			var providerBuilding = _buildingManager.GetBuildingForWorkerType(_workerFacade.GetWorkerType());

			if (providerBuilding != null)
			{
				var providerBuildingIndex = _pathGraph.GetWayPointIndex(providerBuilding.GetGameObject());
				// Uses the last waypoint the mover reached, else a waypoint looked up from the
				// current position; finding neither gives index -1.
				var workerWayPoint = _workerFacade.WorkerMovementController.GetLatestWayPoint() ?? _pathGraph.GetWayPoint(_workerFacade.GetGameObject().transform.position);
				var workerWayPointIndex = (workerWayPoint != null ? _pathGraph.GetWayPointIndex(workerWayPoint) : -1);

				// Equal indices mean the worker is at its building, e.g. 3 and 3 give Ok; this
				// also holds when both are -1.
				if(providerBuildingIndex == workerWayPointIndex)
					return Path.EPathStatus.Ok;

				if (providerBuildingIndex > -1 && workerWayPointIndex > -1)
				{
					var wayPoint = _pathGraph.GetWayPoint(workerWayPointIndex);
					// A worker waypoint with connected objects is reported Blocked without running
					// a search.
					if (wayPoint != null && wayPoint.ConnectedGameObjects.Length > 0)
					{
						return Path.EPathStatus.Blocked;
					}

					var path = _pathGraph.SearchPath(providerBuildingIndex, workerWayPointIndex);
					return path.PathStatus;
					
				}
			}

			// No provider building, or only one index found, gives NotFound, which none of the
			// handlers here treat as Blocked or Ok.
			return Path.EPathStatus.NotFound;
		}

		private UIHint _currentUIHint;
		private bool _isBlocked;

		private readonly BuildingManager _buildingManager;
		private readonly IPathGraph _pathGraph;
		private readonly TaskManager _taskManager;
		private readonly WorkerFacade _workerFacade;
		private readonly SignalBus _signalBus;
		private readonly GameManager _gameManager;
	}
}
