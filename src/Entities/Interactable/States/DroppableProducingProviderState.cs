/*
 * Turns an object into a producer that absorbs workers, hides them and periodically drops
 * resources scaled by the worker count. ProvisionCustomPipeline walks each worker to the object,
 * teleports it to an exit position, hides it and adds it to _workers. It also queues a final
 * callback that removes the worker again and cancels the task. While _workers is non-empty during
 * gameplay, Tick counts _currentTimeout down at the current speed multiplier and, on expiry, drops
 * resources and restarts. OnInteractionStarted and OnInteractionFinished keep _currentWorkerCount,
 * the producing signals and the visible child object in step.
 */
using System;
using Game.Managers.AudioManager;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.GameManager;
using Game.Managers.TaskManager;
using Game.Systems.AISystem;
using Game.Systems.AISystem.Interfaces;
using Game.Systems.AISystem.Tasks;
using Game.UI.CooldownBar.Signals;
using Game.UI.DroppableBar.Signals;
using UnityEngine;
using Zenject;
using FrozenStateChangedSignal = Game.Entities.Interactable.Signals.FrozenStateChangedSignal;
using StateChangedSignal = Game.Entities.Interactable.Signals.StateChangedSignal;

namespace Game.Entities.Interactable.States
{
    class DroppableProducingProviderState : DroppableBaseState
    {
        [Inject] private readonly AIFunctionTask.Factory _aiFunctionTaskFactory;
        [Inject] private readonly AIInteractTask.Factory _aiInteractTaskFactory;
        [Inject] private readonly AIMoveToObjectTask.Factory _aiMoveToObjectTaskFactory;
        [Inject] private readonly AISecondaryInteractTask.Factory _aiSecondaryInteractTaskFactory;
        [Inject] private readonly AIWaitForOtherWorkers.Factory _aiWaitingForOtherWorkersFactory;
        [Inject] private readonly AIWaitWhileBusyTask.Factory _aiWaitWhileBusyTaskFactory;
        [Inject] private readonly AIWaitAndFunction.Factory _aiWaitAndFunctionFactory;
        [Inject] private readonly AITeleportToPositionTask.Factory _aiTeleportToPositionTaskFactory;
        [Inject] private readonly AIMoveToPositionWithCancelCallbackTask.Factory _aiMoveToPositionWithCancelCallbackTaskFactory;
        [Inject] private readonly TaskManager _taskManager;

        /// <summary>
        /// Seconds until the next drop. It is reset to BalanceSettings.FloatParam0 on Enter, when
        /// the first worker starts, and after each drop.
        /// </summary>
        protected float _currentTimeout;

        [Inject] protected GameManager _gameManager;

        /// <summary>
        /// A rising exit index, wrapped by GetWorkerExitPosition, so successive workers leave at
        /// different exits.
        /// </summary>
        private int _counter;

        private void Awake()
        {
            // Caches every direct child; UpdateState shows the one whose index equals the worker
            // count.
            _childGameObjects = new GameObject[transform.childCount];
            for (int i = 0; i< transform.childCount; i++)
            {
                _childGameObjects[i] = transform.GetChild(i).gameObject;
            }
        }

        public override int GetCurrentWorkerCount()
        {
            // Counts the hidden workers held in _workers, not the interaction counter
            // _currentWorkerCount.
            return _workers.Count;
        }

        public override bool IsProvideCustomPipeline()
        {
            return true;
        }

