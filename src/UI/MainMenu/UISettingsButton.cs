using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.InputManager;
using UnityEngine;
using Zenject;
using Game.UI.Windows.SettingsWindow;

namespace Game.UI.MainMenu
{
    /// <summary>
    /// Manages the behavior of the settings button in the main menu.
    /// </summary>
    public class UISettingsButton : UIButton
    {
        
        public override void Inititalize()
        {
            base.Inititalize();
            // Shares Square with the achievements button, so one press may open both windows.
            _gamepadIcon?.GetGamepadIconImage(_button, PlayerActionTypes.Square);
        }

        public override void OnInputDown(InputKeyDownSignal signal)
        {
            base.OnInputDown(signal);
            if (signal.ActionType == PlayerActionTypes.Square && !signal.IsSomeWindowOpen)
            {
                OnButtonClick();
            }
        }

        /// <summary>
        /// Handles the button click event.
        /// Opens the Settings window.
        /// </summary>
        public override void OnButtonClick()
        {
            _windowManager.Show<SettingsWindow>();
        }
    }
}
