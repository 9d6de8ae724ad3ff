/*
 * Runs a building that creates one kind of worker and then cycles between an idle state and a
 * timed producing state. A finished interaction in state 0 advances the state and creates and
 * registers a worker. It places the worker at a configured start slot and runs it through
 * CreatedWorker, WorkerEnter and WorkerExit, and _isIgnoreInitial swallows that first enter/exit
 * pair. Later WorkerEnter calls switch to state 2 and start a countdown from the state's
 * interaction time. When the countdown ends, Update plays the first worker's appearing animation
 * and makes it exit, and WorkerExit returns the building to state 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Enums;
using Game.Entities.Interactable.Components;
using Game.Entities.Interactable.Components.Signals;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Interactable.States;
using Game.Entities.Settings;
using Game.Entities.Worker;
using Game.Helpers;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.BuildingManager;
using Game.Managers.BuildingManager.Interfaces;
using Game.Managers.GameManager;
using Game.Managers.WorkerManager;
using Game.UI.ProducingBar.Signals;
using Game.Systems.AISystem.Enums;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Entities.Interactable
{
    public class Geyser : StateController, IWorkerProviderBuilding, IWorkerPositionProvider, IFastResetProvider
    {
        /// <summary>
        /// Workers in creation order. The list index is the start-slot index used by
        /// GetWorkerPosition, and Update drives only the first entry.
        /// </summary>
        protected readonly List<IWorker> _workers = new List<IWorker>();
        private float                    _boosterMultiplier = 1.0f;
        private float                    _timeout;
        /// <summary>
        /// True until the first WorkerExit, so the enter/exit pair run right after creating the
        /// worker neither starts nor stops production.
        /// </summary>
        private bool                     _isIgnoreInitial = true;

        public   EWorkerType              WorkerType = EWorkerType.Cloud;
        public   WorkerBuildingSettings   WorkerBuildingSettings;
        
        [Inject] private BuildingManager  _buildingManager;
        [Inject] private GameManager      _gameManager;
        [Inject] private WorkerManager    _workerManager;

        public bool IsProvideWorkers()
        {
            return true;
        }

        public EWorkerType GetProvidedWorkerType()
        {
            return WorkerType;
        }

        protected override void Update()
        {
            base.Update();
            // The countdown runs only while the current index is the last one; with three states,
            // SetState(2) in WorkerEnter starts it. It is scaled by the booster: for example,
            // interaction time 3 and multiplier 2 reach 0.1 after 1.45 s and go below zero after
            // 1.5 s.
            if (_currentState == GetMaxState())
            {
                if (_timeout < 0.1f)
                {
                    if ((_workers[0] as WorkerFacade)?.WorkerAnimationController.GetState() != EAIAnimationState.Appearing)
                    {
                        (_workers[0] as WorkerFacade)?.WorkerAnimationController.SetState(EAIAnimationState.Appearing);
                    }
                }

                if (_timeout < 0f)
                {
                    // This runs on every frame that finds the countdown below zero while the last
                    // state is still current.
                    _workers[0].WorkerExit();
                }

                _timeout -= Time.deltaTime * _boosterMultiplier;
            }
        }

        public override void OnInteractionFinished(int multiplier = 1)
        {
            base.OnInteractionFinished(multiplier);

            if (_currentState == 0)
            {
                NextState();

                _signalBus?.Fire(new UpdateBonusSignal { BonusType = BonusType.MultifunctionalHammer });

                IWorker worker = _workerManager.CreateWorker(WorkerType);
                
                // The worker is registered with the worker manager only in these three game
                // states. In other states it is still created, placed and attached to this
                // building.
                if (_gameManager.GetCurrentState() == GameState.PreGameplay || 
                    _gameManager.GetCurrentState() == GameState.BoosterApplying ||
                    _gameManager.GetCurrentState() == GameState.Gameplay)
                {
                    _workerManager.RegisterWorker(worker);
                }
                
                // _workers.Count is read before CreatedWorker adds the worker, so the new worker
                // takes the next free slot.
                worker.GetGameObject().transform.position = WorkerBuildingSettings?.WorkerStartPositions != null
                    ? GetWorkerPosition(_workers.Count)
                    : transform.position;
                
                CreatedWorker(worker);
                WorkerEnter(worker);
                WorkerExit(worker);
            }
        }
        
        public virtual void RegisteredWorker(IWorker worker)
        {
            
        }

        public virtual void UnregisteredWorker(IWorker worker)
        {
            
        }

        private void CreatedWorker(IWorker worker)
        {
            // The name uses the count before adding, so workers are named Cloud0, Cloud1 and so
            // on.
            worker.GetGameObject().name = $"Cloud{_workers.Count}";
            _workers.Add(worker);
            (worker as WorkerFacade)?.SetSpeedMultiplier(_boosterMultiplier);
            worker.BuildingRegister(this);
        }

        public void WorkerEnter(IWorker worker)
        {
            worker.WorkerEnter();

            if (!_isIgnoreInitial)
            {
                SetState(2);
                var state = CurrentState as BaseState;
                // A current state that is not a BaseState gives a zero countdown.
                _timeout = state != null ? state.BalanceSettings.InteractionTime : 0f;

                _signalBus.Fire(new ProducingStartSignal
                {
                    State = CurrentState as BaseState,
                    Value = _timeout,
                    Speed = _boosterMultiplier,
                });
                
            }
        }

        public void WorkerExit(IWorker worker)
        {
            if (_isIgnoreInitial)
            {
                _isIgnoreInitial = false;
                return;
            }
            
            _signalBus.Fire(new ProducingStopSignal
            {
                State = CurrentState as BaseState,
            });
            
            SetState(1);
        }

        public int WorkerCount()
        {
            return _workers.Count;
        }
        
        public int WorkerInBuildingCount()
        {
            return WorkerCount();
        }

        public Vector3[] GetWorkerPositions()
        {
            List<Vector3> positions = new List<Vector3>();

            WorkerBuildingSettings.WorkerStartPositions?.ForEach(x =>
            {
                positions.Add(x.position + transform.position);
            });

            return positions.ToArray();
        }

        public Vector3 GetWorkerPosition(int number)
        {
            // Start positions are offsets from the building. An index past the array, for example
            // 2 with two offsets, falls back to the building's own position.
            return number < WorkerBuildingSettings.WorkerStartPositions.Length
                ? WorkerBuildingSettings.WorkerStartPositions[number].position + transform.position
                : transform.position;
        }

        /// <summary>
        /// Matches by reference, so a worker's position is its slot in creation order; a worker not
        /// in the list gets the building position.
        /// </summary>
        public Vector3 GetWorkerPosition(IWorker worker)
        {
            for(var i = 0; i < _workers.Count; i++)
            {
                if (_workers[i] == worker)
                {
                    return GetWorkerPosition(i);
                }
            }

            return transform.position;
        }

        public int GetMaxState()
        {
            return States.Length - 1;
        }

        public override bool IsLastState()
        {
            return CurrentState == States[GetMaxState()];
        }

        public override void Initialize()
        {
            base.Initialize();
            
            _buildingManager.RegisterBuilding(this);
            
            // A building placed past state 0 starts with a worker. It is created the same way as
            // after a finished interaction, but without advancing the state or refreshing the
            // bonus.
            if (StartState > 0)
            {
                IWorker worker = _workerManager.CreateWorker(WorkerType);
                
                if (_gameManager.GetCurrentState() == GameState.PreGameplay || 
                    _gameManager.GetCurrentState() == GameState.BoosterApplying ||
                    _gameManager.GetCurrentState() == GameState.Gameplay)
                {
                    _workerManager.RegisterWorker(worker);
                }
                
                worker.GetGameObject().transform.position = WorkerBuildingSettings?.WorkerStartPositions != null
                    ? GetWorkerPosition(_workers.Count)
                    : transform.position;
                
                CreatedWorker(worker);
                WorkerEnter(worker);
                WorkerExit(worker);
            }
        }

        public override void AppliedBooster(BoosterType boosterType, params object[] args)
        {
            base.AppliedBooster(boosterType, args);
            
            if (boosterType == BoosterType.Acceleration)
            {
                // The multiplier is read from the first argument as a float. CreatedWorker hands
                // it to workers created later, and Update scales the countdown with it.
                _boosterMultiplier = (float) args[0];
                return;
            }
        }

        public override bool IsAvailableBonus()
        {
            return base.IsAvailableBonus() && IsInteractable();
        }

        public override bool IsShowingHint()
        {
            return !IsLastState() && base.IsShowingHint();
        }

        void IFastResetProvider.Reset()
        {
            // Zeroing the countdown makes Update, while the last state is current, start the
            // appearing animation and then have the first worker exit.
            _timeout = 0f;
        }

        bool IFastResetProvider.IsAviabilityReset()
        {
            return IsLastState();
        }
    }
}
