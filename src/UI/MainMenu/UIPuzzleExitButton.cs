/*
 * Leaves a puzzle for the map state, from a click or from the gamepad Reject action when no window
 * is open. Construct receives the button and its label by injection ID, shows the Reject icon,
 * localizes the label and keeps it updated on language changes, and subscribes to key input. Awake
 * adds the click listeners, which play the click sound after the state change.
 */
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.UI.Buttons;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Game.Systems.LocalizationSystem;

namespace Game.UI.MainMenu
{
    /// <summary>
    /// Controller for the puzzle exit button.
    /// </summary>
    public class UIPuzzleExitButton : MonoBehaviour
    {
        private Button          _button;
        private Text            _buttonText;
        private GameManager     _gameManager;
        private LocalizationSystem _localizationSystem;
        private SignalBus       _signalBus;

        [Inject]
        public void Construct(GameManager gameManager, SignalBus signalBus, LocalizationSystem localizationSystem, [Inject(Id = "PuzzleExitText")] Text buttonText, [Inject(Id = "PuzzleExitButton")] Button button, GamepadIcon gamepadIcon)
        {
            _gameManager        = gameManager;
            _signalBus          = signalBus;
            _localizationSystem = localizationSystem;
            _button             = button;
            _buttonText         = buttonText;
            gamepadIcon?.GetGamepadIconImage(_button, PlayerActionTypes.Reject);
            _signalBus?.Subscribe<LocalizationChangedSignal>(OnLocalize);
            OnLocalize();
            _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);

        }

        public void OnInputDown(InputKeyDownSignal signal)
        {
            if ( signal.ActionType == PlayerActionTypes.Reject && !signal.IsSomeWindowOpen)
            {
                // The gamepad path fires the click sound itself before leaving, since it bypasses
                // onClick.
                _signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick });
                OnButtonClick();
            }
        }

        /// <summary>
        /// Updates the text on new selected language.
        /// </summary>
        private void OnLocalize()
        {
            _buttonText.text = _localizationSystem._("ui.window.puzzle.close");
        }

        private void Awake()
        {
            // If no button is set yet, this falls back to a Button on this object.
            if (_button == null)
            {
                _button = GetComponent<Button>();
            }
            _button?.onClick.AddListener(OnButtonClick);
            _button?.onClick.AddListener(() => { _signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick }); });
        }

        /// <summary>
        /// Removes only the localization subscription; OnDestroy clears the click listeners
        /// separately.
        /// </summary>
        public void Dispose()
        {
            _signalBus?.Unsubscribe<LocalizationChangedSignal>(OnLocalize);
        }
        
        public virtual void OnButtonClick()
        {
            _gameManager.ChangeState(GameState.Map);
        }

        protected void OnDestroy()
        {
            _button?.onClick.RemoveAllListeners();
        }
    }
}
