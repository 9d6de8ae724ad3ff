/*
 * Shows a NeedWater hint while a worker of this target's worker type is being dragged, and removes
 * it when the worker is dropped. On entering PreGameplay it collects the objects connected to all
 * path waypoints and keeps the first one that carries an ISelectStateProvider. The hint appears
 * only if such a provider exists and is not blocked. Dependencies arrive through Construct and
 * subscriptions are made in Initialize, so Construct must run first for the bus to be set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Enums;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Worker.Signals;
using Game.Helpers;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.TaskManager;
using Game.UI.Hint;
using Game.UI.Hint.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.Handlers
{
    public class NeedWaterHintHandler : IInitializable, IDisposable
    {
        /// <summary>
        /// The hint currently on screen, or null. Only one is tracked, so a second drag before a
        /// drop replaces the reference.
        /// </summary>
        private UIHint _currentHint;
        private IHintProvider _hintProvider;
        private IPathController _pathController;
        private ISelectStateProvider _selectStateProvider;
        private SignalBus _signalBus;
        private ITaskTarget _taskTarget;
        private UIHintManager _uiHintManager;

        public void Dispose()
        {
            _signalBus?.Unsubscribe<WorkerDragedSignal>(OnWorkerDraged);
            _signalBus?.Unsubscribe<WorkerDropedSignal>(OnWorkerDroped);
            _signalBus?.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        public void Initialize()
        {
            _signalBus?.Subscribe<WorkerDragedSignal>(OnWorkerDraged);
            _signalBus?.Subscribe<WorkerDropedSignal>(OnWorkerDroped);
            _signalBus?.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        [Inject]
        public void Construct(SignalBus signalBus, IHintProvider hintProvider,  ITaskTarget taskTarget, UIHintManager uiHintManager, IPathController pathController)
        {
            _pathController = pathController;
            _uiHintManager = uiHintManager;
            _signalBus = signalBus;
            _taskTarget = taskTarget;
            _hintProvider = hintProvider;
        }

        private void OnGameStateChanged(GameStateChangedSignal obj)
        {
            if (obj.NewGameState == GameState.PreGameplay)
            {
                List<GameObject> gos = new List<GameObject>();

                // Flattens every waypoint's connected objects into one list, in waypoint order.
                _pathController.GetWayPoints().Select(x => x.ConnectedGameObjects)
                    .ForEach(x => { gos.AddRange(x); });

                // FirstOrDefault yields null when no connected object has the component, and a
                // null provider keeps the hint from ever showing.
                _selectStateProvider = gos.Where(x => x.GetComponent<ISelectStateProvider>() != null)
                    .Select(x => x.GetComponent<ISelectStateProvider>()).FirstOrDefault();
            }
        }

        private void OnWorkerDraged(WorkerDragedSignal signal)
        {
            // A facade that is not a WorkerFacade gives a null type, which never equals the
            // target's worker type.
            var data = (signal.Facade as Worker.WorkerFacade)?.WorkerType;
            EWorkerType type = _taskTarget.GetWorkerType();
            
            if (data == type)
            {
                if (_selectStateProvider != null && !_selectStateProvider.IsBlocked())
                {
                    _currentHint = _uiHintManager.GetHint(_hintProvider, UIHint.UIHintType.NeedWater);
                    _currentHint.FitToScreen();
                }
            }
        }

        private void OnWorkerDroped(WorkerDropedSignal signal)
        {
            // The reference is cleared even when no hint was shown, so a drop without a hint does
            // nothing harmful.
            if (_currentHint != null)
            {
                _uiHintManager.RemoveHint(_currentHint);
            }
            
            _currentHint = null;
        }
    }
}
