/*
 * Sends the nearest worker to the main waypoint nearest an "empty" tap, meaning a press that hits
 * no worker or interactable target. It listens on the signal bus for pre-down presses, the input
 * toggle and the MultifunctionalHammer bonus start, stop and cancel signals, and keeps the toggle
 * and bonus as flags that can veto a move. A move happens only when the tap is close to a waypoint
 * and a full path from the worker to it exists. Each move also creates a Move cancel command for
 * that worker. Dispose removes the subscriptions made in the constructor.
 */
using System;
using Game.Entities.Enums;
using Game.Managers.AudioManager;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Managers.CancelManager;
using Game.Managers.GameManager;
using Game.Managers.PathFinding;
using Game.Managers.ResourceManager;
using Game.Managers.WorkerManager;
using UnityEngine;
using Zenject;
using Game.Managers.PathFinding.Interfaces;
using DG.Tweening;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.BonusManager;

namespace Game.Managers.InputManager.Handlers
{
    public class EmptyInputHandler : IDisposable
    {
        private readonly CancelCommandFactory _cancelCommandFactory;
        private readonly GameManager.GameManager _gameManager;
        private readonly GamePauseManager _gamePauseManager;
        private readonly IPathGraph _pathGraph;
        private readonly SignalBus _signalBus;
        private readonly WorkerManager.WorkerManager _workerManager;
        private readonly IInputManager _inputManager;
        /// <summary>
        /// Read once from the graph's average point spacing, so later changes to the graph do not
        /// change this limit.
        /// </summary>
        private readonly float _maxDistance;

        private bool _isInputToggle;
        /// <summary>
        /// Set from the start of a MultifunctionalHammer bonus until its stop or cancel signal;
        /// while set, taps move no worker.
        /// </summary>
        private bool _isStartHammerBonus;

        public EmptyInputHandler(
            GamePauseManager gamePauseManager,
            GameManager.GameManager gameManager,
            IPathGraph pathGraph,
            SignalBus signalBus,
            WorkerManager.WorkerManager workerManager,
            IInputManager inputManager,
            CancelCommandFactory cancelCommandFactory)
        {
            _cancelCommandFactory = cancelCommandFactory;
            _gameManager = gameManager;
            _gamePauseManager = gamePauseManager;
            _pathGraph = pathGraph;
            _signalBus = signalBus;
            _workerManager = workerManager;
            _inputManager = inputManager;
            _maxDistance = _pathGraph.AverageDistanceBetweenPoints;
            // With a null bus nothing is subscribed and the handler never reacts.
            _signalBus?.Subscribe<InputPreDownSignal>(OnInputPreDown);
            _signalBus?.Subscribe<InputToggleSignal>(OnInputToggle);
            _signalBus?.Subscribe<StartBonusSignal>(OnStartBonus);
            _signalBus?.Subscribe<StopBonusSignal>(OnStopBonus);
            _signalBus?.Subscribe<CancelBonusSignal>(OnCancelBonus);

        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<InputPreDownSignal>(OnInputPreDown);
            _signalBus?.Unsubscribe<InputToggleSignal>(OnInputToggle);
            _signalBus?.Unsubscribe<StartBonusSignal>(OnStartBonus);
            _signalBus?.Unsubscribe<StopBonusSignal>(OnStopBonus);
            _signalBus?.Unsubscribe<CancelBonusSignal>(OnCancelBonus);
        }

        public void OnInputToggle(InputToggleSignal signal)
        {
            _isInputToggle = signal.Toggle;
        }

        public void OnInputPreDown(InputPreDownSignal signal)
        {
            // Requires all four: pointer not over UI, gameplay running unpaused with no hammer
            // bonus, the pressed object empty (null counts as empty), and input not toggled.
            if (_inputManager.IsPointerOverUI() == false && CheckAbilityInput() && CheckNoEmpty(signal.GameObject) == false && _isInputToggle == false)
            {
                var pathPoint = _pathGraph.GetMainWayPoint(signal.Position);
                var preWayPointPos = pathPoint.transform.position;

                // Example: with an average spacing of 1.5, a tap 2 units from its nearest main
                // waypoint returns here and moves nobody.
                if (Vector2.Distance(preWayPointPos, signal.Position) >= _maxDistance)
                {
                    return;
                }

                var worker = _workerManager.GetNearestWorker(EWorkerType.Worker, preWayPointPos);
                // A worker already within 0.1 of the waypoint is not sent again.
                if (worker != null && Vector2.Distance(worker.GetGameObject().transform.position, preWayPointPos) > 0.1f)
                {
                    // Only an Ok path status leads to a move, so a worker cannot be sent to a
                    // point it can't reach.
                    if (_pathGraph.SearchPathFull(worker.GetGameObject().transform.position, preWayPointPos).PathStatus ==
                        Path.EPathStatus.Ok)
                    {
                        worker.GoToSpawnPoint(pathPoint.transform.position);
                        _cancelCommandFactory.Create(ECancelCommandType.Move, worker);
                    }
                }
            }
        }

        public void OnStartBonus(StartBonusSignal signal)
        {
            if (signal.BonusType == BonusType.MultifunctionalHammer)
            {
                _isStartHammerBonus = true;
            }
        }

        public void OnStopBonus(StopBonusSignal signal)
        {
            if (signal.BonusType == BonusType.MultifunctionalHammer)
            {
                _isStartHammerBonus = false;
            }
        }

        public void OnCancelBonus(CancelBonusSignal signal)
        {
            if (signal.BonusType == BonusType.MultifunctionalHammer)
            {
                _isStartHammerBonus = false;
            }
        }

        private bool CheckAbilityInput()
        {
            return _gameManager.GetCurrentState() == GameState.Gameplay && _gamePauseManager.IsPaused() == false && _isStartHammerBonus == false;
        }

        public bool CheckNoEmpty(GameObject go)
        {
            // True when the object has an IWorker or IInteractableTarget component; null yields
            // false, so a press on nothing counts as empty.
            return go != null && (go.GetComponent<IWorker>() != null || go.GetComponent<IInteractableTarget>() != null);
        }
    }
}
