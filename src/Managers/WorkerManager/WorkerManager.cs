/*
 * Keeps a registry of live workers and answers queries for choosing one for a job. Workers join
 * through RegisterWorker, which fires WorkerCreatedSignal, and leave through RemoveWorker;
 * CreateWorker only builds one through the factory and does not register it. Lookups filter by
 * worker type and state. The selection methods use the path graph to estimate travel to a target
 * and keep the smallest estimate. A busy worker qualifies only if its GetLastTimeCurrentTask value
 * is at most lastTime, and that value is then added to its travel time. Dispose only clears the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Enums;
using Game.Entities.Worker;
using Game.Managers.PathFinding;
using Game.Managers.PathFinding.Interfaces;
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.WorkerManager
{
    public class WorkerManager : IInitializable, IDisposable
    {
        private readonly WorkerFacade.Factory _workerFactory;
        private readonly IPathGraph _pathGraph;
        private readonly SignalBus _signalBus;
        /// <summary>
        /// Kept in registration order, so every first-match lookup returns the earliest registered
        /// worker that matches.
        /// </summary>
        private readonly List<IWorker> _workers = new();

        public WorkerManager(WorkerFacade.Factory workerFactory, IPathGraph pathGraph, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _pathGraph = pathGraph;
            _workerFactory = workerFactory;
        }

        public void Dispose()
        {
            _workers.Clear();
        }

        public void Initialize()
        {
        }

        /// <summary>
        /// There is no duplicate check; registering the same worker twice makes it count twice in
        /// every query.
        /// </summary>
        public void RegisterWorker(IWorker worker)
        {
            _workers.Add(worker);
            _signalBus?.Fire(new WorkerCreatedSignal() {Worker = worker});
        }

        /// <summary>
        /// The returned worker is not added to the registry until RegisterWorker is called for it.
        /// </summary>
        public IWorker CreateWorker(EWorkerType workerType)
        {
            return _workerFactory.Create(workerType);
        }

        /// <summary>
        /// Removes the first occurrence only and fires no signal.
        /// </summary>
        public void RemoveWorker(IWorker worker)
        {
            _workers.Remove(worker);
        }

        public bool HasWorker(EWorkerType workerType)
        {
            foreach (var worker in _workers)
                if (worker.GetWorkerType() == workerType)
                    return true;
            return false;
        }

        public int GetWorkerCount(EWorkerType workerType)
        {
            return _workers.Count(x => x.GetWorkerType() == workerType);
        }

        public IWorker GetWorker(EWorkerType workerType)
        {
            foreach (var worker in _workers)
                if (worker.GetWorkerType() == workerType)
                    return worker;
            return null;
        }

        public IWorker GetWorker(EWorkerType workerType, EWorkerState workerState)
        {
            foreach (var worker in _workers)
                if (worker.GetWorkerType() == workerType && worker.GetWorkerState() == workerState)
                    return worker;
            return null;
        }

        /// <summary>
        /// Tests against the exact Busy state, not IsBusy(), unlike GetNearestWorker and
        /// HasFreeWorkers.
        /// </summary>
        public IWorker GetFreeWorker(EWorkerType workerType)
        {
            foreach (var worker in _workers)
                if (worker.GetWorkerType() == workerType && worker.GetWorkerState() != EWorkerState.Busy)
                    return worker;
            return null;
        }

        /// <summary>
        /// Returns a new array, so later registrations or removals do not change what the caller
        /// holds.
        /// </summary>
        public IWorker[] GetAllWorkers()
        {
            return _workers.ToArray();
        }

        /// <summary>
        /// Ranks non-busy workers by raw path length, not divided by speed, and does not check path
        /// status; on a tie the earlier registered worker wins, and it returns null if none
        /// qualify.
        /// </summary>
        public IWorker GetNearestWorker(EWorkerType workerType, Vector3 position)
        {
            IWorker resultWorker = null;
            var minTime = float.MaxValue;
            foreach (var worker in _workers)
            {
                if (worker.GetWorkerType() != workerType || worker.GetWorkerState().IsBusy()) continue;
                var path = _pathGraph.SearchPath(worker.GetGameObject().transform.position, position);
                var time = path.Length();
                if (!(time < minTime)) continue;
                minTime = time;
                resultWorker = worker;
            }

            return resultWorker;
        }

        /// <summary>
        /// Only paths with status Ok count, and the estimate is length divided by speed. Example: a
        /// free worker with a path of 10 at speed 2 scores 5, and a busy worker with a path of 4 at
        /// speed 2 and a last time of 1 scores 3, so the busy one wins when lastTime is at least 1.
        /// </summary>
        public IWorker GetPriorityWorker(EWorkerType workerType, float lastTime, Vector3 position)
        {
            IWorker resultWorker = null;
            var minTime = float.MaxValue;
            foreach (var worker in _workers)
            {
                if (worker.GetWorkerType() != workerType) continue;
                var path = _pathGraph.SearchPath(worker.GetGameObject().transform.position, position);
                if (path.PathStatus != Path.EPathStatus.Ok) continue;
                var time = path.Length() / worker.GetSpeed();
                if (worker.GetWorkerState().IsBusy())
                {
                    if (!(worker.GetLastTimeCurrentTask() <= lastTime)) continue;
                    time += worker.GetLastTimeCurrentTask();
                    if (!(time < minTime)) continue;
                    minTime = time;
                    resultWorker = worker;
                }
                else
                {
                    if (!(time < minTime)) continue;
                    minTime = time;
                    resultWorker = worker;
                }
            }

            return resultWorker;
        }

        /// <summary>
        /// Searches only the given candidate array, routing between waypoint indices from the
        /// target to the worker. A WorkerFacade starts from its movement controller's latest
        /// waypoint; any other worker, or one without a latest waypoint, starts from the waypoint
        /// nearest its position.
        /// </summary>
        public IWorker GetPriorityWorker(EWorkerType workerType, float lastTime, ITaskTarget taskTarget, IWorker[] workers)
        {
            IWorker resultWorker = null;
            var minTime = float.MaxValue;

            foreach (var worker in workers)
            {
                if (worker.GetWorkerType() != workerType) continue;
                var targetObject = taskTarget.GetGameObject();
                var targetObjectWayPointIndex = _pathGraph.GetWayPointIndex(targetObject);
                var workerLatestPoint = (worker as WorkerFacade)?.WorkerMovementController.GetLatestWayPoint();
                var workerLatestPointIndex = workerLatestPoint != null ? _pathGraph.GetWayPointIndex(workerLatestPoint) : -1;
                if (workerLatestPointIndex == -1)
                    workerLatestPointIndex = _pathGraph.GetWayPointIndex(_pathGraph.GetWayPoint(worker.GetGameObject().transform.position));
                // If either the target or the worker has no waypoint index, the worker is skipped.
                if (targetObjectWayPointIndex > -1 && workerLatestPointIndex > -1)
                {
                    var path = _pathGraph.SearchPath(targetObjectWayPointIndex, workerLatestPointIndex);
                    if(path.PathStatus == Path.EPathStatus.NotFound) continue;
                    // A path that is neither Ok nor NotFound, for a target that requires a path
                    // check, is accepted only if its waypoints connect to exactly one object
                    // besides the target, that object has an ITaskTarget, it is the busy worker's
                    // current task target, and the worker's last time is at most lastTime.
                    if (path.PathStatus != Path.EPathStatus.Ok && taskTarget.IsCheckPathToTarget())
                    {
                        var connectedObjects = path.WayPoints.SelectMany(x => x.ConnectedGameObjects).Where(x => x != targetObject).ToArray();
                        if (connectedObjects.Length != 1) continue;
                        var anotherTarget = connectedObjects[0].GetComponent<ITaskTarget>();
                        if (anotherTarget == null) continue;
                        if (!worker.GetWorkerState().IsBusy()) continue;
                        if (worker.GetCurrentTask() == null) continue;
                        if (anotherTarget != worker.GetCurrentTask().GetTarget()) continue;
                        if (!(worker.GetLastTimeCurrentTask() <= lastTime)) continue;
                        {
                            var time1 = path.Length() / worker.GetSpeed();
                            time1 += worker.GetLastTimeCurrentTask();
                            if (!(time1 < minTime)) continue;
                            minTime = time1;
                            resultWorker = worker;
                            continue;
                        }
                    }
                    // Reached for Ok paths and for non-Ok paths when the target does not require a
                    // path check; scoring then matches the position-based overload.
                    var time = path.Length() / worker.GetSpeed();
                    if (worker.GetWorkerState().IsBusy())
                    {
                        if (!(worker.GetLastTimeCurrentTask() <= lastTime)) continue;
                        time += worker.GetLastTimeCurrentTask();
                        if (!(time < minTime)) continue;
                        minTime = time;
                        resultWorker = worker;
                    }
                    else
                    {
                        if (!(time < minTime)) continue;
                        minTime = time;
                        resultWorker = worker;
                    }
                }
            }

            return resultWorker;
        }

        /// <summary>
        /// Counts every worker of the type regardless of state and returns true when at least
        /// workerCount are found, so a workerCount of 0 is always satisfied.
        /// </summary>
        public bool HasWorkers(EWorkerType workerType, int workerCount)
        {
            var count = 0;
            foreach (var worker in _workers)
                if (worker.GetWorkerType() == workerType)
                    count++;
            return count >= workerCount;
        }

        public bool HasWorkers(EWorkerType workerType, EWorkerState workerState, int workerCount)
        {
            var count = 0;
            foreach (var worker in _workers)
                if (worker.GetWorkerType() == workerType && worker.GetWorkerState() == workerState)
                    count++;
            return count >= workerCount;
        }

        /// <summary>
        /// Free here means not IsBusy(), matching GetNearestWorker.
        /// </summary>
        public bool HasFreeWorkers(EWorkerType workerType, int workerCount)
        {
            var count = 0;
            foreach (var worker in _workers)
                if (worker.GetWorkerType() == workerType && !worker.GetWorkerState().IsBusy())
                    count++;
            return count >= workerCount;
        }

        /// <summary>
        /// Counts non-Busy workers plus Busy ones whose last time is at most lastTime. Example: two
        /// free workers and one busy worker with last time 3 give a count of 3 for lastTime 5, but
        /// only 2 for lastTime 2.
        /// </summary>
        public bool HasWorkers(EWorkerType workerType, int workerCount, float lastTime)
        {
            var count = 0;
            foreach (var worker in _workers)
                if (worker.GetWorkerType() == workerType)
                {
                    if (worker.GetWorkerState() != EWorkerState.Busy)
                        count++;
                    else if (worker.GetLastTimeCurrentTask() <= lastTime)
                        count++;
                }

            return count >= workerCount;
        }
    }
}
