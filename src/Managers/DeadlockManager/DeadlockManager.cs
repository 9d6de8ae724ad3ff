/*
 * Detects when gameplay can no longer progress because a target needs a resource that no active
 * provider offers. Path, resource, task-removed and gameplay-entered signals only set a dirty
 * flag. Tick runs the check when the timer fires, the flag is set and no task is running. The
 * check first collects the resource types offered by usable providers, then scans interactable
 * task targets. Any reachable, staffed target whose needs are met or obtainable ends the check
 * with no result; otherwise, if some target lacked a resource, it fires DeadlockSignal, logs and
 * reports to analytics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Plugins.Core.PathCore;
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.Helpers;
using Game.Interfaces;
using Game.Managers.DeadlockManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.InteractableManager;
using Game.Managers.LevelSettingsManager;
using Game.Managers.PathFinding.Signals;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager;
using Game.Managers.TaskManager.Signals;
using Game.Managers.WorkerManager;
using Game.Systems.AnalyticsSystem;
using UnityEngine;
using Zenject;

namespace Game.Managers.DeadlockManager
{
    public class DeadlockManager: IInitializable, ITickable, IDisposable
    {
        private readonly AnalyticsGlobalContext _analyticsGlobalContext;
        private readonly IGameAnalyticsGroup _gameAnalytics;
        private readonly GameManager.GameManager _gameManager;
        private readonly InteractableManager.InteractableManager _interactableManager;
        private readonly LevelSettingsManager.LevelSettingsManager _levelSettingsManager;
        /// <summary>
        /// Gates Tick so the flag and task state are looked at only when this timer reports true.
        /// </summary>
        private readonly Timer _timer = new(1f);
        private readonly SignalBus _signalBus;
        private readonly TaskManager.TaskManager _taskManager;
        private readonly WorkerManager.WorkerManager _workerManager;
        /// <summary>
        /// Set by any watched signal and cleared only after a check actually runs, so a change made
        /// while tasks are running is checked later.
        /// </summary>
        private bool _isNeedToCheck;

        public DeadlockManager(InteractableManager.InteractableManager interactableManager,
                                          TaskManager.TaskManager taskManager,
                                          GameManager.GameManager gameManager,
                                SignalBus signalBus, 
            LevelSettingsManager.LevelSettingsManager levelSettingsManager, 
            IGameAnalyticsGroup gameAnalytics, AnalyticsGlobalContext analyticsGlobalContext, WorkerManager.WorkerManager workerManager)
        {
            _interactableManager = interactableManager;
            _taskManager = taskManager;
            _gameManager = gameManager;
            _signalBus = signalBus;
            _levelSettingsManager = levelSettingsManager;
            _gameAnalytics = gameAnalytics;
            _analyticsGlobalContext = analyticsGlobalContext;
            _workerManager = workerManager;
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<PathChangedSignal>(OnSituationChanged);
            _signalBus?.Unsubscribe<ResourceChangedSignal>(OnSituationChanged);
            _signalBus?.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus?.Unsubscribe<TaskRemovedSignal>(OnTaskRemovedSignal);
        }

        public void Initialize()
        {
            _signalBus?.Subscribe<PathChangedSignal>(OnSituationChanged);
            _signalBus?.Subscribe<ResourceChangedSignal>(OnSituationChanged);
            _signalBus?.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus?.Subscribe<TaskRemovedSignal>(OnTaskRemovedSignal);
        }

        public void Tick()
        {
            // Because && evaluates left to right, the timer is ticked on every frame; the flag and
            // the running-task query are read only when it reports true.
            if (_timer.Tick() && _isNeedToCheck && !_taskManager.IsHaveAnyRunningTasks())
            {
                CheckForDeadlock();
                _isNeedToCheck = false;
            }
        }

        private void OnTaskRemovedSignal(TaskRemovedSignal signal)
        {
            OnSituationChanged();
        }

        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            // Other state changes are ignored; entering Gameplay requests a fresh check.
            if (signal.NewGameState == GameState.Gameplay)
            {
                OnSituationChanged();
            }
        }

        private void OnSituationChanged()
        {
            _isNeedToCheck = true;
        }


        private void CheckForDeadlock()
        {
            // Outside Gameplay, Tick still clears the pending request, so nothing is checked again
            // until another signal arrives.
            if (_gameManager.GetCurrentState() == GameState.Gameplay)
            {
                var availableResource = new HashSet<EResourceType>();
                // The initial Food value never reaches the signal on its own: it is reported only
                // when notAvailableTask is set, and the second loop assigns both together.
                var notAvailableResourceType = EResourceType.Food;
                ITaskTarget notAvailableTask = null;

                var allActiveProviders = _interactableManager.GetInteractableTargets();
                foreach (var activeProvider in allActiveProviders)
                {
                    // Any ClampedButtonController among the targets ends the whole check with no
                    // deadlock reported.
                    if (activeProvider is ClampedButtonController)
                    {
                        return;
                    }

                    var activeTaskProvider = activeProvider as ITaskTarget;
                    if (activeProvider.IsAvailableForDeadlockManager() && activeProvider.IsInteractableOrWorkingForDeadlockManager() && activeTaskProvider != null)
                    {
                        // A target counts as staffed in two cases. It may need all workers at once
                        // and enough workers of its type exist (3 needed with 2 present fails). Or
                        // it may not need them at once and the worker count is at least zero.
                        if ((activeTaskProvider.IsAllWorkersAtOnce() 
                             && _workerManager.GetWorkerCount(activeTaskProvider.GetWorkerType()) >= activeTaskProvider.GetWorkerCount()) 
                            || (!activeTaskProvider.IsAllWorkersAtOnce() && _workerManager.GetWorkerCount(activeTaskProvider.GetWorkerType()) >= 0))
                        {
                            // Only available, staffed providers add their resource types to the
                            // set that the second pass tests against.
                            if (activeProvider is IResourceProvider provider)
                            {
                                foreach (var providerResources in provider.GetProvidedResourcesForDeadlockManager())
                                {
                                    if (!availableResource.Contains(providerResources.ResourceType))
                                    {
                                        availableResource.Add(providerResources.ResourceType);
                                    }
                                }
                            }
                        }
                    }
                }
                
                // Check Interactables
                var allInteractables = _interactableManager.GetInteractableTargets();
                // A second pass over the same targets, this time judging whether any of them can
                // still make progress.
                foreach (var interactable in allInteractables)
                {
                    if (interactable.IsInteractable())
                    {
                        if (interactable is ITaskTarget taskTarget)
                        {
                            var isWorkersAtOnce =
                                (taskTarget.IsAllWorkersAtOnce() &&
                                 _workerManager.GetWorkerCount(taskTarget.GetWorkerType()) >=
                                 taskTarget.GetWorkerCount()) ||
                                (!taskTarget.IsAllWorkersAtOnce() &&
                                 _workerManager.GetWorkerCount(taskTarget.GetWorkerType()) >= 0);

                            // Targets that are unreachable or understaffed are skipped without
                            // being recorded as blocked.
                            if (_taskManager.CheckPathAvailable(taskTarget) && isWorkersAtOnce)
                            {
                                var haveAnyResourceFromProvider = true;
                                if (_taskManager.CheckRequireResources(taskTarget) == false)
                                {
                                    // When current resources fall short, the target must implement
                                    // IResourceConsumer or this cast throws; the first consumed
                                    // type that no provider offers marks the target as blocked.
                                    foreach (var consumedResource in ((IResourceConsumer) interactable).GetConsumedResources())
                                    {
                                        if (!availableResource.Contains(consumedResource.ResourceType))
                                        {
                                            notAvailableResourceType = consumedResource.ResourceType;
                                            notAvailableTask = taskTarget;
                                            haveAnyResourceFromProvider = false;
                                            break;
                                        }
                                    }
                                }

                                // One workable target means the level can still progress, so the
                                // check stops without a signal.
                                if (haveAnyResourceFromProvider)
                                {
                                    return;
                                }
                            }
                        }
                    }
                }

                // notAvailableTask holds the last blocked target scanned, since each blocked
                // target overwrites it. With no blocked target, for example an empty target list,
                // nothing is reported.
                if (notAvailableTask != null)
                {
                    _signalBus?.Fire(new DeadlockSignal
                    {
                        ResourceType = notAvailableResourceType,
                        Level = _levelSettingsManager.GetCurrentLevel(),
                        DeadlockTarget = notAvailableTask
                    });
                    Debug.Log($"Deadlock founded, can't provide resource {notAvailableResourceType} for target {notAvailableTask?.GetGameObject().name}");
                    // The signal takes its level from LevelSettingsManager, while analytics uses
                    // the level from AnalyticsGlobalContext.
                    _gameAnalytics.LevelDeadlockDetected(_analyticsGlobalContext.GetCurrentLevel(), notAvailableResourceType);
                }
            }
        }
    }
}
