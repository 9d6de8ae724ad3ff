/*
 * Drives one worker by turning game requests into a queue of steps on the shared AI controller:
 * running a task, walking or teleporting home, being dragged, being scared off, and leaving the
 * level. RunTask picks one of two pipelines. The first worker assigned to a task leads it and
 * moves the task through its statuses. Other workers only join the interaction and then go home.
 * The loot taken from the target is kept in one field until it is dropped at home or cleared. Most
 * entry points reset the AI queue before pushing new steps, and they send busy or free signals and
 * set model states so the managers can track the worker.
 */
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Worker.Interfaces;
using Game.Entities.Worker.Signals;
using Game.Managers.BuildingManager.Interfaces;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager.Signals;
using Game.Managers.WorkerManager;
using Game.Systems.AISystem;
using Game.Systems.AISystem.Enums;
using Game.Systems.AISystem.Interfaces;
using Game.Systems.AISystem.Tasks;
using System.Linq;
using UnityEngine;
using Zenject;
using Game.Effects.FXDropResources;
using Game.Effects.FXFloatingResources;
using Game.Interfaces;

namespace Game.Entities.Worker
{
    /// <summary>
    /// Holds per-worker state (carried loot, return-home flag, scare guard, two speed factors) and
    /// builds ordered AI step sequences. Each public entry point replaces or extends whatever the
    /// AI controller already has queued.
    /// </summary>
    public class WorkerController : IWorkerController, ITotemEffectProvider, ITickable
    {
        [Inject] protected readonly AIController _aiController;
        [Inject] protected readonly AIDragTask.Factory _aiDragTaskFactory;
        [Inject] protected readonly AIDropTask.Factory _aiDropTaskFactory;
        [Inject] protected readonly AIFunctionTask.Factory _aiFunctionTaskFactory;
        [Inject] protected readonly AIInteractTask.Factory _aiInteractTaskFactory;
        [Inject] protected readonly AIMoveToObjectTask.Factory _aiMoveToObjectTaskFactory;
        [Inject] protected readonly AIMoveToPositionTask.Factory _aiMoveToPositionTaskFactory;
        [Inject] protected readonly AIMoveToPositionWithBagTask.Factory _aiMoveToPositionWithBagTaskFactory;
        [Inject] protected readonly AISecondaryInteractTask.Factory _aiSecondaryInteractTaskFactory;
        [Inject] protected readonly AITeleportToPositionTask.Factory _aiTeleportToPositionTaskFactory;
        [Inject] protected readonly AITimeoutTask.Factory _aiTimeoutTaskFactory;
        [Inject] protected readonly AIWaitForOtherWorkers.Factory _aiWaitingForOtherWorkersFactory;
        [Inject] protected readonly FXDropResourcesManager _dropResourcesManager;
        [Inject] protected readonly FXFloatingResourcesManager _fxFloatingResourcesManager;
        /// <summary>
        /// Seconds the worker waits in GoHomeTask before walking back, used when the finished
        /// target is not a worker-providing building.
        /// </summary>
        [Inject(Id = "GoHomeTimeout")] protected readonly float _goHomeTimeout;
        [Inject] protected readonly WorkerModel _model;
        [Inject] protected readonly ResourceManager _resourcesManager;
        [Inject] protected readonly SignalBus _signalBus;
        [Inject] protected readonly TaskManager _taskManager;
        [Inject] protected readonly WorkerFacade _workerFacade;

        /// <summary>
        /// Loot the task leader takes from the target when RunTask starts, with HardGem stacks
        /// removed. Default means nothing is being carried, and every path home clears it.
        /// </summary>
        private DropResources _isContainsResources;
        /// <summary>
        /// True only while the bag-carrying walk home is queued or running.
        /// TeleportWhileReturningHome and Scary use it to know whether loot is in hand.
        /// </summary>
        protected bool _isReturningHome;
        /// <summary>
        /// Guards Scary against re-entry. It is set inside a queued step rather than at call time,
        /// and cleared again by a later step.
        /// </summary>
        private bool _isScary;

