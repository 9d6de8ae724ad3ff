/*
 * Turns taps on this game object into item interactions. Once injected, it subscribes to
 * InputDownSignal. For each signal it checks that input is allowed, that the hit object is this
 * one and that the item is available, and only then calls IGameItem.OnInteraction. The
 * subscription is dropped in OnDestroy.
 */
using Game.Entities.GameItem.Interfaces;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.UI.Windows;
using Game.UI.Windows.TutorialWindow;
using UnityEngine;
using Zenject;

namespace Game.Entities.GameItem.Handler
{
    /// <summary>
    /// Обработчик нажатий на игровой итем
    /// </summary>    
    public class InputHandler : MonoBehaviour
    {
        private GameManager _gameManager;
        private GamePauseManager _gamePauseManager;
        private IGameItem _gameItem;
        private SignalBus _signalBus;
        private WindowManager _windowManager;

        [Inject]
        private void Construct(SignalBus signalBus, IGameItem gameItem, GameManager gameManager,
            GamePauseManager gamePauseManager, WindowManager windowManager)
        {
            _gameManager = gameManager;
            _gamePauseManager = gamePauseManager;
            _gameItem = gameItem;
            _signalBus = signalBus;
            _windowManager = windowManager;
            // Runs after the fields are assigned, so the subscription uses the injected bus.
            Initialize();
        }

        private void Initialize()
        {
            _signalBus?.Subscribe<InputDownSignal>(OnInputDown);
        }

        /// <summary>
        /// Условие возможности клина
        /// </summary>
        /// <returns></returns>
        private bool CheckAbilityInput()
        {
            return (_gameManager.GetCurrentState() == Game.Managers.GameManager.GameState.PreGameplay ||
                    _gameManager.GetCurrentState() == GameState.Gameplay) && !_gamePauseManager.IsPaused();
        }

        /// <summary>
        /// Проверка на обьет на который попал клик
        /// </summary>
        /// <param name="go"></param>
        /// <returns></returns>
        private bool CheckGameObject(GameObject go)
        {
            return go != null && go == gameObject;
        }

        private void OnInputDown(InputDownSignal signal)
        {
            // While the TutorialWindow is showing, taps get through even when paused or outside
            // the play states; the object check and the availability check still apply.
            if (CheckAbilityInput() || _windowManager.GetWindow<TutorialWindow>().IsShowing())
            {
                if (CheckGameObject(signal.GameObject) && _gameItem.IsAvailable())
                {
                    _gameItem.OnInteraction();
                }
            }
        }
        
        private void OnDestroy()
        {
            // Without this, the bus would keep calling the handler of a destroyed object.
            _signalBus?.Unsubscribe<InputDownSignal>(OnInputDown);
        }
    }
}
