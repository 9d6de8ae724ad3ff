/*
 * Abstract base for input managers that tracks whether UI elements block input. Initialize
 * subscribes to the UI block and unblock, game-state and toggle signals and caches the camera
 * view, and Dispose removes those subscriptions. Subclasses that override either method need the
 * base call to keep this bookkeeping. IsUIBlocked reports whether any element is still registered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Game.Managers.CameraManager;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.InputManager.Settings;
using Game.Managers.WorkerManager;
using Game.UI.Interfaces;
using Game.Entities.Interactable.Interfaces;

namespace Game.Managers.InputManager
{
    public abstract class InputManager : IInitializable, ITickable, IDisposable
    {
        /// <summary>
        /// Comparer for raycast. Sorts objects by ascending priority: other objects first, then droppable targets, then workers.
        /// </summary>
        public class RaycastHit2DComparer : IComparer<RaycastHit2D>
        {
            /// <summary>
            /// Ranks each hit by its collider's components: 0 for plain objects, 1 for droppable
            /// targets and 2 for workers. An object with both counts as droppable, because that
            /// check runs second. Comparing a worker (2) with a plain object (0) returns 2, so the
            /// plain object sorts first.
            /// </summary>
            public int Compare(RaycastHit2D x, RaycastHit2D y)
            {
                int xPriority = 0;
                int yPriority = 0;
        
                xPriority = x.collider.gameObject.GetComponent<IWorker>() != null ? 2 : xPriority;
                xPriority = x.collider.gameObject.GetComponent<IDroppableTarget>() != null ? 1 : xPriority;
                yPriority = y.collider.gameObject.GetComponent<IWorker>() != null ? 2 : yPriority;
                yPriority = y.collider.gameObject.GetComponent<IDroppableTarget>() != null ? 1 : yPriority;
                return xPriority - yPriority;
            }
        }
        
        protected readonly InputManagerSettings _inputManagerSettings;
        protected readonly MainCamera _mainCamera;
        protected readonly SignalBus _signalBus;
        protected readonly GameManager.GameManager _gameManager;
        
        /// <summary>
        /// Distinct UI elements currently blocking input, added and removed through signals.
        /// </summary>
        private readonly List<IUIElement> _uiElements = new List<IUIElement>();
        protected Camera _mainCameraView;
        /// <summary>
        /// Last value received from InputToggleSignal, for subclasses to read.
        /// </summary>
        protected bool _inputToggle;

        public InputManager(SignalBus signalBus, MainCamera mainCamera, GameManager.GameManager gameManager,
            InputManagerSettings inputManagerSettings)
        {
            _signalBus = signalBus;
            _mainCamera = mainCamera;
            _gameManager = gameManager;
            _inputManagerSettings = inputManagerSettings;
        }

        public virtual void Initialize()
        {
            _signalBus?.Subscribe<InputUIBlockedSignal>(OnInputUIBlocked);
            _signalBus?.Subscribe<InputUIUnblockedSignal>(OnInputUIUnblocked);
            _signalBus?.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus?.Subscribe<InputToggleSignal>(OnInputToggle);

            // The camera view is fetched once here, so _mainCameraView is unset until Initialize
            // runs.
            _mainCameraView = _mainCamera.GetView();
        }

        public virtual void Tick()
        {
        }

        public virtual void Dispose()
        {
            _signalBus?.Unsubscribe<InputUIBlockedSignal>(OnInputUIBlocked);
            _signalBus?.Unsubscribe<InputUIUnblockedSignal>(OnInputUIUnblocked);
            _signalBus?.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus?.Unsubscribe<InputToggleSignal>(OnInputToggle);
        }

        public virtual void OnGameStateChanged(GameStateChangedSignal signal)
        {
            // Leaving gameplay forgets all blockers, so elements that never sent an unblock signal
            // cannot keep input blocked in the next state.
            if (signal.OldGameState == GameState.Gameplay)
            {
                _uiElements.Clear();
            }
        }

        public void OnInputToggle(InputToggleSignal signal)
        {
            _inputToggle = signal.Toggle;
        }
        
        public void OnInputUIBlocked(InputUIBlockedSignal signal)
        {
            // The duplicate check keeps each element once, so a single unblock signal releases it.
            if (!_uiElements.Contains(signal.Element))
            {
                _uiElements.Add(signal.Element);
            }
        }

        public void OnInputUIUnblocked(InputUIUnblockedSignal signal)
        {
            if (_uiElements.Contains(signal.Element))
            {
                _uiElements.Remove(signal.Element);
            }
        }

        protected bool IsUIBlocked()
        {
            return _uiElements.Count > 0;
        }
    }
}