        /// <summary>
        /// Base speed factor from SetSpeedMultiplier. It is multiplied by the totem factor for the
        /// speed signal and for custom pipelines.
        /// </summary>
        protected float _multiplier = 1f;
        protected float _totemMultiplier = 1f;

        public virtual void Tick()
        {
        }

        /// <summary>
        /// Drops whatever the worker was doing and queues the full job for the task. Stagger delay,
        /// move, wait for co-workers, interact, then return home. The result differs for leader and
        /// helper, and for targets with their own pipeline.
        /// </summary>
        public virtual void RunTask(Task task)
        {
            // Leaves the building and clears any queued steps first, so the new sequence starts
            // from an empty queue.
            _workerFacade.WorkerExit();
            _aiController.Reset();
            _model.SetWorkerState(EWorkerState.Busy);
            _signalBus.Fire(new WorkerBusySignal { Worker = _workerFacade });

            _model.SetCurrentTask(task);
            // Only the worker assigned first leads: it updates task status and carries the loot
            // home. Later workers run the helper branch.
            var isManualRun = task.IsFirstWorkerAssigned(_workerFacade);

            if (isManualRun)
            {
                // The target's drop resources are read once, at the leader's start. HardGem stacks
                // are removed before anything is queued.
                _isContainsResources = task.GetTarget().GetDropResources();
                _isContainsResources.ResourceStacks =
                    _isContainsResources.ResourceStacks.Where(x => x.ResourceType != EResourceType.HardGem).ToArray();
            }

            // Staggers departures when several workers share the task, so they don't all start
            // moving in the same frame.
            GoToWorkInDelayTask(task);

            var workersCount = task.GetAssignedWorkers().Count();
            // Targets that provide a custom pipeline skip the standard move-and-interact steps and
            // build their own steps in the else branch.
            if (!((task.GetTarget() as IInteractableTarget)?.IsProvideCustomPipeline() ?? false))
            {
                if (isManualRun)
                {
                    // Status goes Preparing, then WaitingOthers after arrival, Running once all
                    // workers are there, and Finished after the interaction. Each change is a
                    // queued function step, so it happens when the queue reaches that point.
                    _taskManager.SetTaskStatus(task, ETaskStatus.Preparing);
                    CustomMovementAITask(task);
                    _aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
                        _taskManager.SetTaskStatus(task, ETaskStatus.WaitingOthers)));
                    _aiController.PushTask(_aiWaitingForOtherWorkersFactory.Create(task));
                    _aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
                        _taskManager.SetTaskStatus(task, ETaskStatus.Running)));

                    var interactTime = task.GetTarget().GetBalanceSettings().InteractionTime;
                    // A borrowed ToolBox overrides the target's interaction time with 1. Without
                    // one, the balance setting is used as is.
                    var toolBox = task.GetBorrowedResources()?.Any(x => x.ResourceType == EResourceType.ToolBox) ?? false;
                    if (toolBox)
                    {
                        interactTime = 1;
                    }

