/*
 * Passes tutorial input rules to the rest of the game as signals. SetFilterObjects sends the given
 * objects as the input filter for the target, goal, distraction, pre-action and complete states.
 * For any other state it sends an empty filter plus a half-second input delay. The parameterless
 * overload just clears the filter. EnableBlocked and DisableBlocked announce this handler as a
 * blocking UI element, and a switch to the menu game state sends the unblock.
 */
using System;
using Game.Managers.GameManager.Signals;
using Game.Managers.InputManager;
using Game.UI.Interfaces;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.TutorialWindow
{
    public class InputBlockedHandler : IUIElement, IDisposable
    {
        private readonly SignalBus _signalBus;

        /// <summary>
        /// Only the last array passed in; the parameterless overload sets it to null.
        /// </summary>
        private GameObject[] _filterGameObjects;
        private TutorialWindow.EState _currentState;

        public InputBlockedHandler(SignalBus signalBus)
        {
            _signalBus = signalBus;
            _signalBus.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
        }

        public void SetFilterObjects(GameObject[] gameObjects, TutorialWindow.EState currentState)
        {
            _filterGameObjects = gameObjects;
            _currentState = currentState;
            switch (_currentState)
            {
                case TutorialWindow.EState.TargetClick:
                case TutorialWindow.EState.Goal:
                case TutorialWindow.EState.Distractions:
                case TutorialWindow.EState.Distractions_PreAction:
                case TutorialWindow.EState.PreGoal_PreAction:
                case TutorialWindow.EState.Complete:
                    _signalBus?.Fire(new InputFilterSignal { GameObjects = _filterGameObjects });
                    break;
                default:
                {
                    _signalBus?.Fire(new InputFilterSignal { GameObjects = new GameObject[] {} });
                    _signalBus?.Fire(new InputDelaySignal {  Timeout = 0.5f});
                    break;
                }
            }
        }

        public void SetFilterObjects()
        {
            _filterGameObjects = null;
            _signalBus?.Fire(new InputFilterSignal { GameObjects = new GameObject[] {} });
        }

        /// <summary>
        /// Always returns true; this plain class has no visual state to report.
        /// </summary>
        public bool IsShowing()
        {
            return true;
        }

        public void EnableBlocked()
        {
            _signalBus.Fire(new InputUIBlockedSignal { Element = this });
        }

        public void DisableBlocked()
        {
            _signalBus.Fire(new InputUIUnblockedSignal { Element = this });
        }

        /// <summary>
        /// Sends the unblock on entering the menu, whether or not EnableBlocked was called before.
        /// </summary>
        private void OnGameStateChanged( GameStateChangedSignal signal )
        {
            if (signal.NewGameState == Game.Managers.GameManager.GameState.Menu)
            {
                DisableBlocked();
            }
        }

        /// <summary>
        /// Removes the subscription made in the constructor; until then the bus keeps a reference
        /// to this handler.
        /// </summary>
        public void Dispose()
        {
            _signalBus.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
        }
    }
}
