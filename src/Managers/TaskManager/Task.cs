/*
 * Holds one unit of work: its target, the resources it borrowed, timing, status, type, a
 * cancel-exemption flag and the workers on it. Workers move through two lists. AssignWorker adds a
 * worker to the assigned list, SetWorkerReady adds it to the ready list, and removal or clearing
 * keeps both lists in step. The running time stays at float.MaxValue until SetStatus marks the
 * task Running, which stamps the real time since startup.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities;
using Game.Managers.WorkerManager;
using UnityEngine;

namespace Game.Managers.TaskManager
{
    public class Task
    {
        /// <summary>
        /// Order matters: index 0 is the earliest assigned worker still on the task, which
        /// IsFirstWorkerAssigned relies on.
        /// </summary>
        private readonly List<IWorker> _assignedWorkers = new();
        /// <summary>
        /// Kept apart from the assigned list. Readiness is judged by comparing counts, so each
        /// assigned worker should be marked ready once.
        /// </summary>
        private readonly List<IWorker> _readyWorkers = new();
        private readonly ResourceStack[] _borrowedResources;
        private readonly float _createTime;
        private float _runningTime;
        private readonly ITaskTarget _target;
        private ETaskStatus _status;
        private readonly ETaskType _type;
        private bool _ignoreCancel;

        public Task(ITaskTarget target, ResourceStack[] borrowedResources, float createTime, bool ignoreCancel = false,
            ETaskType type = ETaskType.Sync)
        {
            _target = target;
            _type = type;
            SetIgnoreCancel(ignoreCancel);
            _borrowedResources = borrowedResources;
            _createTime = createTime;
            // Stays at float.MaxValue until the status is first set to Running, so a task that has
            // never run compares as the latest-started.
            _runningTime = float.MaxValue;
        }

        public void AssignWorker(IWorker worker)
        {
            _assignedWorkers.Add(worker);
        }

        public bool TryDeleteAssignedWorker(IWorker worker)
        {
            // Returns false when the worker is not assigned. Otherwise the first matching entry is
            // removed from both lists, so a worker that was marked ready is not still counted as
            // ready.
            if (!(_assignedWorkers.Contains(worker) && _assignedWorkers.Remove(worker)))
                return false;
            _readyWorkers.Remove(worker);
            return true;
        }

        public IEnumerable<IWorker> GetAssignedWorkers()
        {
            // Returns the live list rather than a copy. Assigning or removing workers while a
            // caller enumerates it makes the enumeration throw.
            return _assignedWorkers;
        }

        public int GetAssignedWorkersCount()
        {
            return _assignedWorkers.Count;
        }

        public bool IsFirstWorkerAssigned(IWorker worker)
        {
            return _assignedWorkers.Count > 0 && _assignedWorkers[0] == worker;
        }

        public bool IsAllWorkersReady()
        {
            // Compares counts only. For example, with 3 assigned and 3 SetWorkerReady calls it
            // returns true, and with no workers at all it is also true (0 == 0).
            return _readyWorkers.Count == _assignedWorkers.Count;
        }

        public void SetWorkerReady(IWorker worker)
        {
            _readyWorkers.Add(worker);
        }

        public float GetCreateTime()
        {
            return _createTime;
        }

        public float GetRunningTime()
        {
            return _runningTime;
        }

        public ETaskStatus GetStatus()
        {
            return _status;
        }
        
        public ETaskType GetTaskType()
        {
            return _type;
        }

        public bool IsIgnoreCancel()
        {
            return _ignoreCancel;
        }

        public void SetIgnoreCancel(bool flag)
        {
            _ignoreCancel = flag;
        }

        public void SetStatus(ETaskStatus status)
        {
            _status = status;
            // Only the Running status records a timestamp. Setting Running again later overwrites
            // the earlier start time.
            if (_status == ETaskStatus.Running)
                _runningTime = Time.realtimeSinceStartup;
        }

        public ITaskTarget GetTarget()
        {
            return _target;
        }

        public ResourceStack[] GetBorrowedResources()
        {
            return _borrowedResources;
        }

        public void ClearAssignedWorkers()
        {
            _assignedWorkers.Clear();
            _readyWorkers.Clear();
        }

        public float GetTotalMultiplier()
        {
            // Takes the largest interact multiplier, not a sum or product: multipliers 1.0 and 1.5
            // give 1.5. At least one worker must be assigned, since Enumerable.Max on an empty
            // sequence throws.
            return _assignedWorkers.Max<IWorker>(x => x.GetInteractMultiplier());
        }
    }
}