                    // The interaction type enum is passed as a float, which the interact task
                    // receives alongside the time.
                    _aiController.PushTask(_aiInteractTaskFactory.Create(interactTime,
                        (float)task.GetTarget().GetBalanceSettings().InteractionType, task.GetTarget(), _workerFacade,
                        task));
                    _aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
                        _taskManager.SetTaskStatus(task, ETaskStatus.Finished)));

                    // The leader takes a different path home depending on loot. With stacks left
                    // after the HardGem filter, it walks home with a bag and drops them there.
                    // With none, it uses GoHomeTask.
                    if (_isContainsResources.ResourceStacks.Length > 0)
                    {
                        var homePosition = _workerFacade.WorkerProviderBuilding.GetGameObject().transform.position;
                        var position =
                            _workerFacade.WorkerProviderBuilding.GetWorkerPosition(_workerFacade);
                        // The flag is set before and cleared after the bag walk. Only while that
                        // walk is pending do the teleport and scare paths treat the loot as in
                        // hand.
                        _aiController.PushTask(_aiFunctionTaskFactory.Create(x => _isReturningHome = true));
                        _aiController.PushTask(_aiMoveToPositionWithBagTaskFactory.Create(homePosition, true));
                        _aiController.PushTask(_aiFunctionTaskFactory.Create(x => _isReturningHome = false));
                        // On arrival the loot is dropped at the building's position and cleared.
                        // The worker briefly becomes Free so the free signal goes out, then
                        // InBuilding as it enters.
                        _aiController.PushTask(_aiFunctionTaskFactory.Create(x =>
                        {
                            DropResources(homePosition, _isContainsResources);
                            _isContainsResources = default;
                            _model.SetWorkerState(EWorkerState.Free);
                            _signalBus.Fire(new WorkerFreeSignal
                            {
                                Worker = _workerFacade
                            });
                            _model.SetWorkerState(EWorkerState.InBuilding);
                            _workerFacade.WorkerProviderBuilding.WorkerEnter(_workerFacade);
                        }));
                    }
                    else
                    {
                        _aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
                        {
                            _isContainsResources = default;
                            _model.SetWorkerState(EWorkerState.Free);
                            var goHomeTimeout = 0f;
                            // A target that is itself a worker-providing building gets no wait
                            // before the walk home. Any other target adds the injected timeout.
                            // For example, a tree task waits _goHomeTimeout seconds first.
                            if (!(task.GetTarget() is IWorkerProviderBuilding))
                            {
                                goHomeTimeout = _goHomeTimeout;
                            }

                            GoHomeTask(goHomeTimeout);

                            _signalBus.Fire(new WorkerFreeSignal
                            {
                                Worker = _workerFacade
                            });
                        }));
                    }
                }
                else
                {
                    // Helpers move and wait like the leader but use the secondary interaction.
                    // They never touch task status or loot.
                    CustomMovementAITask(task);
                    _aiController.PushTask(_aiWaitingForOtherWorkersFactory.Create(task));
                    _aiController.PushTask(_aiSecondaryInteractTaskFactory.Create(
                        task.GetTarget().GetBalanceSettings().InteractionTime,
                        (float)task.GetTarget().GetBalanceSettings().InteractionType, task.GetTarget(), _workerFacade,
                        task));
                    _aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
                    {
                        _model.SetWorkerState(EWorkerState.Free);
                        var goHomeTimeout = 0f;
                        // The wait is skipped only when the target provides the same worker type
                        // as this worker. A target that is not a provider building counts as
                        // EWorkerType.None, so the timeout applies unless the worker's own type is
                        // None.
                        if (((task.GetTarget() as IWorkerProviderBuilding)?.GetProvidedWorkerType() ?? EWorkerType.None) !=
                            _workerFacade.GetWorkerType())
                        {
                            goHomeTimeout = _goHomeTimeout;
                        }

                        GoHomeTask(goHomeTimeout);

                        _signalBus.Fire(new WorkerFreeSignal
                        {
                            Worker = _workerFacade
                        });
                    }));
                }
            }
            else
            {
                // The target queues its own steps here. It receives the combined speed factor, for
                // example 1.5 × 2 = 3, and whether this worker leads.
                _taskManager.SetTaskStatus(task, ETaskStatus.Preparing);
                task.GetTarget().ProvisionCustomPipeline(_aiController, task, _workerFacade,
                    _multiplier * _totemMultiplier, isManualRun);
                // For the leader, the Finished status and the trip home are queued after the
                // target's steps, so they follow the custom pipeline.
                if (isManualRun)
                {
                    _aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
                        _taskManager.SetTaskStatus(task, ETaskStatus.Finished)));
                    // Same loot check as the standard pipeline. The leader carries any non-HardGem
                    // stacks home, otherwise it goes home empty-handed.
                    if (_isContainsResources.ResourceStacks.Length > 0)
                    {
                        var homePosition =
                            _workerFacade.WorkerProviderBuilding.GetGameObject().transform.position;
                        var position =
                            _workerFacade.WorkerProviderBuilding.GetWorkerPosition(_workerFacade);
                        _aiController.PushTask(_aiFunctionTaskFactory.Create(x => _isReturningHome = true));
                        _aiController.PushTask(_aiMoveToPositionWithBagTaskFactory.Create(homePosition, true));
                        _aiController.PushTask(_aiFunctionTaskFactory.Create(x => _isReturningHome = false));
                        _aiController.PushTask(_aiFunctionTaskFactory.Create(x =>
                        {
                            DropResources(homePosition, _isContainsResources);
                            _isContainsResources = default;
                            _model.SetWorkerState(EWorkerState.Free);
                            _signalBus.Fire(new WorkerFreeSignal
                            {
                                Worker = _workerFacade
                            });
                            _model.SetWorkerState(EWorkerState.InBuilding);
                            _workerFacade.WorkerProviderBuilding.WorkerEnter(_workerFacade);
                        }));
                    }
                    else
                    {
                        _aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
                        {
                            _isContainsResources = default;
                            _model.SetWorkerState(EWorkerState.Free);
                            var goHomeTimeout = 0f;
                            if (!(task.GetTarget() is IWorkerProviderBuilding))
                            {
                                goHomeTimeout = _goHomeTimeout;
                            }

                            GoHomeTask(goHomeTimeout);

                            _signalBus.Fire(new WorkerFreeSignal
                            {
                                Worker = _workerFacade
                            });
                        }));
                    }
                }
                else
                {
                    // Helpers in a custom pipeline only get the return-home step. Their own loot
                    // field is cleared, since only the leader fills it.
                    _aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
                    {
                        _isContainsResources = default;
                        _model.SetWorkerState(EWorkerState.Free);
                        var goHomeTimeout = 0f;
                        if (!(task.GetTarget() is IWorkerProviderBuilding))
                        {
                            goHomeTimeout = _goHomeTimeout;
                        }

                        GoHomeTask(goHomeTimeout);

                        _signalBus.Fire(new WorkerFreeSignal
                        {
                            Worker = _workerFacade
                        });
                    }));
                }
            }
        }

        /// <summary>
        /// Queues a wait of delay × assigned worker count when more than one worker shares the
        /// task. With three workers and the default 0.14, each waits 0.42 s. A lone worker gets no
        /// wait.
        /// </summary>
        public virtual void GoToWorkInDelayTask(Task task, float delay = 0.14f)
        {
            var workersCount = task.GetAssignedWorkers().Count();
            if (workersCount > 1)
            {
                _aiController.PushTask(_aiTimeoutTaskFactory.Create(delay * workersCount));
            }
        }

        /// <summary>
        /// True only when a loot object exists and holds at least one stack. Both null and an empty
        /// array count as carrying nothing.
        /// </summary>
        public bool IsContainsResources() => _isContainsResources is { ResourceStacks: { Length: > 0 } };
        public bool IsReturningHome() => _isReturningHome;

        /// <summary>
        /// Called mid-walk to skip the rest of the trip home. The reset removes the queued step
        /// that would clear the flag, so the flag is cleared here by hand.
        /// </summary>
        public void TeleportWhileReturningHome()
        {
            _aiController.Reset();

            _isReturningHome = false;
            var homePosition = _workerFacade.WorkerProviderBuilding.GetGameObject().transform.position;

            // The forced teleport bypasses the path check and queues its own steps and a
            // GoHomeTask. This final signal-and-enter step is pushed after all of them.
            TeleportationToHome(true);
            _aiController.PushTask(_aiFunctionTaskFactory.Create(x =>
            {
                _signalBus.Fire(new WorkerFreeSignal
                {
                    Worker = _workerFacade
                });
                _model.SetWorkerState(EWorkerState.InBuilding);
                _workerFacade.WorkerProviderBuilding.WorkerEnter(_workerFacade);
            }));
        }

        public float GetTotalMultiplier()
        {
            return Mathf.Min(_multiplier * _totemMultiplier * _multiplier, 2.5f);
        }

        /// <summary>
        /// Queues the walk back to the provider building: Free, wait, move to the building's
        /// position, clear loot and signal free, then enter and become InBuilding. Loot cleared
        /// here is not dropped, so callers with loot drop it before this runs.
        /// </summary>
        public virtual void GoHomeTask(float delay)
        {
            _aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
            {
                _model.SetWorkerState(EWorkerState.Free);
            }));

            // A delay of 0 is still queued as a timeout step. Callers pass 0 to go home at once.
            _aiController.PushTask(_aiTimeoutTaskFactory.Create(delay));
            _aiController.PushTask(
                _aiMoveToPositionTaskFactory.Create(_workerFacade.WorkerProviderBuilding.GetGameObject().transform
                    .position, 0f, true));

            _aiController.PushTask(_aiFunctionTaskFactory.Create(facade2 =>
            {
                _isContainsResources = default;
                _signalBus.Fire(new WorkerFreeSignal
                {
                    Worker = _workerFacade
                });
            }));
            _aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
            {
                _workerFacade.WorkerProviderBuilding.WorkerEnter(_workerFacade);
                _model.SetWorkerState(EWorkerState.InBuilding);
            }));
        }

        /// <summary>
        /// Unless forced, returns without doing anything when the task manager reports a walkable
        /// path to the home building. The teleport only happens when the path is blocked or the
        /// caller forces it.
        /// </summary>
        public virtual void TeleportationToHome(bool force = false)
        {
            if (!force && _taskManager.CheckPathAvailable(_workerFacade.WorkerProviderBuilding as ITaskTarget,
                    _workerFacade))
                return;
            _aiController.Reset();

            _aiController.PushTask(_aiFunctionTaskFactory.Create(fcd =>
            {
            }));
            _aiController.PushTask(_aiFunctionTaskFactory.Create(fcd =>
            {
                // The worker is hidden and its movement is sped up 100 times. The walk home
                // becomes a near-instant jump behind a teleport effect.
                _model.SetWorkerState(EWorkerState.Busy);
                fcd.GetViewController().ShowTeleportationEffect();
                fcd.GetViewController().SetVisibility(false);
                fcd.GetMovementController().SetTeleportMultiplier(100f);
            }));

            var home = _workerFacade.WorkerProviderBuilding.GetWorkerPosition(_workerFacade);

            // Uses the bag variant of the move when loot is held, so the carrying walk matches
            // what is dropped on arrival.
            _aiController.PushTask(
                IsContainsResources()
                    ? _aiMoveToPositionWithBagTaskFactory.Create(home, true)
                    : _aiMoveToPositionTaskFactory.Create(home, 0f, true));

            _aiController.PushTask(_aiFunctionTaskFactory.Create(x =>
            {
                // DropResources returns at once on null loot, so this step is harmless when
                // nothing is carried.
                DropResources(home, _isContainsResources);
                _isContainsResources = default;
            }));

            // Restores normal speed and visibility before the final walk and building entry that
            // GoHomeTask queues next.
            _aiController.PushTask(_aiFunctionTaskFactory.Create(fcd =>
            {
                _model.SetWorkerState(EWorkerState.Free);
                fcd.GetMovementController().SetTeleportMultiplier(1f);
                fcd.GetViewController().SetVisibility(true);
                _signalBus.Fire(new WorkerFreeSignal
                {
                    Worker = _workerFacade
                });
            }));

            GoHomeTask(0f);
        }

        /// <summary>
        /// Clears state and the AI queue without dropping any loot. The free signal is sent only
        /// when a task was active and withCallback is true. Otherwise, for example an idle worker,
        /// no signal goes out.
        /// </summary>
        public virtual void CancelTask(bool withCallback = true)
        {
            _workerFacade.StopMoveAudio();
            _model.SetWorkerState(EWorkerState.Free);
            _isContainsResources = default;
            if (_model.GetCurrentTask() != null)
            {
                _model.SetCurrentTask(null);
                if (withCallback)
                    _signalBus.Fire(new WorkerFreeSignal
                    {
                        Worker = _workerFacade
                    });
            }

            _aiController.Reset();
        }

        /// <summary>
        /// Sends the worker to a world point. The free signal fires once immediately and once more
        /// on arrival. The collider is re-enabled only if one exists.
        /// </summary>
        public virtual void GoToSpawnPoint(Vector3 point)
        {
            _aiController.Reset();
            _model.SetWorkerState(EWorkerState.Free);

            _signalBus.Fire(new WorkerFreeSignal
            {
                Worker = _workerFacade
            });
            // Here the collider is null-checked, unlike in DragAndDrop, which enables it directly.
            if (_workerFacade.GetCollider() != null)
            {
                _workerFacade.GetCollider().enabled = true;
            }

            _aiController.PushTask(_aiMoveToPositionTaskFactory.Create(point, 0f, true));
            _aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
            {
                _model.SetWorkerState(EWorkerState.Free);
                _signalBus.Fire(new WorkerFreeSignal
                {
                    Worker = _workerFacade
                });
            }));
        }

        /// <summary>
        /// Queues the drag that follows the player, the drop at lastPosition, and a final free
        /// step. The worker stays Busy throughout, so managers don't assign it a task.
        /// </summary>
        public virtual void DragAndDrop(Vector3 lastPosition)
        {
            _aiController.Reset();
            _workerFacade.GetCollider().enabled = true;
            _model.SetWorkerState(EWorkerState.Busy);
            _signalBus.Fire(new WorkerBusySignal { Worker = _workerFacade });

            _aiController.PushTask(_aiDragTaskFactory.Create(_workerFacade));
            _aiController.PushTask(_aiDropTaskFactory.Create(lastPosition));
            _aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
            {
                _model.SetWorkerState(EWorkerState.Free);
                _signalBus.Fire(new WorkerFreeSignal
                {
                    Worker = _workerFacade
                });
            }));
        }

        public virtual float GetLastTimeCurrentTask()
        {
            return _aiController.GetLastTimeCurrentTask();
        }

        /// <summary>
        /// CancelTask runs first and sends a free signal if a task was active, then the worker is
        /// marked Busy for the rest of the exit. Without a target the worker only becomes visible
        /// and dances in place.
        /// </summary>
        public virtual void StartExitSequence(GameObject target)
        {
            CancelTask();
            _model.SetWorkerState(EWorkerState.Busy);
            _aiController.PushTask(_aiFunctionTaskFactory.Create(facade => { facade.GetViewController().SetVisibility(true); }));
            _aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
            {
                facade.GetAnimationController().SetIgnorePause(true);
                facade.GetAnimationController().SetState(EAIAnimationState.Dancing);
            }));
            // Uses UnityEngine.Object's boolean check, so a destroyed target counts as missing
            // just like null.
            if (target)
            {
                // After a 2 s dance the worker doubles its animation and movement speed, walks to
                // the target object and is hidden on arrival.
                _aiController.PushTask(_aiTimeoutTaskFactory.Create(2f));
                _aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
                {
                    facade.GetAnimationController().SetSpeedMultiplier(2f);
                    facade.GetMovementController().SetSpeedMultiplier(2f);
                }));

                _aiController.PushTask(_aiMoveToObjectTaskFactory.Create(target, 0f, true));
                _aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
                {
                    facade.GetViewController().SetVisibility(false);
                }));
            }
        }

        /// <summary>
        /// Makes the worker abandon its work and run home. Any loot it was carrying on its way home
        /// is dropped there. Everything else it had is lost with the cancelled task.
        /// </summary>
        public void Scary()
        {
            if (!_isScary)
            {
                // The task is read before CancelTask nulls it in the model, so the queued step can
                // still cancel it with the task manager.
                var task = _model.GetCurrentTask();
                // The loot is only in hand on the walk home; CancelTask clears it.
                var resources = _isReturningHome ? _isContainsResources : null;
                CancelTask();
                _aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
                {
                    if (task != null)
                    {
                        _taskManager.TryCancelTask(task.GetTarget(), false);
                    }
                }));

                _aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
                {
                    _isScary = true;
                    _signalBus.Fire(new WorkerBusySignal { Worker = _workerFacade });
                    _model.SetWorkerState(EWorkerState.Busy);
                }));
                // Without loot the worker runs straight to the building. With loot it uses the bag
                // walk and drops the captured stacks at its worker slot.
                if (resources == null)
                {
                    _aiController.PushTask(
                        _aiMoveToPositionTaskFactory.Create(
                            _workerFacade.WorkerProviderBuilding.GetGameObject().transform.position, 0f, true));
                }
                else
                {
                    _aiController.PushTask(
                        _aiMoveToPositionWithBagTaskFactory.Create(
                            _workerFacade.WorkerProviderBuilding.GetGameObject().transform.position, true));
                    var home = _workerFacade.WorkerProviderBuilding.GetWorkerPosition(_workerFacade);
                    _aiController.PushTask(_aiFunctionTaskFactory.Create(x =>
                    {
                        DropResources(home, resources);
                        _isContainsResources = default;
                    }));
                }

                // Clears the guard and frees the worker once home, then enters the building as a
                // separate later step.
                _aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
                {
                    _isScary = false;
                    _signalBus.Fire(new WorkerFreeSignal
                    {
                        Worker = _workerFacade
                    });
                    _model.SetWorkerState(EWorkerState.Free);
                }));
                _aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
                {
                    _workerFacade.WorkerProviderBuilding.WorkerEnter(_workerFacade);
                    _model.SetWorkerState(EWorkerState.InBuilding);
                }));
            }
        }

        /// <summary>
        /// Sends the combined factor, not the raw argument. For example, 1.2 here with a totem
        /// factor of 1.5 sends 1.8. The null-conditional lets the call pass when no signal bus is
        /// set.
        /// </summary>
        public virtual void SetSpeedMultiplier(float multiplier)
        {
            _multiplier = multiplier;
            _signalBus?.Fire(new SpeedInteractUpdatedSignal()
                { Value = _multiplier * _totemMultiplier, Facade = _workerFacade });
        }

        /// <summary>
        /// Same combined signal as SetSpeedMultiplier, so listeners always get the product of both
        /// factors.
        /// </summary>
        public void SetTotemMultiplier(float multiplier)
        {
            _totemMultiplier = multiplier;
            _signalBus?.Fire(new SpeedInteractUpdatedSignal()
                { Value = _multiplier * _totemMultiplier, Facade = _workerFacade });
        }

        /// <summary>
        /// Null loot is ignored. Otherwise the stacks are dropped visually, added to the resource
        /// manager and shown as floating numbers. A second visual drop with the flag set runs only
        /// when AdditionalResources is true.
        /// </summary>
        protected virtual void DropResources(Vector3 position, DropResources resource)
        {
            if (resource is null)
            {
                return;
            }

            var resourceStacks = resource.ResourceStacks;
            _dropResourcesManager.DropResources(position, resourceStacks, false);
            _resourcesManager.Push(resourceStacks);

            if (resource.AdditionalResources)
            {
                _dropResourcesManager.DropResources(position, resourceStacks, true);
            }

            _fxFloatingResourcesManager.DropResources(position, resourceStacks, false);
        }

        /// <summary>
        /// Picks the approach target. For a WorkerBuilding the worker walks to the first connection
        /// of the building's first waypoint, or to the building itself if it has no path
        /// controller. Any other target is approached as an object.
        /// </summary>
        protected virtual void CustomMovementAITask(Task task)
        {
            if (task.GetTarget() is WorkerBuilding)
            {
                // Needs at least one waypoint with at least one connected waypoint when the target
                // is a path controller, since both are read by index 0.
                var pathObject =
                    (task.GetTarget() as IPathController)?.GetWayPoints()[0].ConnectedWayPoints[0].gameObject ??
                    task.GetTarget().GetGameObject();
                _aiController.PushTask(
                    _aiMoveToPositionTaskFactory.Create(pathObject.transform.position, 0f, true));
            }
            else
            {
                _aiController.PushTask(
                    _aiMoveToObjectTaskFactory.Create(
                        task.GetTarget().GetGameObject(), 0f, false));
            }
        }
    }
}
