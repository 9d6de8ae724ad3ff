/*
 * Runs one interaction shared by several AI workers. The remaining time in _progress starts at the
 * interaction time. A primary worker reduces it by deltaTime × multiplier per processed "primary"
 * event, and each helper by (FloatParam0 − 1) times that per "other" event.
 * ProvisionCustomPipeline pushes a chain of tasks onto a worker's AI controller: join, walk to a
 * slot, then a primary or helper interaction. Callbacks in that chain keep _workers,
 * _currentWorkerCount, the task status and the progress-bar signals in step. _workers lists joined
 * facades, while _currentWorkerCount counts those that have reached the interaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Enums;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Settings;
using Game.Helpers;
using Game.Managers.AudioManager;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.CancelManager;
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager;
using Game.Systems.AISystem;
using Game.Systems.AISystem.Interfaces;
using Game.Systems.AISystem.Tasks;
using Game.UI.DroppableBar.Signals;
using Zenject;
using UnityEngine;
using Task = Game.Managers.TaskManager.Task;

namespace Game.Entities.Interactable.States
{
    public class SeveralWorkerState : BaseState, IWorkerHandlerProvider, IWorkerPositionProvider,
        IRecoveryBonusProvider, IProgressProvider
    {
        public InteractPositionSettings InteractPositionSettings;
        private int _currentWorkerCount = 0;

        [Inject]
        private readonly AIFunctionTask.Factory _aiFunctionTaskFactory;

        [Inject]
        private readonly AIInteractTask.Factory _aiInteractTaskFactory;

        [Inject]
        private readonly AIMoveToPositionTask.Factory _aiMoveToPositionTaskFactory;

        [Inject]
        private readonly
            AIMoveToPositionWithCancelCallbackTask.Factory _aiMoveToPositionWithCancelCallbackTaskFactory;

        [Inject]
        private readonly AIMoveToObjectTask.Factory _aiMoveToObjectTaskFactory;

        [Inject]
        private readonly AISecondaryInteractTask.Factory _aiSecondaryInteractTaskFactory;

        [Inject]
        private readonly AIWaitForOtherWorkers.Factory _aiWaitingForOtherWorkersFactory;

        [Inject]
        private readonly AIInteractProgressPrimaryTask.Factory _aiInteractProgressPrimaryTaskFactory;

        [Inject]
        private readonly AIInteractProgressOtherTask.Factory _aiInteractProgressOtherTaskFactory;

        [Inject]
        private readonly TaskManager _taskManager;

        private readonly List<IAIFacade> _workers = new List<IAIFacade>();
        private float _progress;
        private float _multiplier = 1f;

        public override void Enter()
        {
            base.Enter();
            Restart();
        }

        private void Restart()
        {
            // Progress counts down, so a reset refills it to the full interaction time.
            _progress = GetBalanceSettings().InteractionTime;
        }

        public int GetCurrentWorkerCount()
        {
            return _workers.Count;
        }

        public IWorker GetWorker()
        {
            IWorker worker = null;
            if (_workers.Count > 0)
            {
                // Returns the most recently joined worker, or null when none has joined.
                worker = (IWorker) _workers[_workers.Count - 1];
            }

            return worker;
        }

        public Vector3 GetWorkerSpawnPosition()
        {
            // The slot is indexed by the number of workers currently interacting, so it must be
            // below the number of configured positions. The offsets are relative to the object's
            // position.
            return InteractPositionSettings.Positions[_currentWorkerCount] + transform.position;
        }

        public Vector3 GetWorkerPosition(int number)
        {
            return InteractPositionSettings.Positions[number] + transform.position;
        }

        public Vector3 GetWorkerPosition(IWorker worker)
        {
            // Ignores the worker and returns the object's own position.
            return transform.position;
        }

        public Vector3[] GetWorkerPositions()
        {
            var positions = new List<Vector3>();

            // A null position list yields an empty array.
            InteractPositionSettings.Positions?.ForEach(x => { positions.Add(x + transform.position); });
            return positions.ToArray();
        }

        public float GetCurrentProgress()
        {
            // For example, with a 10 s interaction and 4 s left, progress is 1 − 4/10 = 0.6.
            return 1f - _progress / GetBalanceSettings().InteractionTime;
        }

        public override bool IsShowingHint()
        {
            // The hint disappears as soon as any worker is interacting.
            return base.IsShowingHint() && _currentWorkerCount == 0;
        }

        public override bool IsAllWorkersAtOnce()
        {
            return false;
        }
        
        public override bool IsProvideCustomPipeline()
        {
            return true;
        }

        public override bool IsShowingOutline()
        {
            // Replaces the base outline rule entirely: the object is outlined when interactable
            // and available while frozen.
            return IsInteractable() && _aviabilityHandler.IsFrozenAvailable();
        }

        public override ECancelCommandType GetCancelType()
        {
            return ECancelCommandType.ManyWorker;
        }

        public override void ProvisionCustomPipeline(AIController aiController, Task task, IAIFacade aiFacade,
            float multiplier, bool isPrimaryMode)
        {
            

            // Makes the worker visible and registers it as joined.
            aiController.PushTask(_aiFunctionTaskFactory.Create((facade) =>
            {
                facade.GetViewController().SetVisibility(true);
                _workers.Add(facade);
            }));

            aiController.PushTask(_aiMoveToPositionWithCancelCallbackTaskFactory.Create(
                GetWorkerPosition(task.GetAssignedWorkersCount() - 1), 0, facade =>
                {
                    if (_workers.Contains(facade))
                    {
                        _workers.Remove(facade);
                        task.TryDeleteAssignedWorker(facade as IWorker);
                    }

                    if (isPrimaryMode)
                    {
                        _taskManager.SetTaskStatus(task, ETaskStatus.Cancelled);
                        Restart();
                    }
                }));

            if (isPrimaryMode)
            {
                // The primary worker's arrival marks the task Running and opens the shared bar
                // with the full time, speed, worker count and helper factor.
                aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
                {
                    _currentWorkerCount++;
                    _taskManager.SetTaskStatus(task, ETaskStatus.Running);
                    _signalBus.Fire<SeveralWorkerInteractStartSignal>(new SeveralWorkerInteractStartSignal()
                    {
                        State = this,
                        Value = BalanceSettings.InteractionTime,
                        Speed = _multiplier,
                        WorkerCount = _currentWorkerCount,
                        WorkerKoef = BalanceSettings.FloatParam0,
                    });

                }));
                // The first argument is the target's interaction type cast to float. The step
                // completes once _progress reaches 0. On finish, the worker leaves, the bar closes
                // and the task is marked Finished.
                aiController.PushTask(_aiInteractProgressPrimaryTaskFactory.Create(
                    (float) task.GetTarget().GetBalanceSettings().InteractionType,
                    task.GetTarget(), (facade) =>
                    {
                        
                        _currentWorkerCount--;
                        if (_workers.Contains(facade))
                        {
                            _workers.Remove(facade);
                        }

                        _signalBus.Fire<SeveralWorkerInteractStopSignal>(new SeveralWorkerInteractStopSignal()
                        {
                            State = this
                        });

                        _taskManager.SetTaskStatus(task, ETaskStatus.Finished);
                    }, (facade) =>
                    {
                        _currentWorkerCount--;
                        if (_workers.Contains(facade))
                        {
                            _workers.Remove(facade);
                        }
                        
                        // The target is told the interaction was cancelled only when no worker is
                        // still interacting. The progress is refilled either way.
                        if (_currentWorkerCount == 0)
                        {
                            (task.GetTarget() as IInteractableTarget)?.OnInteractionCancelled();
                        }

                        Restart();

                        _signalBus.Fire<SeveralWorkerInteractStopSignal>(new SeveralWorkerInteractStopSignal()
                        {
                            State = this
                        });

                        _taskManager.SetTaskStatus(task, ETaskStatus.Cancelled);
                    }, () => { return _progress <= 0f; }));

                // A primary worker gets no helper tasks.
                return;
            }

            // A helper's arrival raises the worker count and updates the bar. The count changes
            // the displayed speed through WorkerKoef.
            aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
            {
                _currentWorkerCount++;
                _signalBus.Fire<SeveralWorkerInteractChangedSignal>(new SeveralWorkerInteractChangedSignal()
                {
                    State = this,
                    Value = BalanceSettings.InteractionTime,
                    Speed = _multiplier,
                    WorkerCount = _currentWorkerCount,
                    WorkerKoef = BalanceSettings.FloatParam0,
                });
            }));
            // The helper's step shares the same completion rule on _progress. Its callback removes
            // the worker from the list and the task assignment and refreshes the bar.
            aiController.PushTask(_aiInteractProgressOtherTaskFactory.Create((float) task.GetTarget()
                    .GetBalanceSettings().InteractionType,
                task.GetTarget(), (facade) =>
                {
                    _currentWorkerCount--;
                    if (_workers.Contains(facade))
                    {
                        _workers.Remove(facade);
                    }

                    task.TryDeleteAssignedWorker(facade as IWorker);

                    _signalBus.Fire<SeveralWorkerInteractChangedSignal>(new SeveralWorkerInteractChangedSignal()
                    {
                        State = this,
                        Value = BalanceSettings.InteractionTime,
                        Speed = _multiplier,
                        WorkerCount = _currentWorkerCount,
                        WorkerKoef = BalanceSettings.FloatParam0,
                    });
                }, () => { return _progress <= 0f; }));
            // After the helper step, the worker is dropped from the list and the bar is refreshed
            // with the new count.
            aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
            {
                _currentWorkerCount--;
                if (_workers.Contains(facade))
                {
                    _workers.Remove(facade);
                }
                _signalBus.Fire<SeveralWorkerInteractChangedSignal>(new SeveralWorkerInteractChangedSignal()
                {
                    State = this,
                    Value = BalanceSettings.InteractionTime,
                    Speed = _multiplier,
                    WorkerCount = _currentWorkerCount,
                    WorkerKoef = BalanceSettings.FloatParam0,
                });
            }));
        }

        public override void OnInteractionProcessed(string e)
        {
            if (e.Equals("primary"))
            {
                // Per second of primary work, this removes 1 s × multiplier from the remaining
                // time.
                _progress -= Time.deltaTime * _multiplier;
                return;
            }

            if (e.Equals("other"))
            {
                // With FloatParam0 = 1.5 and multiplier 1, each helper removes 0.5 s per second. A
                // 10 s job with one helper therefore ends in about 10 / 1.5 ≈ 6.7 s.
                _progress -= Time.deltaTime * (GetBalanceSettings().FloatParam0 - 1) * _multiplier;
                return;
            }

            base.OnInteractionProcessed(e);
        }

        /// <summary>
        /// Only stores the speed. It reaches the bar through the next start or changed signal, and
        /// the progress countdown uses it directly.
        /// </summary>
        public void SetSpeedMultiplier(float i)
        {
            _multiplier = i;
        }

        public bool TrySetSpeedMultiplier(float i)
        {
            _multiplier = i;
            return true;
        }
    }
}
