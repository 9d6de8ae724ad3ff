/*
 * Opens the pause window from a button click or the gamepad Options action. Construct wires click
 * listeners, the gamepad icon, the signal handlers and the localized label. A click opens the
 * window only while the button is enabled by UIGamePauseButtonToggleSignal and the game is in
 * PreGameplay or Gameplay. OnDestroy removes the listeners and subscriptions.
 */
namespace Game.UI.PauseButton {
    using System;
    using Game.Managers.AudioManager.Handlers;
    using Game.Managers.AudioManager.Signals;
    using Game.Managers.GameManager;
    using Game.Managers.InputManager;
    using Game.Systems.LocalizationSystem;
    using Game.UI.Buttons;
    using Game.UI.GameCanvas;
    using Game.UI.Windows;
    using Game.UI.Windows.PauseWindow;
    using UnityEngine;
    using UnityEngine.UI;
    using Zenject;
    public class UIGamePauseButton : MonoBehaviour {
        /// <summary>
        /// Enabled by default until a toggle signal says otherwise.
        /// </summary>
        private bool _enabled = true;
        private Button _button;
        private Text _buttonText;

        private GameManager _gameManager;
        private LocalizationSystem _localizationSystem;
        private SignalBus _signalBus;
        private WindowManager _windowManager;

        [Inject]
        public void Construct(LocalizationSystem localizationSystem, Button button, WindowManager windowManager, GameManager gameManager, SignalBus signalBus, GamepadIcon gamepadIcon) {
            _localizationSystem = localizationSystem;

            _signalBus = signalBus;
            _gameManager = gameManager;
            _windowManager = windowManager;
            _button = button;
            gamepadIcon?.GetGamepadIconImage(_button, PlayerActionTypes.Options);
            _button?.onClick.AddListener(OnButtonClick);
            // A click also fires a UI click sound; the Options path fires its own sound instead.
            _button?.onClick.AddListener(() => { signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick}); });
            _signalBus.Subscribe<UIGamePauseButtonToggleSignal>(OnGamePauseButtonToggle);
            _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
            // The label is optional and comes from a child named "Text".
            _buttonText = _button.transform.Find("Text")?.GetComponent<Text>();
            if (_buttonText != null) {
                _buttonText.text = _localizationSystem._("ui.window.pause.pause");
            }
        }

        public void OnInputDown(InputKeyDownSignal signal)
        {
            // Ignored while any window is open or while this object is inactive.
            if (signal.ActionType == PlayerActionTypes.Options
                && signal.IsSomeWindowOpen == false
                && this.gameObject.activeSelf == true)
            {
                // The sound plays even when OnButtonClick then declines to open the window.
                _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
                OnButtonClick();
            }
        }
        
        private void OnGamePauseButtonToggle(UIGamePauseButtonToggleSignal obj) {
            _enabled = obj.Enabled;
        }

        private void OnButtonClick() {
            // Both the toggle flag and the game state must allow pausing.
            if (_enabled && (_gameManager.GetCurrentState() == GameState.PreGameplay || _gameManager.GetCurrentState() == GameState.Gameplay)) {
                _windowManager.Show<PauseWindow>();
            }
        }

        private void OnDestroy() {
            // Removes both click listeners, including the lambda, which could not be removed on
            // its own.
            _button.onClick.RemoveAllListeners();
            _signalBus.Unsubscribe<InputKeyDownSignal>(OnInputDown);
            // TryUnsubscribe does not throw when no subscription exists.
            _signalBus?.TryUnsubscribe<UIGamePauseButtonToggleSignal>(OnGamePauseButtonToggle);
        }
    }
}
