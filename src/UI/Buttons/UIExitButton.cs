/*
 * Opens the game-exit confirmation window from a click or the gamepad Reject action. The input
 * subscription is released in Dispose rather than OnDestroy, so the subscription lasts until
 * something calls Dispose.
 */
using System;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.InputManager;
using Game.UI.Windows;
using Game.UI.Windows.ExitWindow;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Buttons
{
    public class UIExitButton : MonoBehaviour, IDisposable
    {
        private Button _exitButton;

        private SignalBus _signalBus;
        private WindowManager _windowManager;

        public void Dispose() {
            _signalBus.Unsubscribe<InputKeyDownSignal>(OnInputDown);
        }

        [Inject]
        public void Construct(
            [Inject(Id = "ExitButton")]
            Button exitButton,
            SignalBus signalBus,
            WindowManager windowManager,
            GamepadIcon gamepadIconProvider
        ) {
            _signalBus = signalBus;
            _windowManager = windowManager;
            _exitButton = exitButton;
            
            // Gives the button the Reject action's icon, matching the action handled in
            // OnInputDown.
            gamepadIconProvider?.GetGamepadIconImage(_exitButton, PlayerActionTypes.Reject);

            _exitButton.onClick.AddListener(OnExitButton);
            _exitButton.onClick.AddListener(()=>{
                _signalBus.Fire(new UIAudioPlaySignal()
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
            });
            _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
        }

        public void OnInputDown(InputKeyDownSignal signal) {
            // Two checks must both pass: the signal reports no open window, and WindowManager
            // lists no opened windows, so Reject never reopens the exit window over another one.
            if (signal.ActionType == PlayerActionTypes.Reject && !signal.IsSomeWindowOpen && _windowManager.OpenedWindows.Count == 0) {
                _signalBus.Fire(new UIAudioPlaySignal()
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
                OnExitButton();
            }
        }

        public void OnExitButton()
        {
            // Shows ExitSimpleWindow with EExitType.Game as its argument.
            _windowManager.Show<ExitSimpleWindow>(ExitWindow.EExitType.Game);
        }
    }
}
