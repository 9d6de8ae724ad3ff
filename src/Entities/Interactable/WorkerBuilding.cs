/*
 * Building that owns workers of one type and grows by levels. Initialize registers the building,
 * caps its levels, adopts matching scene workers and creates more until StartState is reached.
 * Each later level-up creates one more worker. Two lists track all registered workers and those
 * inside, and each change is announced on the signal bus. Worker and icon positions are settings
 * offsets added to the building's position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Interactable.Components.Signals;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.States;
using Game.Entities.Settings;
using Game.Entities.Worker;
using Game.Helpers;
using Game.Managers.BuildingManager.Interfaces;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.GameManager;
using Game.Managers.WorkerManager;
using Game.Entities.Enums;
using UnityEngine;
using Zenject;
using BuildingManager = Game.Managers.BuildingManager.BuildingManager;

namespace Game.Entities.Interactable
{
    public class WorkerBuilding : StateController, IWorkerProviderBuilding, IWorkerPositionProvider, IWorkerIconProvider, IUpgradeProvider
    {
        /// <summary>
        /// Registration order fixes each worker's slot: GetWorkerPosition(IWorker) maps the worker
        /// at index i to start position i.
        /// </summary>
        protected readonly List<IWorker> _workers = new List<IWorker>();
        /// <summary>
        /// Workers currently inside; WorkerEnter fills it, and WorkerExit and UnregisteredWorker
        /// remove from it.
        /// </summary>
        protected readonly List<IWorker> _workersInBuilding = new List<IWorker>();
        /// <summary>
        /// Given to each worker as it registers. The Acceleration booster sets it, and this class
        /// does not pass it on to workers registered earlier.
        /// </summary>
        protected float _boosterMultiplier = 1f;
        
        [Inject] private BuildingManager _buildingManager;
        [Inject] private GameManager _gameManager;
        [Inject] private WorkerManager _workerManager;
        [Inject] protected SignalBus _signalBus;
        
        public WorkerBuildingSettings WorkerBuildingSettings;
        public EWorkerType WorkerType;
        
        /// <summary>
        /// UpdateState replaces 0, or any value at or past the state count, with the last index;
        /// for example, with 4 states both 0 and 7 become 3.
        /// </summary>
        [Tooltip("Maximum level building. 0 - highest possible level")]
        public int MaximumState;
        
        public bool IsProvideWorkers()
        {
            return true;
        }

        public EWorkerType GetProvidedWorkerType()
        {
            return WorkerType;
        }

        public Vector3[] GetPositionWorkerIcons()
        {
            var positions = new List<Vector3>();
            WorkerBuildingSettings.WorkerIcons?.ForEach(x => positions.Add(x + transform.position));
            return positions.ToArray();
        }

        public Vector3 GetPositionWorkerIcon(int number)
        {
            if (number < WorkerBuildingSettings.WorkerIcons.Length)
            {
                return WorkerBuildingSettings.WorkerIcons[number] + transform.position;
            }
            else
            {
                return transform.position;
            }
        }

        public bool IsReverseIcon()
        {
            // A negative x scale means the building is mirrored; Initialize then calls ReverseIcon
            // on the settings.
            return transform.localScale.x < 0;
        }

        public virtual void RegisteredWorker(IWorker worker)
        {
            // The name is set before the worker is added, so names run Worker0, Worker1 and so on
            // in registration order.
            worker.GetGameObject().name ="Worker" + _workers.Count;
            _workers.Add(worker);
            (worker as WorkerFacade)?.SetSpeedMultiplier(_boosterMultiplier);
            _signalBus.Fire(new WorkerCreatedSignal() {Worker = worker});
            worker.BuildingRegister(this);
        }

        public virtual void UnregisteredWorker(IWorker worker)
        {
            // Removes the worker from both lists and fires only WorkerRemovedSignal, not
            // WorkerExitSignal.
            _workers.Remove(worker);
            _workersInBuilding.Remove(worker);
            _signalBus.Fire(new WorkerRemovedSignal() {Worker = worker});
        }

        protected virtual void CreatedWorker(IWorker worker)
        {
            RegisteredWorker(worker);
            // The worker enters first. worker.WorkerExit below is the worker's own method, so this
            // class's WorkerExit, and with it the removal from _workersInBuilding, is not called
            // here.
            WorkerEnter(worker);
            // Uses the slot of the worker just added; a worker with no start position goes out.
            if (WorkerBuildingSettings?.WorkerStartPositions?.ElementAtOrDefault(_workers.Count - 1)?.InBuilding != true)
                worker.WorkerExit();
        }

        public virtual void WorkerEnter(IWorker worker)
        {
            _workersInBuilding.Add(worker);
            worker.WorkerEnter();
            _signalBus.Fire(new WorkerEnterSignal() {Worker = worker});
        }

        public virtual void WorkerExit(IWorker worker)
        {
            _workersInBuilding.Remove(worker);
            _signalBus.Fire(new WorkerExitSignal() {Worker = worker});
        }

        public int WorkerCount()
        {
            return _workers.Count;
        }

        public int WorkerInBuildingCount()
        {
            return _workersInBuilding.Count;
        }

        public Vector3[] GetWorkerPositions()
        {
            var positions = new List<Vector3>();
            WorkerBuildingSettings.WorkerStartPositions?.ForEach(x => positions.Add(x.position + transform.position));
            return positions.ToArray();
        }

        public Vector3 GetWorkerPosition(int number)
        {
            if (number < WorkerBuildingSettings.WorkerStartPositions.Length)
            {
                return WorkerBuildingSettings.WorkerStartPositions[number].position + transform.position;
            }
            else
            {
                return transform.position;
            }
        }

        public Vector3 GetWorkerPosition(IWorker worker)
        {
            // Matches by reference. For example, the third registered worker gets slot 2, and an
            // unregistered worker gets the building's position.
            for (int i = 0; i < _workers.Count; i++)
            {
                var currentWorker = _workers[i];
                if (currentWorker == worker)
                {
                    return GetWorkerPosition(i);
                }
            }

            return transform.position;
        }

        public void UpdateState()
        {
            // Normalizes MaximumState, then marks only the states below it as interactable. With 4
            // states and MaximumState 3, states 0 to 2 can be used and state 3 cannot. Every state
            // must be a BaseState.
            if (MaximumState == 0 || MaximumState >= States.Length)
            {
                MaximumState = States.Length - 1;
            }

            for (int i = 0; i < States.Length; i++)
            {
                (States[i] as BaseState).Interactable = i < GetMaxState();
            }
        }

        public int GetMaxState()
        {
            return MaximumState;
        }
        
        public void SetStartState(int number)
        {
            StartState = number;
        }
        
        public void SetMaxState(int number)
        {
            MaximumState = number;
        }

        public override bool IsLastState()
        {
            // The last state is the one at MaximumState, which need not be the end of the array.
            return CurrentState == States[GetMaxState()];
        }

        public override void Initialize()
        {
            // UpdateState runs before base.Initialize, so the cap and the interactable flags are
            // set before the base setup.
            _buildingManager.RegisterBuilding(this);
            
            UpdateState();
            base.Initialize();

            if (IsReverseIcon())
            {
                WorkerBuildingSettings.ReverseIcon();
            }
            
            // FindObjectsOfType skips inactive objects, so only active WorkerFacades of matching
            // type are adopted and counted toward StartState.
            var workers = UnityEngine.Object.FindObjectsOfType<WorkerFacade>().Where(x => x.GetWorkerType() == WorkerType).ToArray();
            workers.ForEach(x =>
            {
                RegisteredWorker(x);
            });
            
            // StartState is the worker count to reach. For example, StartState 3 with one adopted
            // worker creates two; a value of zero or less creates none.
            var creatingWorkersCount = StartState - workers.Length;

            if (creatingWorkersCount > 0)
            {
                for (int i = 0; i < creatingWorkersCount; i++)
                {
                    var worker = _workerManager.CreateWorker(WorkerType);
                    // After the first Odysseus worker, WorkerType becomes MainHero. The rest of
                    // this loop and later upgrades then create MainHero workers, and
                    // GetProvidedWorkerType reports MainHero.
                    if (WorkerType == EWorkerType.MainHeroOdysseus)
                    {
                        WorkerType = EWorkerType.MainHero;
                        worker.SetWorkerType(WorkerType);
                    }
                    
                    // The worker manager registers the worker only in these three game states;
                    // this building adds it either way.
                    if (_gameManager.GetCurrentState() == GameState.PreGameplay || _gameManager.GetCurrentState() == GameState.BoosterApplying || _gameManager.GetCurrentState() == GameState.Gameplay)
                    {
                        _workerManager.RegisterWorker(worker);
                    }

                    // _workers.Count is read before CreatedWorker registers the worker, so it
                    // names the slot the new worker will take; for example, with two registered it
                    // goes to slot 2.
                    worker.GetGameObject().transform.position = WorkerBuildingSettings?.WorkerStartPositions != null ? GetWorkerPosition(_workers.Count) : transform.position;
                    CreatedWorker(worker);    
                }
            }

            foreach (var state in States)
            {
                if (state != CurrentState)
                {
                    state.GetGameObject().SetActive(false);
                }
            }
        }

        public override void AppliedBooster(BoosterType boosterType, params object[] args)
        {
            base.AppliedBooster(boosterType, args);
            
            switch (boosterType)
            {
                case BoosterType.Acceleration:
                    // args[0] must be a boxed float, because unboxing any other type throws
                    // InvalidCastException.
                    _boosterMultiplier = (float)args[0];
                    break;
                case BoosterType.UpgradeBuildings:
                    // Upgrades by taking the same path as a finished interaction, which also
                    // creates a worker; at the last state nothing happens.
                    if (!IsLastState())
                    {
                        OnInteractionFinished();
                    }
                    break;
            }
        }

        public override void OnInteractionFinished(int multiplier = 1)
        {
            base.OnInteractionFinished(multiplier);
            
            // Each level-up advances one state and adds exactly one worker; unlike Initialize,
            // PreGameplay does not register it with the worker manager.
            NextState();
            
            var worker = _workerManager.CreateWorker(WorkerType);

            if (_gameManager.GetCurrentState() == GameState.BoosterApplying || _gameManager.GetCurrentState() == GameState.Gameplay)
            {
                _workerManager.RegisterWorker(worker);
            }
            
            worker.GetGameObject().transform.position = WorkerBuildingSettings?.WorkerStartPositions != null ? GetWorkerPosition(_workers.Count) : transform.position;
            CreatedWorker(worker);
        }

        public override bool IsInteractable()
        {
            // The state at MaximumState is never interactable, so interaction stops at the cap.
            return base.IsInteractable() && GetCurrentStateIndex() < MaximumState;
        }

        public override bool IsAvailableBonus()
        {
            return base.IsAvailableBonus() && IsInteractable();
        }

        public override bool IsShowingHint()
        {
            return !IsLastState() && base.IsShowingHint();
        }
    }
}
