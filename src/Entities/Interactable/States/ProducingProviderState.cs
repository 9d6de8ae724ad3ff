/*
 * Runs a worker-operated production timer that only counts down while the state is Busy.
 * ProvisionCustomPipeline queues a worker's steps: show the worker, walk to this object, mark the
 * task as waiting, wait for the other workers, then (for the primary worker) set the task to
 * WaitingCancel and switch to Busy, and finally wait while busy. Tick then repeats timed cycles,
 * each of which drops resources, resets the timer and refreshes the worker producing bar through
 * stop and start signals. Enter does not call the base Enter, so entering neither drops resources
 * nor fires ProducingStartSignal.
 */
using System;
using DigitalOpus.MB.Core;
using Game.Effects;
using Game.Entities.Interactable.Handlers;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.Signals;
using Game.Entities.Settings;
using Game.Managers.GameManager;
using Game.Systems.AISystem;
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager;
using Game.Systems.AISystem.Interfaces;
using Game.Systems.AISystem.Tasks;
using Game.UI.Hint;
using Game.UI.RoundBar.Signals;
using Game.UI.WorkerProducingBar.Signals;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.States
{
    public class ProducingProviderState : ResourceProviderState, IProducingProvider
    {
        [Inject]
        private readonly AIFunctionTask.Factory _aiFunctionTaskFactory;

        [Inject]
        private readonly AIInteractTask.Factory _aiInteractTaskFactory;

        [Inject]
        private readonly AIMoveToObjectTask.Factory _aiMoveToObjectTaskFactory;

        [Inject]
        private readonly AISecondaryInteractTask.Factory _aiSecondaryInteractTaskFactory;

        [Inject]
        private readonly AIWaitForOtherWorkers.Factory _aiWaitingForOtherWorkersFactory;

        [Inject]
        private readonly AIWaitWhileBusyTask.Factory _aiWaitWhileBusyTaskFactory;

        [Inject]
        private readonly TaskManager _taskManager;
        
        /// <summary>
        /// Defaults to Empty, the first enum member, so Tick does no counting until SetBusy runs.
        /// </summary>
        private EState _currentState;

        public enum EState
        {
            Empty,
            Busy
        }

        /// <summary>
        /// Returning true signals that this state supplies its own worker task sequence through
        /// ProvisionCustomPipeline.
        /// </summary>
        public override bool IsProvideCustomPipeline()
        {
            return true;
        }

        /// <summary>
        /// Tasks are pushed in the order written, so the worker shows itself, moves, waits for
        /// others and only then may make the state busy.
        /// </summary>
        public override void ProvisionCustomPipeline(AIController aiController, Task task, IAIFacade aiFacade, float multiplier, bool isPrimaryMode)
        {
            aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
            {
                facade.GetViewController().SetVisibility(true);
            }));
            
            aiController.PushTask(_aiMoveToObjectTaskFactory.Create(GetGameObject(), 0, false));

            // The status change is wrapped in a function task so it happens when the worker
            // reaches this step, not when the pipeline is built.
            aiController.PushTask(_aiFunctionTaskFactory.Create(facade => { _taskManager.SetTaskStatus(task, ETaskStatus.WaitingOthers); }));
            aiController.PushTask(_aiWaitingForOtherWorkersFactory.Create(task));
            
            // Only the primary worker sets the task to WaitingCancel and flips the state to Busy;
            // every other worker gets only the wait-while-busy task.
            if(isPrimaryMode)
            {
                aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
                {
                    _taskManager.SetTaskStatus(task, ETaskStatus.WaitingCancel);
                    
                    SetBusy();
                }));

                aiController.PushTask(_aiWaitWhileBusyTaskFactory.Create(this));
            }
            else
            {
                aiController.PushTask(_aiWaitWhileBusyTaskFactory.Create(this));
            }
        }

        public override void Enter()
        {
            gameObject.SetActive(true);

            if (PathSettings.Attached)
            {
                _pathController.AttachToPath();
            }
            else
            {
                _pathController.DetachFromPath();
            }

            // Each entry starts with a full cycle of FloatParam0 seconds at multiplier 1.
            _currentTimeout = BalanceSettings.FloatParam0;

            _signalBus.Subscribe<FrozenStateChangedSignal>(OnFrozenStateChanged);
        }

        public override void Tick()
        {
            // Production advances only during Gameplay and only while Busy.
            if (_gameManager.GetCurrentState() == GameState.Gameplay)
                if (IsBusy())
                {
                    // For example, with FloatParam0 = 5 and a multiplier of 2 a cycle ends after
                    // 2.5 seconds, and a multiplier of 0 (frozen) halts it.
                    _currentTimeout -= Time.deltaTime * _currentMultiplier;

                    // DropResources is the inherited version here and pays out
                    // BalanceSettings.Give. Restart refills the timer, and the state stays Busy,
                    // so cycles repeat until something calls SetEmpty.
                    if (_currentTimeout < 0)
                    {
                        _signalBus.Fire(new WorkerProducingStopSignal() {State = this});
                        
                        DropResources();

                        Restart();

                        _signalBus.Fire(new WorkerProducingStartSignal
                        {
                            State = this,
                            Value = BalanceSettings.FloatParam0,
                            Speed = _currentMultiplier
                        });
                    }
                }
        }

        public override void OnInteractionStarted()
        {
            _isInteractaion = true;
            
            _signalBus.Fire(new WorkerProducingStartSignal
            {
                State = this,
                Value = BalanceSettings.FloatParam0,
                Speed = _currentMultiplier
            });
            
            // Resetting here makes each interaction start a full cycle, whatever time was left
            // before.
            _currentTimeout = BalanceSettings.FloatParam0;
            
            if (FXSettings.OnStarted != null)
            {
                // The effect is placed 2 units along negative z from this object and lasts for
                // InteractionTime.
                _fxPlayer.Play(FXSettings.OnStarted,
                    new Effects.FXPlayer.VectorPositionProvider(transform.position + Vector3.back * 2f),
                    BalanceSettings.InteractionTime);
            }
        }

        public override void OnInteractionFinished(int multiplier = 1)
        {
            _isInteractaion = false;
            
            _signalBus.Fire(new WorkerProducingStopSignal() {State = this});
            
            _audioManager.Play(AudioSettings.Finish);
        }

        /// <summary>
        /// Unlike the base class, which always reports true, this reflects IsInteractable.
        /// </summary>
        public override bool IsInteractableOrWorking()
        {
            return IsInteractable();
        }

        public override bool IsAvailableBonus()
        {
            return false;
        }

        public bool IsBusy()
        {
            return _currentState == EState.Busy;
        }

        public bool IsEmpty()
        {
            return _currentState == EState.Empty;
        }

        public void SetBusy()
        {
            _currentState = EState.Busy;
        }

        public void SetEmpty()
        {
            _currentState = EState.Empty;
        }
    }
}
