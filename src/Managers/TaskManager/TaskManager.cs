/*
 * Schedules worker tasks on game targets and runs them to completion. Requests arrive through the
 * TryPush methods, which gate on handle type, available workers, paths and resources and fire a
 * failure signal naming the reason when a gate fails. Accepted tasks live in one of four lists
 * (normal, waiting paired with a chosen worker, fast, and many-worker), and Tick, called every
 * frame through Zenject's ITickable, assigns workers, moves tasks between the normal and waiting
 * lists, completes fast tasks and drops cancelled or finished ones with TaskRemovedSignal. Path
 * changes trigger OnPathChanged, which cancels tasks whose route home is blocked. A prediction
 * window lets workers that are about to finish, and buildings about to produce, count as
 * available; it can be switched off through ITaskPredictionProvider. Initialize must run before
 * use, and Dispose undoes its subscription.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities;
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Worker;
using Game.Managers.BuildingManager;
using Game.Managers.BuildingManager.Interfaces;
using Game.Managers.CancelManager;
using Game.Managers.PathFinding;
using Game.Managers.PathFinding.Interfaces;
using Game.Managers.PathFinding.Signals;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager.Signals;
using Game.Managers.WorkerManager;
using Game.UI.Windows.TutorialWindow.Signals;
using UnityEngine;
using Zenject;
using SocialPlatformSignals = Game.Managers.SocialPlatformManager.Signals;

namespace Game.Managers.TaskManager
{
    public class TaskManager : IInitializable, System.IDisposable, ITaskPredictionProvider, ITaskCancelControl, ITickable
    {
        /// <summary>
        /// Seconds after creation before TryCancelTask may cancel a non-running task when checkTime
        /// is true; a task created at 10.00 can be cancelled from just after 10.10 on.
        /// </summary>
        private const float CancelTimeLock = 0.1f;

        private readonly BuildingManager.BuildingManager _buildingManager;
        private readonly CancelCommandFactory _cancelCommandFactory;
        /// <summary>
        /// Tap tasks that need no worker; Tick completes one pending entry per frame by starting
        /// the target's interaction directly.
        /// </summary>
        private readonly List<Task> _fastTasks;
        /// <summary>
        /// Tasks from TryPushManyWorkerTask and TryPushDropTask, which get their workers at
        /// creation; Tick only removes them when cancelled or finished, and GetTaskForTarget does
        /// not search this list.
        /// </summary>
        private readonly List<Task> _manyWorkerTasks;
        private readonly IPathGraph _pathGraph;
        private readonly float _predictionTimeForNewTask;
        private readonly ResourceManager.ResourceManager _resourceManager;
        private readonly SignalBus _signalBus;
        /// <summary>
        /// Tasks from TryPushTask that still need workers or are being worked; Tick assigns workers
        /// here and moves a task to _waitingTasks when its chosen worker is busy or cannot reach
        /// it.
        /// </summary>
        private readonly List<Task> _tasks;
        /// <summary>
        /// Each entry pairs a task with the worker Tick already chose for it; the task waits here
        /// until that worker is idle and has a path, then goes back to _tasks. A worker appears in
        /// at most one entry because Tick checks Exists before adding.
        /// </summary>
        private readonly List<KeyValuePair<IWorker, Task>> _waitingTasks;
        private readonly WorkerManager.WorkerManager _workerManager;
        /// <summary>
        /// Compared with a worker's GetLastTimeCurrentTask and a provider's GetLastTime; a value at
        /// or under it lets a busy worker or producing building count as available. Zero when
        /// prediction is disabled.
        /// </summary>
        private float _currentPredictionTime;
        /// <summary>
        /// When false, TryCancelTask refuses every request; TryForceCancelTask ignores this flag.
        /// </summary>
        private bool _allowCancel = true;

        public TaskManager(WorkerManager.WorkerManager workerManager, IPathGraph pathGraph,
            BuildingManager.BuildingManager buildingManager, SignalBus signalBus, CancelCommandFactory cancelCommandFactory,
            ResourceManager.ResourceManager resourceManager, float predictionTimeForNewTask)
        {
            _cancelCommandFactory = cancelCommandFactory;
            _workerManager = workerManager;
            _pathGraph = pathGraph;
            _buildingManager = buildingManager;
            _signalBus = signalBus;
            _resourceManager = resourceManager;
            _predictionTimeForNewTask = predictionTimeForNewTask;
            // Prediction starts enabled; EnablePrediction restores this same configured value.
            _currentPredictionTime = predictionTimeForNewTask;
            _tasks = new List<Task>();
            _waitingTasks = new List<KeyValuePair<IWorker, Task>>();
            _fastTasks = new List<Task>();
            _manyWorkerTasks = new List<Task>();
        }

        public void Dispose()
        {
            _signalBus.Unsubscribe<PathChangedSignal>(OnPathChanged);
        }

        /// <summary>
        /// Subscribes before firing so the first path check runs at startup, then announces this
        /// instance through TaskManagerRegisterSignal for listeners that need it.
        /// </summary>
        public void Initialize()
        {
            _signalBus.Subscribe<PathChangedSignal>(OnPathChanged);
            _signalBus.Fire<PathChangedSignal>();
            _signalBus.Fire(new TaskManagerRegisterSignal() {TaskManager = this});
        }

        void ITaskCancelControl.ToggleCancel(bool flag)
        {
            _allowCancel = flag;
        }

        void ITaskPredictionProvider.EnablePrediction()
        {
            _currentPredictionTime = _predictionTimeForNewTask;
        }

        void ITaskPredictionProvider.DisablePrediction()
        {
            _currentPredictionTime = 0;
        }

        /// <summary>
        /// Runs four passes per frame: normal tasks, waiting tasks, fast tasks and many-worker
        /// tasks. Each removal is followed by break or return, so every pass changes its list
        /// structurally at most once per frame and never reads a shifted index after RemoveAt.
        /// </summary>
        public void Tick()
        {
            for (var i = 0; i < _tasks.Count; i++)
            {
                var task = _tasks[i];
                // Only active statuses take workers; WaitingCancel, Cancelled and Finished tasks
                // are skipped here and the last two are removed below.
                if (task.GetStatus() is ETaskStatus.Pending or ETaskStatus.Running or ETaskStatus.Preparing or ETaskStatus.WaitingOthers)
                {
                    // A task still short of its target's worker count gets one candidate per
                    // frame; a target needing 3 workers with 1 assigned gets at most one more this
                    // tick.
                    if (task.GetAssignedWorkersCount() < task.GetTarget().GetWorkerCount())
                    {
                        // Candidates are first filtered by CheckBlockedPathHome, which only
                        // narrows the list for SwitchingBuilding targets; GetPriorityWorker then
                        // picks one using the current prediction window.
                        var worker = _workerManager.GetPriorityWorker(task.GetTarget().GetWorkerType(), _currentPredictionTime, task.GetTarget(), CheckBlockedPathHome(task.GetTarget(), _workerManager.GetAllWorkers()));
                        if (worker != null)
                        {
                            // An unreachable task is parked with its chosen worker so the waiting
                            // pass can retry once the path opens, unless that worker already waits
                            // for another task, in which case the pass stops for this frame.
                            if (!CheckPathAvailable(task.GetTarget(), worker))
                            {
                                if (_waitingTasks.Exists(x => x.Key == worker))
                                {
                                    break;
                                }

                                _tasks.RemoveAt(i);
                                _waitingTasks.Add(new KeyValuePair<IWorker, Task>(worker, task));
                                break;
                            }

                            // Idle workers start at once; FirstWorkerAssigned must run before
                            // AssignWorker because it tests for zero assigned workers.
                            if (!worker.GetWorkerState().IsBusy())
                            {
                                FirstWorkerAssigned(task);
                                task.AssignWorker(worker);
                                worker.RunTask(task);
                                // Registers how the target handles cancellation for this worker
                                // and task, using the target's cancel type.
                                _cancelCommandFactory.Create(task.GetTarget().GetCancelType(), worker, task);
                            }
                            else
                            {
                                // A busy chosen worker means the task waits for that same worker
                                // to free up rather than being re-matched each frame.
                                if (_waitingTasks.Exists(x => x.Key == worker))
                                {
                                    break;
                                }

                                _tasks.RemoveAt(i);
                                _waitingTasks.Add(new KeyValuePair<IWorker, Task>(worker, task));
                                break;
                            }
                        }
                    }
                }
                
                // Also catches a task that was cancelled elsewhere, such as by TryCancelTask; the
                // PathChangedSignal lets OnPathChanged re-check the other tasks now that this
                // target no longer holds a task.
                if (task.GetStatus() is ETaskStatus.Cancelled or ETaskStatus.Finished)
                {
                    _tasks.RemoveAt(i);
                    _signalBus.Fire(new TaskRemovedSignal
                    {
                        Task = task
                    });
                    _signalBus.Fire<PathChangedSignal>();
                    break;
                }
            }

            // Waiting tasks leave this list either cancelled, with only a removal signal, or
            // assigned and moved back into _tasks.
            for (var i = 0; i < _waitingTasks.Count; i++)
            {
                var worker = _waitingTasks[i].Key;
                var task = _waitingTasks[i].Value;
                if (task.GetStatus() is ETaskStatus.Cancelled)
                {
                    _waitingTasks.RemoveAt(i);
                    _signalBus.Fire(new TaskRemovedSignal
                    {
                        Task = task
                    });
                    break;
                }

                if (task.GetStatus() is ETaskStatus.Pending or ETaskStatus.Running or ETaskStatus.Preparing or ETaskStatus.WaitingOthers)
                {
                    // Precedence groups this as ((no workers yet and resources present) or already
                    // has workers) and worker idle and path Ok, or else the target is DragAndDrop,
                    // which bypasses every other check.
                    if ((task.GetAssignedWorkersCount() == 0 && CheckRequireResources(task.GetTarget()) || task.GetAssignedWorkersCount() > 0) && 
                        !worker.GetWorkerState().IsBusy() && CheckPathAvailable(task.GetTarget(), worker) || task.GetTarget().GetHandleType() == EHandleType.DragAndDrop)
                    {
                        FirstWorkerAssigned(task);
                        task.AssignWorker(worker);
                        worker.RunTask(task);
                        // Moving the task back into _tasks lets the first pass add further workers
                        // on later frames if the target needs more than one.
                        _tasks.Add(task);
                        _waitingTasks.RemoveAt(i);
                        _cancelCommandFactory.Create(task.GetTarget().GetCancelType(), worker, task);
                        break;
                    }
                }
            }
            
            // Fast tasks never assign a worker; the first-worker signal still fires because the
            // task has zero workers, then the task is marked finished in the same frame.
            for (var i = 0; i < _fastTasks.Count; i++)
            {
                var fastTask = _fastTasks[i];

                if (fastTask.GetStatus() is ETaskStatus.Pending)
                {
                    FirstWorkerAssigned(fastTask);
                    (fastTask.GetTarget() as IInteractableTarget)?.OnInteractionStarted();
                    fastTask.SetStatus(ETaskStatus.Finished);
                    _fastTasks.RemoveAt(i);
                    _signalBus.Fire(new TaskRemovedSignal
                    {
                        Task = fastTask
                    });
                    break;
                }
            }

            // Resources borrowed by a cancelled task are pushed back to the resource manager; a
            // finished task keeps them spent. The return ends Tick, which is safe since this is
            // the last pass.
            for (var i = 0; i < _manyWorkerTasks.Count; i++)
            {
                var task = _manyWorkerTasks[i];

                if (task.GetStatus() is ETaskStatus.Cancelled)
                {
                    _manyWorkerTasks.RemoveAt(i);
                    _signalBus.Fire(new TaskRemovedSignal
                    {
                        Task = task
                    });
                    _resourceManager.Push(task.GetBorrowedResources());
                    return;
                }

                if (task.GetStatus() is ETaskStatus.Finished)
                {
                    _manyWorkerTasks.RemoveAt(i);
                    _signalBus.Fire(new TaskRemovedSignal
                    {
                        Task = task
                    });
                    return;
                }
            }
        }

        /// <summary>
        /// Runs on every PathChangedSignal, including the one Initialize fires and the one Tick
        /// fires after removing a task. It only requests cancellation; the lists are cleaned up
        /// later by Tick.
        /// </summary>
        private void OnPathChanged(PathChangedSignal signal)
        {
            // A waiting task is cancelled when its target can no longer reach the home building of
            // its worker type. TryCancelTask may still refuse because of _allowCancel, the ignore
            // flag or its timing rules.
            for (var i = 0; i < _waitingTasks.Count; i++)
            {
                var task = _waitingTasks[i].Value;

                if (task.GetStatus() is ETaskStatus.Pending or ETaskStatus.Running or ETaskStatus.Preparing or ETaskStatus.WaitingOthers)
                {
                    if (!CheckWorkerPathHomeAvailable(task.GetTarget()))
                    {
                        TryCancelTask(task.GetTarget());
                    }
                }
            }
            
            // Game objects of every normal task's target, used below to tell whether a blocking
            // object is itself already queued for work.
            var objectFromTask = _tasks.Select(x => x.GetTarget().GetGameObject()).ToList();
            for (var i = 0; i < _tasks.Count; i++)
            {
                var task = _tasks[i];

                if (task.GetStatus() is ETaskStatus.Pending or ETaskStatus.Running or ETaskStatus.Preparing or ETaskStatus.WaitingOthers)
                {
                    // Only tasks with no workers yet are checked; tasks already being worked keep
                    // running despite the path change.
                    if (task.GetAssignedWorkersCount() == 0)
                    {
                        var target = task.GetTarget();
                        var home = _buildingManager.GetBuildingForWorkerType(target.GetWorkerType());
                        if (home != null)
                        {
                            var p1 = _pathGraph.GetWayPointIndex(target.GetGameObject());
                            var p2 = _pathGraph.GetWayPointIndex(home.GetGameObject());

                            if (p1 > -1 && p2 > -1)
                            {
                                var path = _pathGraph.SearchPath(p1, p2);
                                if ((path.PathStatus != Path.EPathStatus.Ok))
                                {
                                    // A non-Ok path is tolerated when every object connected along
                                    // it, other than the target and the home, is itself the target
                                    // of a task in _tasks; if a rock blocking the way already has
                                    // a task, the task behind it stays.
                                    if (!path.WayPoints.SelectMany(x => x.ConnectedGameObjects).Where(x => x != target.GetGameObject() && x != home.GetGameObject()).All(x => objectFromTask.Contains(x)))
                                    {
                                        TryCancelTask(task.GetTarget());
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Use this instead of task.SetStatus when listeners must hear of the change; direct
        /// SetStatus calls elsewhere fire no TaskStatusChangedSignal.
        /// </summary>
        public void SetTaskStatus(Task task, ETaskStatus status)
        {
            task.SetStatus(status);
            _signalBus.Fire(new TaskStatusChangedSignal
            {
                Task = task, ETaskStatus = status
            });
        }

        /// <summary>
        /// Returns true when a cancel was applied. The task's status changes to Cancelled here, but
        /// its list entry is removed by Tick on a later frame.
        /// </summary>
        public bool TryCancelTask(ITaskTarget target, bool checkTime = true)
        {
            if (!_allowCancel)
            {
                return false;
            }

            var task = GetTaskForTarget(target);
            // Tasks created with ignoreCancel refuse both normal and forced cancellation.
            if (task?.IsIgnoreCancel() == true)
            {
                return false;
            }
            // Targets that hand out a worker and whose current state reports progress are
            // cancelled through that worker alone; no task status changes, and true is returned
            // even when no worker is held.
            var withoutTargetInteraction = target as IWorkerHandlerProvider;
            var completeInteractionProvider = (target as StateController)?.CurrentState as IProgressProvider;
            if (withoutTargetInteraction != null && completeInteractionProvider != null)
            {
                var worker = withoutTargetInteraction.GetWorker();
                if (worker != null)
                {
                    worker.GetCurrentTask()?.TryDeleteAssignedWorker(worker);
                    worker.CancelTask();   
                }

                return true;
            }
            
            if (task != null)
            {
                // Groups as (time check off or older than CancelTimeLock) and not running, or
                // running for less than half the target's InteractionTime. With InteractionTime 4,
                // a task running 1.5 seconds can be cancelled and one running 2.5 cannot; without
                // balance settings the nullable comparison is false, so a running task is not
                // cancelled here.
                if ((checkTime == false || Time.realtimeSinceStartup - task.GetCreateTime() > CancelTimeLock) && task.GetStatus() != ETaskStatus.Running
                    || task.GetStatus() is ETaskStatus.Running && Time.realtimeSinceStartup - task.GetRunningTime() < (task.GetTarget() as IBalanceSettingsProvider)?.GetBalanceSettings().InteractionTime / 2f)
                {
                    // Resources are returned only when the task is not already WaitingCancel.
                    if (task.GetStatus() != ETaskStatus.WaitingCancel)
                    {
                        _resourceManager.Push(task.GetBorrowedResources());
                    }
                    
                    SetTaskStatus(task, ETaskStatus.Cancelled);
                    foreach (var worker in task.GetAssignedWorkers())
                    {
                        worker.CancelTask();
                    }

                    // Clearing after the loop keeps the collection unchanged while each worker is
                    // cancelled.
                    task.ClearAssignedWorkers();
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Same cancellation as TryCancelTask but without the _allowCancel flag, the time rules or
        /// the worker-handler branch; only IsIgnoreCancel can refuse it. Like TryCancelTask it only
        /// finds tasks in _tasks or _waitingTasks.
        /// </summary>
        public bool TryForceCancelTask(ITaskTarget target)
        {
            var task = GetTaskForTarget(target);
            if (task?.IsIgnoreCancel() == true)
            {
                return false;
            }
            
            if (task != null)
            {
                if (task.GetStatus() != ETaskStatus.WaitingCancel)
                {
                    _resourceManager.Push(task.GetBorrowedResources());
                }
                    
                SetTaskStatus(task, ETaskStatus.Cancelled);
                foreach (var worker in task.GetAssignedWorkers())
                {
                    worker.CancelTask();
                }

                task.ClearAssignedWorkers();
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Fires TaskFirstWorkerAssignedSignal only while the task has no workers, so callers must
        /// invoke it before AssignWorker.
        /// </summary>
        private void FirstWorkerAssigned(Task task)
        {
            if (task.GetAssignedWorkersCount() == 0)
            {
                _signalBus.Fire(new TaskFirstWorkerAssignedSignal
                {
                    Task = task
                });   
            }
        }

        /// <summary>
        /// Counts normal tasks other than WaitingCancel and every many-worker task; waiting and
        /// fast tasks are not counted.
        /// </summary>
        public bool IsHaveAnyRunningTasks()
        {
            return _tasks.Where(x => x.GetStatus() != ETaskStatus.WaitingCancel).ToArray().Length > 0 ||
                _manyWorkerTasks.Count > 0;
        }

        /// <summary>
        /// Adds one worker per call to a shared Tap task, creating the task on the first call.
        /// Returns false without a signal when the task is already full or the target is not Tap,
        /// otherwise each failed gate fires its own failure signal.
        /// </summary>
        public bool TryPushManyWorkerTask(ITaskTarget target)
        {
            var possibleTask = GetManyWorkerTask(target);
            // Already at or above the target's worker count, so no one is added.
            if (possibleTask != null && possibleTask.GetAssignedWorkersCount() >= target.GetWorkerCount()) return false;
            var canSendManyWorkers = target.GetHandleType() == EHandleType.Tap;
            if (!canSendManyWorkers) return false;
            var workerTypeAvailable = CheckWorkerTypeAvailable(target);
            if (!workerTypeAvailable)
            {
                _signalBus.Fire(new TaskCreationFailedNotEnoughWorkersSignal()
                {
                    TaskTarget = target,
                    WorkerType = target.GetWorkerType(),
                });
                return false;
            }
            
            // Only idle workers of the target's type count first; the prediction window is not
            // used here.
            var freeWorkerAvailable = CheckFreeWorkerAvailableWithoutPrediction(target);
            if (freeWorkerAvailable.Length == 0)
            {
                // With no idle worker, every worker of the type except Odysseus becomes a
                // candidate, busy or not.
                freeWorkerAvailable = GetBusyWorkersAvailableWithoutPrediction(target);
            }
            
            if (freeWorkerAvailable.Length == 0)
            {
                _signalBus.Fire(new TaskCreationFailedNotEnoughFreeWorkersSignal()
                {
                    TaskTarget = target,
                    WorkerType = target.GetWorkerType(),
                });
                return false;
            }

            // Keeps workers with an Ok path or a blocked path expected to open; when none remain,
            // the nearest worker's path is searched only to report a Blocked path in the failure
            // signal.
            freeWorkerAvailable = CheckPathAvailableWithPrediction(target, freeWorkerAvailable);
            if (freeWorkerAvailable.Length == 0)
            {
                var nearestWorker = _workerManager.GetNearestWorker(target.GetWorkerType(), target.GetGameObject().transform.position);
                if (nearestWorker != null)
                {
                    var p1 = _pathGraph.GetWayPointIndex(target.GetGameObject());
                    var latestPoint = (nearestWorker as WorkerFacade)?.WorkerMovementController.GetLatestWayPoint();
                    var p2 = latestPoint != null ? _pathGraph.GetWayPointIndex(latestPoint) : _pathGraph.GetWayPointIndex(_pathGraph.GetWorkerWayPoint(nearestWorker.GetGameObject()));
                    
                    if (p1 > -1 && p2 > -1)
                    {
                        var path = _pathGraph.SearchPath(p1, p2);
                        if (path.PathStatus == Path.EPathStatus.Blocked)
                        {
                            _signalBus.Fire(new TaskCreationFailedPathBlockedSignal()
                               {
                                   TaskTarget = target,
                                   Path = path,
                               });
                        }
                    }
                }
                return false;
            }
            
            // For SwitchingBuilding targets, candidates must also reach every attached waypoint;
            // on failure the reported path runs from target to the home building.
            freeWorkerAvailable = CheckBlockedPathHome(target, freeWorkerAvailable);
            if (freeWorkerAvailable.Length == 0)
            {
                var home = _buildingManager.GetBuildingForWorkerType(target.GetWorkerType())?.GetGameObject();
                if (home != null)
                {
                    var p1 = _pathGraph.GetWayPointIndex(target.GetGameObject());
                    var p2 = _pathGraph.GetWayPointIndex(home);
                    if (p1 > -1 && p2 > -1)
                    {
                        _signalBus.Fire(new TaskCreationFailedPathBlockedSignal()
                           {
                               TaskTarget = target,
                               Path = _pathGraph.SearchPath(p1, p2),
                           });
                    }
                }
                return false;
            }
            
            // Resource prediction applies only when creating the task; joining an existing task
            // needs no resources.
            if (possibleTask == null)
            {
                if (!CheckRequireResourcesWithPrediction(target))
                {
                    _signalBus.Fire(new TaskCreationFailedNotEnoughResourcesSignal
                    {
                        TaskTarget = target, Stacks = target.GetRequireResourceStack()
                    });
                    return false;
                }
            }

            if (possibleTask != null)
            {
                // A prediction time of 0 here keeps the choice to the already filtered candidates.
                var worker = _workerManager.GetPriorityWorker(possibleTask.GetTarget().GetWorkerType(), 0, possibleTask.GetTarget(), freeWorkerAvailable);
                if (worker != null)
                {
                    possibleTask.AssignWorker(worker);
                    worker.RunTask(possibleTask);
                    _cancelCommandFactory.Create(possibleTask.GetTarget().GetCancelType(),  worker, possibleTask);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Async tasks are not added to _tasks, so Tick never assigns extra workers to
                // them; each further worker comes from another call to this method.
                possibleTask = new Task(target, target.GetRequireResourceStack(), Time.realtimeSinceStartup, false, ETaskType.Async);
                possibleTask.SetStatus(ETaskStatus.Pending);
                _signalBus.Fire(new TaskCreatedSignal
                {
                    Task = possibleTask
                });
                var worker = _workerManager.GetPriorityWorker(possibleTask.GetTarget().GetWorkerType(), 0, possibleTask.GetTarget(), freeWorkerAvailable);
                if (worker != null)
                {
                    FirstWorkerAssigned(possibleTask);
                    possibleTask.AssignWorker(worker);
                    worker.RunTask(possibleTask);
                    _manyWorkerTasks.Add(possibleTask);
                    _cancelCommandFactory.Create(possibleTask.GetTarget().GetCancelType(), worker, possibleTask);
                }
                else
                {
                    // A task created without a worker is announced as created and then removed in
                    // the same call, so listeners see both signals.
                    possibleTask.SetStatus(ETaskStatus.Cancelled);
                    _signalBus.Fire(new TaskRemovedSignal
                    {
                        Task = possibleTask
                    });
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Despite the name this does not test busy state: it returns every worker of the target's
        /// type other than Odysseus.
        /// </summary>
        private IWorker[] GetBusyWorkersAvailableWithoutPrediction(ITaskTarget target)
        {
            var workers = _workerManager.GetAllWorkers();
            var workersList = new List<IWorker>();
            foreach (var worker in workers)
            {
                if (worker.GetWorkerType() == target.GetWorkerType() && worker.GetWorkerType() != EWorkerType.Odysseus)
                {
                    workersList.Add(worker);
                }
            }
            return workersList.ToArray();
        }

        private Task GetManyWorkerTask(ITaskTarget target)
        {
            foreach (var t in _manyWorkerTasks)
            {
                if (t.GetTarget() == target)
                {
                    return t;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Creates a normal task after CheckAbilityCreateTask passes, deducting its resources
        /// immediately; workers are assigned later by Tick.
        /// </summary>
        public bool TryPushTask(ITaskTarget target, bool ignoreCancel = false)
        {
            if (!CheckAbilityCreateTask(target))
            {
                return false;
            }

            var stacks = target.GetRequireResourceStack();
            // A building is paid for with a single ToolBox whenever one is held, replacing its
            // normal cost; this matches the ToolBox exception in CheckAbilityCreateTask.
            if (target is IBuilding && _resourceManager.HasResource(EResourceType.ToolBox, 1))
            {
                stacks = new[]
                {
                    new ResourceStack()
                    {
                        EffectType = EResourceEffectType.ToolBox,
                        ResourceCount = 1,
                        ResourceType = EResourceType.ToolBox,
                    }
                };
            }

            var task = new Task(target, stacks, Time.realtimeSinceStartup, ignoreCancel, ETaskType.Sync);
            task.SetStatus(ETaskStatus.Pending);
            _signalBus.Fire(new TaskCreatedSignal
            {
                Task = task
            });
            // Resources are taken at creation; TryCancelTask and TryForceCancelTask push the
            // task's borrowed resources back.
            _resourceManager.Pop(stacks);
            _tasks.Add(task);
            // Reports one more worker task toward an achievement under a fixed event key.
            _signalBus.Fire(new SocialPlatformSignals.AchievementProgressedSignal() { Event = "workers_tasks_1000" });
            return true;
        }

        /// <summary>
        /// Sends a specific worker that was dragged onto a target. The task is tracked in
        /// _manyWorkerTasks, so Tick only removes it once cancelled or finished.
        /// </summary>
        public bool TryPushDropTask(ITaskTarget target, IWorker worker)
        {
            if (!target.GetHandleType().HasFlag(EHandleType.DragAndDrop) || !(target is IDroppableTarget droppableTarget))
            {
                return false;
            }

            if ((target as IInteractableTarget)?.IsInteractable() == false)
            {
                return false;
            }
            
            var workerCount = target.GetWorkerCount();
            var drop = droppableTarget as IWorkerHandlerProvider;
            // A target already holding its full worker count refuses the drop; if the target is
            // not IWorkerHandlerProvider the nullable comparison is false and the drop continues.
            if (workerCount == drop?.GetCurrentWorkerCount())
            {
                return false;
            }
            
            if (target.GetWorkerType() != worker.GetWorkerType())
            {
                return false;
            }
            
            var fromBuilding = _buildingManager.GetBuildingForWorkerType(worker.GetWorkerType()) as ITaskTarget;
            var toBuilding = _buildingManager.GetBuildingForWorkerType(EWorkerType.Worker) as ITaskTarget;
            // The target must reach the Worker-type building, then the worker's own building;
            // either failure reports the path from the target to the worker's own building.
            if (!CheckPathAvailableFromBuild(target, toBuilding))
            {
                if (toBuilding != null && fromBuilding != null)
                {
                    var p1 = _pathGraph.GetWayPointIndex(target.GetGameObject());
                    var p2 = _pathGraph.GetWayPointIndex(fromBuilding.GetGameObject());
                    if (p1 > -1 && p2 > -1)
                    {
                        _signalBus.Fire(new TaskCreationFailedPathBlockedSignal
                        {
                            TaskTarget = target,
                            Path = _pathGraph.SearchPath(p1, p2),
                        });
                    }
                }
                return false;
            }
            
            if (!CheckPathAvailableFromBuild(target, fromBuilding))
            {
                if (fromBuilding != null)
                {
                    var p1 = _pathGraph.GetWayPointIndex(target.GetGameObject());
                    var p2 = _pathGraph.GetWayPointIndex(fromBuilding.GetGameObject());
                    if (p1 > -1 && p2 > -1)
                    {
                        _signalBus.Fire(new TaskCreationFailedPathBlockedSignal
                        {
                            TaskTarget = target,
                            Path = _pathGraph.SearchPath(p1, p2),
                        });
                    }
                }
                return false;
            }
            
            var task = new Task(target, target.GetRequireResourceStack(), Time.realtimeSinceStartup, false, ETaskType.Sync);
            task.SetStatus(ETaskStatus.Pending);
            _signalBus.Fire(new TaskCreatedSignal
            {
                Task = task
            });

            if (worker != null)
            {
                FirstWorkerAssigned(task);
                task.AssignWorker(worker);
                worker.RunTask(task);
                // Drop tasks are created with false for ignoreCancel, so cancellation always
                // applies to them.
                _manyWorkerTasks.Add(task);
                _cancelCommandFactory.Create(task.GetTarget().GetCancelType(), worker, task);
            }
            else
            {
                task.SetStatus(ETaskStatus.Cancelled);
                _signalBus.Fire(new TaskRemovedSignal
                {
                    Task = task
                });
                return false;
            }
            
            return true;
        }
        
        /// <summary>
        /// Queues an instant task for Tap targets; resources are checked but not deducted, and Tick
        /// finishes the task on the next frame.
        /// </summary>
        public bool TryPushFastTask(ITaskTarget target)
        {
            if (!target.GetHandleType().HasFlag(EHandleType.Tap))
            {
                return false;
            }

            var task = GetTaskForTarget(target);
            // An existing normal or waiting task that is already full blocks a fast task on the
            // same target.
            if (task != null && task.GetAssignedWorkersCount() >= target.GetWorkerCount())
            {
                return false;
            }

            if (!CheckRequireResources(target))
            {
                _signalBus.Fire(new TaskCreationFailedNotEnoughResourcesSignal
                {
                    TaskTarget = target, Stacks = target.GetRequireResourceStack()
                });
                return false;
            }
            
            var newTask = new Task(target, target.GetRequireResourceStack(), Time.realtimeSinceStartup, false, ETaskType.Sync);
            newTask.SetStatus(ETaskStatus.Pending);
            _signalBus.Fire(new TaskCreatedSignal
            {
                Task = newTask
            });
            _fastTasks.Add(newTask);
            return true;
        }

        /// <summary>
        /// Picks the worker closest by path to the target, freeing it from its current task if
        /// needed, and reuses TryPushDropTask.
        /// </summary>
        public bool TryPushRedropTask(ITaskTarget target)
        {
            var freeWorkerAvailable = CheckFreeWorkerAvailable(target, _workerManager.GetAllWorkers()).ToList();
            if (freeWorkerAvailable.Count == 0)
            {
                // With no free worker, falls back to workers of the type that are working on some
                // other target.
                freeWorkerAvailable.AddRange(_workerManager.GetAllWorkers().Where(x => x.GetWorkerType() == target.GetWorkerType()).Where(x => x.GetCurrentTask() != null && x.GetCurrentTask().GetTarget() != target));
            }
            // Sorts by path length from target to worker; the difference is cut to int, so lengths
            // 3.7 and 3.2 give 0 and count as equal.
            freeWorkerAvailable.Sort((x, y) => (int) (_pathGraph.SearchPath(target.GetGameObject().transform.position, x.GetGameObject().transform.position).Length() - _pathGraph.SearchPath(target.GetGameObject().transform.position, y.GetGameObject().transform.position).Length()));
            var worker = freeWorkerAvailable.FirstOrDefault();
            if (worker == null)
            {
                return false;
            }
            // The busy worker's task is marked Finished, not Cancelled, so its borrowed resources
            // are not returned.
            if (worker.GetWorkerState().IsBusy())
            {
                var task = worker.GetCurrentTask();
                if (task != null)
                {
                    SetTaskStatus(task, ETaskStatus.Finished);
                }

                worker.CancelTask();
            }

            return TryPushDropTask(target, worker);
        }

        /// <summary>
        /// Gate used by TryPushTask; each failing step except the first three fires a failure
        /// signal with the reason. The target must implement IInteractableTarget, since the direct
        /// casts throw InvalidCastException otherwise.
        /// </summary>
        public bool CheckAbilityCreateTask(ITaskTarget target)
        {
            if (!target.GetHandleType().HasFlag(EHandleType.Tap))
            {
                return false;
            }

            if (!CheckTaskNotDuplicated(target))
            {
                return false;
            }

            // Targets without light available are refused without a signal.
            if (!((IInteractableTarget)target).IsLightAvailable())
            {
                return false;
            }

            var workerTypeAvailable = CheckWorkerTypeAvailable(target);
            if (!workerTypeAvailable)
            {
                _signalBus.Fire(new TaskCreationFailedNotEnoughWorkersSignal()
                {
                    TaskTarget = target,
                    WorkerType = target.GetWorkerType(),
                });
                return false;
            }

            var freeWorkerAvailable = CheckFreeWorkerAvailable(target, _workerManager.GetAllWorkers());
            
            if (freeWorkerAvailable.Length == 0)
            {
                // As in TryPushManyWorkerTask, a lack of free workers falls back to all same-type
                // workers except Odysseus.
                freeWorkerAvailable = GetBusyWorkersAvailableWithoutPrediction(target);
            }
            
            if (freeWorkerAvailable.Length == 0)
            {
                _signalBus.Fire(new TaskCreationFailedNotEnoughFreeWorkersSignal()
                {
                    TaskTarget = target,
                    WorkerType = target.GetWorkerType(),
                });
                return false;
            }

            freeWorkerAvailable = CheckPathAvailableWithPrediction(target, freeWorkerAvailable);
            
            if (freeWorkerAvailable.Length == 0)
            {
                var nearestWorker = _workerManager.GetNearestWorker(target.GetWorkerType(), target.GetGameObject().transform.position);
                if (nearestWorker != null)
                {
                    var p1 = _pathGraph.GetWayPointIndex(target.GetGameObject());
                    var latestPoint = (nearestWorker as WorkerFacade)?.WorkerMovementController.GetLatestWayPoint();
                    var p2 = latestPoint != null ? _pathGraph.GetWayPointIndex(latestPoint) : _pathGraph.GetWayPointIndex(_pathGraph.GetWorkerWayPoint(nearestWorker.GetGameObject()));
                    
                    if (p1 > -1 && p2 > -1)
                    {
                        var path = _pathGraph.SearchPath(p1, p2);
                        if (path.PathStatus == Path.EPathStatus.Blocked)
                        {
                            _signalBus.Fire(new TaskCreationFailedPathBlockedSignal()
                            {
                                TaskTarget = target,
                                Path = path,
                            });
                        }
                    }
                }
                return false;
            }
            
            freeWorkerAvailable = CheckBlockedPathHome(target, freeWorkerAvailable);
            // The full crew must pass the home-path check here; a target needing 2 workers with 1
            // passing candidate fails.
            if (freeWorkerAvailable.Length < target.GetWorkerCount())
            {
                var home = _buildingManager.GetBuildingForWorkerType(target.GetWorkerType())?.GetGameObject();
                if (home != null)
                {
                    var p1 = _pathGraph.GetWayPointIndex(target.GetGameObject());
                    var p2 = _pathGraph.GetWayPointIndex(home);
                    if (p1 > -1 && p2 > -1)
                    {
                        _signalBus.Fire(new TaskCreationFailedPathBlockedSignal()
                        {
                            TaskTarget = target,
                            Path = _pathGraph.SearchPath(p1, p2),
                        });
                    }
                }
                return false;
            }
            
            if (!CheckRequireResources(target))
            {
                // Missing resources are accepted for a building when a ToolBox is held, because
                // TryPushTask will charge the ToolBox instead.
                if (!(target is BuildingManager.Interfaces.IBuilding) || !_resourceManager.HasResource(EResourceType.ToolBox, 1))
                {
                    _signalBus.Fire(new TaskCreationFailedNotEnoughResourcesSignal
                    {
                        TaskTarget = target, Stacks = target.GetRequireResourceStack()
                    });
                    return false;
                }
            }

            // Final path check by the target itself; the nearest worker's waypoint is used only to
            // build the blocked path for the signal.
            if (!((IInteractableTarget)target).IsPathAvailable())
            {
                var nearestWorker = _workerManager.GetNearestWorker(target.GetWorkerType(), target.GetGameObject().transform.position);
                var p1 = _pathGraph.GetWayPointIndex(target.GetGameObject());
                var latestPoint = (nearestWorker as WorkerFacade)?.WorkerMovementController.GetLatestWayPoint();
                var p2 = latestPoint != null ? _pathGraph.GetWayPointIndex(latestPoint) : _pathGraph.GetWayPointIndex(_pathGraph.GetWorkerWayPoint(nearestWorker.GetGameObject()));
                
                var path = _pathGraph.SearchPath(p1, p2);
                _signalBus.Fire(new TaskCreationFailedPathBlockedSignal
                {
                    TaskTarget = target,
                    Path = path,
                });
                return false;
            }
            return true;
        }

        /// <summary>
        /// Keeps workers with an Ok path to the target, plus workers whose Blocked path is expected
        /// to clear soon because of a tracked task.
        /// </summary>
        public IWorker[] CheckPathAvailableWithPrediction(ITaskTarget target, IWorker[] workers)
        {
            var result = new List<IWorker>();

            foreach (var t in workers)
            {
                var p1 = _pathGraph.GetWayPointIndex(target.GetGameObject());
                var latestPoint = (t as WorkerFacade)?.WorkerMovementController.GetLatestWayPoint();
                // A worker's position is its movement controller's latest waypoint when it is a
                // WorkerFacade, otherwise the waypoint at its transform.
                var p2 = latestPoint != null ? _pathGraph.GetWayPointIndex(latestPoint) : -1;

                if (p2 == -1)
                {
                    p2 = _pathGraph.GetWayPointIndex(_pathGraph.GetWayPoint(t.GetGameObject().transform.position));
                }
                if (p1 > -1 && p2 > -1)
                {
                    var path = _pathGraph.SearchPath(p1, p2);
                    if (path.PathStatus == Path.EPathStatus.Ok)
                    {
                        result.Add(t);
                    }
                    else if (path.PathStatus == Path.EPathStatus.Blocked)
                    {
                        IPathBlockedProvider blockedProvider = null;
                        bool firstCommit = false;
                        // Scans interior waypoints only, skipping both endpoints; blockedProvider
                        // takes each connected object's component until one is found, and any
                        // further connected object after that sets firstCommit and ends the scan.
                        for (int i = 1; i < path.WayPoints.Length - 1; i++)
                        {
                            foreach (var point in path.WayPoints[i].ConnectedGameObjects)
                            {
                                var blockedTarget = point?.GetComponent<IPathBlockedProvider>();
                                if (blockedProvider == null)
                                {
                                    blockedProvider = blockedTarget;
                                    continue;
                                }
                                firstCommit = true;
                                break;
                            }

                            if (firstCommit)
                            {
                                break;
                            }
                        }

                        // The worker is kept only if the scan found a single provider, it reports
                        // IsPathWillUnblocked, and a task in _tasks targets it.
                        if (firstCommit == false && blockedProvider != null && blockedProvider.IsPathWillUnblocked())
                        {
                            foreach (var task in _tasks)
                            {
                                if ((object)task.GetTarget() == blockedProvider as ITaskTarget)
                                {
                                    // That task must have assigned workers all within the
                                    // prediction window; an empty worker list passes All, while a
                                    // null list counts as failing.
                                    if (task.GetAssignedWorkers()?.All(assignedWorker => assignedWorker.GetLastTimeCurrentTask() < _currentPredictionTime) != true)
                                    {
                                        break;
                                    }
                                    
                                    result.Add(t);
                                    break;
                                }
                            }
                        }   
                    }
                }
            }

            return result.ToArray();
        }
        
        /// <summary>
        /// Same blocked-path tolerance as CheckPathAvailableWithPrediction but between the target
        /// and a building, and the final check does not consult firstCommit, so the first provider
        /// found is used.
        /// </summary>
        public bool CheckPathAvailableFromBuild(ITaskTarget target, ITaskTarget home)
        {
            var p1 = _pathGraph.GetWayPointIndex(target.GetGameObject());
            var p2 = _pathGraph.GetWayPointIndex(home.GetGameObject());

            if (p1 > -1 && p2 > -1)
            {
                var path = _pathGraph.SearchPath(p1, p2);
                if (path.PathStatus == Path.EPathStatus.Ok)
                {
                    return true;
                }
                else if (path.PathStatus == Path.EPathStatus.Blocked)
                {
                    IPathBlockedProvider blockedProvider = null;
                    bool firstCommit = false;
                    for (int i = 1; i < path.WayPoints.Length - 1; i++)
                    {
                        foreach (var point in path.WayPoints[i].ConnectedGameObjects)
                        {
                            var blockedTarget = point?.GetComponent<IPathBlockedProvider>();
                            if (blockedProvider == null)
                            {
                                blockedProvider = blockedTarget;
                                continue;
                            }
                            firstCommit = true;
                            break;
                        }

                        if (firstCommit)
                        {
                            break;
                        }
                    }

                    if (blockedProvider != null && blockedProvider.IsPathWillUnblocked())
                    {
                        foreach (var task in _tasks)
                        {
                            if ((object)task.GetTarget() == blockedProvider as ITaskTarget)
                            {
                                if (task.GetAssignedWorkers()?.All(assignedWorker => assignedWorker.GetLastTimeCurrentTask() < _currentPredictionTime) != true)
                                {
                                    break;
                                }

                                return true;
                            }
                        }
                    }   
                }
            }
            
            return false;
        }
        
        /// <summary>
        /// True only when both waypoint indices are known and the graph reports an Ok path; a null
        /// worker gives false.
        /// </summary>
        public bool CheckPathAvailable(ITaskTarget target, IWorker worker)
        {
            if (worker != null)
            {
                var p1 = _pathGraph.GetWayPointIndex(target.GetGameObject());
                var latestPoint = (worker as WorkerFacade)?.WorkerMovementController.GetLatestWayPoint();
                var p2 = latestPoint != null ? _pathGraph.GetWayPointIndex(latestPoint) : -1;
                if (p2 == -1)
                {
                    p2 = _pathGraph.GetWayPointIndex(_pathGraph.GetWayPoint(worker.GetGameObject().transform.position));
                }

                if (p1 > -1 && p2 > -1)
                {
                    return _pathGraph.IsPathOk(p1, p2);
                }
            }

            return false;
        }

        /// <summary>
        /// Filters workers to those with an Ok path to the target; null entries are skipped and no
        /// blocked-path prediction applies.
        /// </summary>
        public IWorker[] CheckPathAvailable(ITaskTarget target, IWorker[] workers)
        {
            var result = new List<IWorker>();

            foreach (var t in workers)
            {
                if (t != null)
                {
                    var p1 = _pathGraph.GetWayPointIndex(target.GetGameObject());
                    var latestPoint = (t as WorkerFacade)?.WorkerMovementController.GetLatestWayPoint();
                    var p2 = latestPoint != null ? _pathGraph.GetWayPointIndex(latestPoint) : -1;
                    if (p2 == -1)
                    {
                        p2 = _pathGraph.GetWayPointIndex(_pathGraph.GetWayPoint(t.GetGameObject().transform.position));
                    }
                    if (p1 > -1 && p2 > -1)
                    {
                        var path = _pathGraph.SearchPath(p1, p2);
                        if (path.PathStatus == Path.EPathStatus.Ok)
                        {
                            result.Add(t);
                        }
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Path from the target to the building of its worker type; false when no such building or
        /// waypoint exists.
        /// </summary>
        public bool CheckPathAvailable(ITaskTarget target)
        {
            var worker = _buildingManager.GetBuildingForWorkerType(target.GetWorkerType());
            if (worker != null)
            {
                var p1 = _pathGraph.GetWayPointIndex(target.GetGameObject());
                var p2 = _pathGraph.GetWayPointIndex(worker.GetGameObject());
                if (p1 > -1 && p2 > -1)
                {
                    return _pathGraph.IsPathOk(p1, p2);
                }
            }

            return false;
        }

        public bool CheckWorkerPathAvailable(ITaskTarget target)
        {
            var buildingWorker = _buildingManager.GetBuildingForWorkerType(target.GetWorkerType());
            if (buildingWorker != null)
            {
                var p1 = _pathGraph.GetWayPointIndex(target.GetGameObject());
                var p2 = _pathGraph.GetWayPointIndex(buildingWorker.GetGameObject());
                if (p1 > -1 && p2 > -1)
                {
                    return _pathGraph.IsPathOk(p1, p2);
                }
            }

            return false;
        }
        
        /// <summary>
        /// Always measures against the Worker-type building, whatever type the target asks for.
        /// </summary>
        public bool CheckWorkerPathAvailableForHero(ITaskTarget target)
        {
            var buildingWorker = _buildingManager.GetBuildingForWorkerType(EWorkerType.Worker);
            if (buildingWorker != null)
            {
                var p1 = _pathGraph.GetWayPointIndex(target.GetGameObject());
                var p2 = _pathGraph.GetWayPointIndex(buildingWorker.GetGameObject());
                if (p1 > -1 && p2 > -1)
                {
                    return _pathGraph.IsPathOk(p1, p2);
                }
            }

            return false;
        }
        
        public bool CheckPathHomeAvailable(ITaskTarget target)
        {
            var buildingWorker = _buildingManager.GetBuildingForWorkerType(EWorkerType.Worker);
            if (buildingWorker != null)
            {
                var p1 = _pathGraph.GetWayPointIndex(target.GetGameObject());
                var p2 = _pathGraph.GetWayPointIndex(buildingWorker.GetGameObject());
                if (p1 > -1 && p2 > -1)
                {
                    return _pathGraph.IsPathOk(p1, p2);
                }
            }

            return false;
        }
        
        public bool CheckWorkerPathHomeAvailable(ITaskTarget target)
        {
            var buildingWorker = _buildingManager.GetBuildingForWorkerType(target.GetWorkerType());
            if (buildingWorker != null)
            {
                var p1 = _pathGraph.GetWayPointIndex(target.GetGameObject());
                var p2 = _pathGraph.GetWayPointIndex(buildingWorker.GetGameObject());
                if (p1 > -1 && p2 > -1)
                {
                    return _pathGraph.IsPathOk(p1, p2);
                }
            }

            return false;
        }

        /// <summary>
        /// Starts from a given waypoint instead of the target's own waypoint.
        /// </summary>
        public bool CheckPathAvailable(ITaskTarget target, WayPoint point)
        {
            var worker = _buildingManager.GetBuildingForWorkerType(target.GetWorkerType());
            if (worker != null)
            {
                var p1 = _pathGraph.GetWayPointIndex(point);
                var p2 = _pathGraph.GetWayPointIndex(worker.GetGameObject());
                if (p1 > -1 && p2 > -1)
                {
                    return _pathGraph.IsPathOk(p1, p2);
                }
            }

            return false;
        }

        /// <summary>
        /// Only SwitchingBuilding targets are filtered: a worker stays if every attached waypoint
        /// has an Ok path from the worker's waypoint. A null attach list removes every worker,
        /// while an empty one keeps all.
        /// </summary>
        public IWorker[] CheckBlockedPathHome(ITaskTarget target, IWorker[] workers)
        {
            if (target is not SwitchingBuilding building)
            {
                return workers;
            }
            
            var points = building.GetAttachWayPoints();
            return workers.Where(worker => points?.All(x =>
            {
                var p1 = _pathGraph.GetWayPointIndex(x);
                var latestPoint = (worker as WorkerFacade)?.WorkerMovementController.GetLatestWayPoint();
                var p2 = latestPoint != null ? _pathGraph.GetWayPointIndex(latestPoint) : -1;
                if (p2 == -1)
                {
                    p2 = _pathGraph.GetWayPointIndex(_pathGraph.GetWayPoint(worker.GetGameObject().transform.position));
                }
                if (p1 <= -1 || p2 <= -1)
                {
                    return false;
                }

                return _pathGraph.SearchPath(p1, p2).PathStatus == Path.EPathStatus.Ok;
            }) == true).ToArray();
        }

        /// <summary>
        /// Searches normal then waiting tasks; fast and many-worker tasks are not found, so the
        /// cancel methods do not reach them.
        /// </summary>
        public Task GetTaskForTarget(ITaskTarget target)
        {
            foreach (Task t in _tasks)
            {
                if (t.GetTarget() == target)
                {
                    return t;
                }
            }

            foreach (var pair in _waitingTasks)
            {
                if (pair.Value.GetTarget() == target)
                {
                    return pair.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the first normal or waiting task that lists the worker among its assigned workers.
        /// </summary>
        public Task GetTaskForWorker(IWorker worker)
        {
            foreach (var t in _tasks)
            {
                if (t.GetAssignedWorkers().Any((x) => x == worker))
                {
                    return t;
                }
            }
            foreach (var pair in _waitingTasks)
            {
                if (pair.Value.GetAssignedWorkers().Any((x) => x == worker))
                {
                    return pair.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// False when a normal or waiting task already targets this object; fast and many-worker
        /// tasks do not count.
        /// </summary>
        public bool CheckTaskNotDuplicated(ITaskTarget target)
        {
            foreach (Task t in _tasks)
            {
                if (t.GetTarget() == target)
                {
                    return false;
                }
            }
            foreach (var pair in _waitingTasks)
            {
                if (pair.Value.GetTarget() == target)
                {
                    return false;
                }
            }

            return true;
        }

        public bool CheckWorkerTypeAvailable(ITaskTarget target)
        {
            return _workerManager.GetWorker(target.GetWorkerType()) != null;
        }

        /// <summary>
        /// Idle workers of the type pass at once; busy ones pass when within the prediction window,
        /// not already waiting for a task and not blocked.
        /// </summary>
        public IWorker[] CheckFreeWorkerAvailable(ITaskTarget target, IWorker[] workers)
        {
            var workersList = new List<IWorker>();
            foreach (var worker in workers)
            {
                if (worker.GetWorkerType() == target.GetWorkerType())
                {
                    if (!worker.GetWorkerState().IsBusy())
                    {
                        workersList.Add(worker);
                        continue;
                    }

                    // With prediction disabled the window is 0, so only values of 0 or less let a
                    // busy worker through.
                    if (worker.GetLastTimeCurrentTask() <= _currentPredictionTime && !_waitingTasks.Exists(x => x.Key == worker) &&
                        !worker.IsWorkerBlocked())
                    {
                        workersList.Add(worker);
                    }
                }
            }

            return workersList.ToArray();
        }

        /// <summary>
        /// Idle workers of the target's type only, regardless of prediction.
        /// </summary>
        public IWorker[] CheckFreeWorkerAvailableWithoutPrediction(ITaskTarget target)
        {
            var workers = _workerManager.GetAllWorkers();
            var workersList = new List<IWorker>();
            foreach (var worker in workers)
            {
                if (worker.GetWorkerType() == target.GetWorkerType() && !worker.GetWorkerState().IsBusy())
                {
                    workersList.Add(worker);
                }
            }
            return workersList.ToArray();
        }

        /// <summary>
        /// Like the array overload but over all workers and without the IsWorkerBlocked test.
        /// </summary>
        public IWorker[] CheckFreeWorkerAvailable(ITaskTarget target)
        {
            var workers = _workerManager.GetAllWorkers();
            var workersList = new List<IWorker>();
            foreach (var worker in workers)
            {
                if (worker.GetWorkerType() == target.GetWorkerType())
                {
                    if (!worker.GetWorkerState().IsBusy())
                    {
                        workersList.Add(worker);
                        continue;
                    }

                    if (worker.GetLastTimeCurrentTask() <= _currentPredictionTime &&
                        !_waitingTasks.Exists(x => x.Key == worker))
                    {
                        workersList.Add(worker);
                    }
                }
            }

            return workersList.ToArray();
        }

        /// <summary>
        /// Starts from the resources still missing and subtracts what soon-to-finish tasks and
        /// soon-ready buildings will give. Needing 3 more wood, a task giving 2 leaves 1 and a
        /// building giving 2 brings it to -1, which removes the entry and returns true.
        /// </summary>
        public bool CheckRequireResourcesWithPrediction(ITaskTarget target)
        {
            var notEnough = new List<ResourceStack>();
            notEnough.AddRange(_resourceManager.GetNotEnoughResources(target.GetRequireResourceStack()));

            foreach (var task in _tasks)
            {
                // A task counts only if all its workers are within the prediction window; a task
                // with no workers passes All.
                if (task.GetAssignedWorkers()?.All((worker) => worker.GetLastTimeCurrentTask() < _currentPredictionTime) == true)
                {
                    // Targets that are not StateController contribute nothing.
                    var give = (task.GetTarget() as StateController)?.GetBalanceSettings().Give ?? new ResourceStack[0];
                    foreach (var provide in give)
                    {
                        foreach (var require in notEnough)
                        {
                            if (require.ResourceType == provide.ResourceType)
                            {
                                require.ResourceCount -= provide.ResourceCount;
                                if (require.ResourceCount <= 0)
                                {
                                    // Each give stack reduces one matching need; the break right
                                    // after Remove also ends the foreach before it could continue
                                    // over the changed list.
                                    notEnough.Remove(require);
                                }

                                break;
                            }
                        }
                    }
                }
            }
            
            foreach (var buildingResourceProvider in _buildingManager.GetResourceProvider())
            {
                // Buildings count only when their remaining time is under the prediction window,
                // so disabling prediction excludes them.
                if (buildingResourceProvider.GetLastTime() < _currentPredictionTime)
                {
                    foreach (var provide in buildingResourceProvider.GetGiveResources())
                    {
                        foreach (var require in notEnough)
                        {
                            if (require.ResourceType == provide.ResourceType)
                            {
                                require.ResourceCount -= provide.ResourceCount;
                                if (require.ResourceCount <= 0)
                                {
                                    notEnough.Remove(require);
                                }

                                break;
                            }
                        }
                    }
                }
            }
            
            return notEnough.Count == 0;
        }

        /// <summary>
        /// Checks current holdings only, with no prediction.
        /// </summary>
        public bool CheckRequireResources(ITaskTarget target)
        {
            return _resourceManager.HasResources(target.GetRequireResourceStack());
        }

        /// <summary>
        /// Returns a new list of normal and many-worker tasks, so callers can change the list
        /// without touching the manager's own; waiting and fast tasks are left out.
        /// </summary>
        public List<Task> GetCurrentTasks()
        {
            var tasks = new List<Task>();
            tasks.AddRange(_tasks);
            tasks.AddRange(_manyWorkerTasks);
            return tasks;
        }
    }
}