        public override void ProvisionCustomPipeline(AIController aiController, Task task, IAIFacade aiFacade, float multiplier, bool isPrimaryMode)
        {

            aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
            {
                
            }));
            // If the walk is cancelled, only the primary worker's callback cancels the shared
            // task.
            aiController.PushTask(_aiMoveToPositionWithCancelCallbackTaskFactory.Create(GetGameObject().transform.position, 0, (facade) =>
            {
                if (isPrimaryMode)
                {
                    _taskManager.SetTaskStatus(task, ETaskStatus.Cancelled);
                }
            }));
            // _counter is read and advanced when the pipeline is built, so each provisioned worker
            // gets the next exit slot.
            aiController.PushTask(_aiTeleportToPositionTaskFactory.Create(GetWorkerExitPosition(_counter++)));
            if (isPrimaryMode)
            {
                // The primary worker pushes WaitingOthers and then WaitingCancel to the task
                // manager.
                aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
                {
                    _taskManager.SetTaskStatus(task, ETaskStatus.WaitingOthers);
                }));
                aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
                {
                    _taskManager.SetTaskStatus(task, ETaskStatus.WaitingCancel);
                }));
            }
            aiController.PushTask(_aiFunctionTaskFactory.Create(facade =>
            {
                // Hides the worker and registers it as held by this object; StateChangedSignal
                // reports that the occupancy changed.
                facade.GetViewController().SetVisibility(false);
                _workers.Add(facade);
                _signalBus?.Fire(new StateChangedSignal());
            }));
            aiController.PushTask(_aiWaitAndFunctionFactory.Create(facade =>
            {
                // The Contains check keeps the signal from firing if the worker was already taken
                // out, for example by GetWorker.
                if (_workers.Contains(facade))
                {
                    _workers.Remove(facade);
                    _signalBus?.Fire(new StateChangedSignal());
                }
                if (isPrimaryMode)
                {
                    _taskManager.SetTaskStatus(task, ETaskStatus.Cancelled);
                }
            }));
        }

        protected bool _isFrozen = false;

        public override void Enter()
        {
            // Enter does its own setup without calling the base. It reactivates the object,
            // attaches or detaches the path controller per PathSettings.Attached, resets the
            // timer, and shows the child for the current worker count.
            gameObject.SetActive(true);
            if (PathSettings.Attached)
            {
                _pathController.AttachToPath();
            }
            else
            {
                _pathController.DetachFromPath();
            }
            
            _currentTimeout = BalanceSettings.FloatParam0;

            // Any earlier subscription is dropped first so the handler is subscribed only once.
            _signalBus.TryUnsubscribe<FrozenStateChangedSignal>(OnFrozenStateChanged);
            _signalBus.Subscribe<FrozenStateChangedSignal>(OnFrozenStateChanged);
            
            UpdateState();
        }

        public override void Tick()
        {
            // No progress happens outside gameplay or while no worker is held.
            if (_gameManager.GetCurrentState() == GameState.Gameplay && IsBusy())
            {
                // Speed scales the countdown, and a frozen object has a multiplier of 0 and
                // stalls. Example: FloatParam0 = 6 with multiplier 2 gives a drop every 3 seconds.
                _currentTimeout -= Time.deltaTime * _currentMultiplier;
                if (_currentTimeout < 0)
                {
                    // Stop is fired before the drop, and start is fired after Restart, carrying
                    // the full FloatParam0 again.
                    _signalBus.Fire(new DroppableProducingStopSignal(){State = this});
                    DropResources();
                    Restart();
                    _signalBus.Fire(new DroppableProducingStartSignal() {State = this, Value = BalanceSettings.FloatParam0, Speed = _currentMultiplier, WorkerCount = _currentWorkerCount });
                }
            }
        }

        protected virtual void DropResources()
        {
            // GetGiveResources is called twice: once to credit the resource manager and once for
            // the floating display. Both calls use the same worker count.
            _resourceManager.Push(GetGiveResources());
            _fxFloatingResourcesManager.DropResources(transform.position, GetGiveResources(), false);
            _audioManager.Play(AudioSettings.Special1);
        }

        public virtual void OnFrozenStateChanged(FrozenStateChangedSignal signal)
        {
            // Only freeze signals whose point lies on this object's path, as judged by
            // CheckWayPoint, change the frozen flag.
            if (_pathController.CheckWayPoint(signal.Point))
            {
                _isFrozen = signal.Flag;
                SetSpeedMultiplier(_speedMultiplier);
            }
        }

        public override void AppliedBooster(Managers.BoosterManager.Interfaces.BoosterType boosterType, params object[] args)
        {
            base.AppliedBooster(boosterType, args);

            if (boosterType == Managers.BoosterManager.Interfaces.BoosterType.Acceleration)
            {
                // The Acceleration booster passes its multiplier as a boxed float in args[0]; any
                // other boxed type throws on this cast.
                SetSpeedMultiplier((float) args[0]);
            }
        }

        protected float _speedMultiplier = 1f;
        protected float _currentMultiplier = 1f;
        public virtual void SetSpeedMultiplier(float multiplier)
        {
            _speedMultiplier = multiplier;
            // The requested speed is kept while frozen, so unfreezing restores it. Example: speed
            // 1.5 gives 0 while frozen and 1.5 again once the flag clears.
            _currentMultiplier = _isFrozen ? 0 : _speedMultiplier;
        }

        public virtual bool TrySetSpeedMultiplier(float multiplier)
        {
            SetSpeedMultiplier(multiplier);
            return true;
        }

        public override Managers.CancelManager.ECancelCommandType GetCancelType()
        {
            return Managers.CancelManager.ECancelCommandType.AdditionalWorker;
        }

        protected virtual void Restart()
        {
            _currentTimeout = BalanceSettings.FloatParam0;
        }

        protected GameObject[] _childGameObjects;
        
        private void UpdateState()
        {
            // Needs at least _currentWorkerCount + 1 children. With 3 children and a count of 2,
            // only the third child stays active.
            foreach (var item in _childGameObjects)
            {
                item.SetActive(false);
            }
            _childGameObjects[_currentWorkerCount].SetActive(true);
        }

        public override void OnInteractionStarted()
        {
            // The first worker starts production, and the prefix increment puts the new count into
            // the signal. Later workers only fire a changed signal.
            if (_currentWorkerCount == 0)
            {
                _isInteractaion = true;
                _signalBus.Fire(new DroppableProducingStartSignal()
                {
                    State = this,
                    Value = BalanceSettings.FloatParam0,
                    Speed = _currentMultiplier,
                    WorkerCount = ++_currentWorkerCount
                });
                _currentTimeout = BalanceSettings.FloatParam0;
                if(FXSettings.OnStarted != null)
                    _fxPlayer.Play(FXSettings.OnStarted, new Effects.FXPlayer.VectorPositionProvider(transform.position + Vector3.back * 2), BalanceSettings.InteractionTime);
            }
            else
            {
                _signalBus.Fire(new DroppableProducingChangedSignal()
                {
                    State = this,
                    Value = BalanceSettings.FloatParam0,
                    Speed = _currentMultiplier,
                    WorkerCount = ++_currentWorkerCount
                });
            }
            
            UpdateState();
        }

        public override void OnInteractionFinished(int multiplier = 1)
        {
            _currentWorkerCount--;
            // When the last worker finishes, production stops and the finish sound plays;
            // otherwise listeners get the reduced count.
            if (_currentWorkerCount == 0)
            {
                _isInteractaion = false;
                _signalBus.Fire(new DroppableProducingStopSignal(){State = this});
                _audioManager.Play(AudioSettings.Finish);
            }
            else
            {
                _signalBus.Fire(new DroppableProducingChangedSignal()
                {
                    State = this,
                    Value = BalanceSettings.FloatParam0,
                    Speed = _currentMultiplier,
                    WorkerCount = _currentWorkerCount
                });
            }
            UpdateState();
        }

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
            return _workers.Count != 0;
        }

        public bool IsEmpty()
        {
            return _workers.Count == 0;
        }

        public override ResourceStack[] GetGiveResources()
        {
            var balanceSettingsGive = GetBalanceSettings().Give;
            var resources = new ResourceStack[balanceSettingsGive.Length];
            for (var i = 0; i < balanceSettingsGive.Length; i++)
            {
                // Each given stack is multiplied by the interaction count. Example: a Give of 5
                // with 2 workers yields 10.
                resources[i] = balanceSettingsGive[i] * _currentWorkerCount;
            }

            return resources;
        }
    }
}
