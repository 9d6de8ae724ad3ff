using Game.Managers.AudioManager.Signals;
using Game.Managers.InputManager;
using Game.UI.Buttons;
using Game.Managers.AudioManager.Handlers;
using Game.UI.Windows;
using Game.UI.Windows.AchievementDisplay;
using Zenject;

namespace Game.UI.MainMenu
{
    /// <summary>
    /// Manages the behavior of the achievements button in the main menu.
    /// </summary>
    public class UiAchievementsButton : UIButton
    {   
        public override void Inititalize()
        {
            base.Inititalize();
            // Square is the same action the settings button uses, so both react when they share a
            // screen.
            _gamepadIcon?.GetGamepadIconImage(_button, PlayerActionTypes.Square);
        }

        public override void OnInputDown(InputKeyDownSignal signal)
        {
            base.OnInputDown(signal);
            // Gamepad input only opens the window while no other window is open.
            if (signal.ActionType == PlayerActionTypes.Square && !signal.IsSomeWindowOpen)
            {
                OnButtonClick();
            }
        }

        /// <summary>
        /// Handles the button click event.
        /// Opens the achievements window.
        /// </summary>
        public override void OnButtonClick()
        {
            // This click sound comes on top of the one added in UIButton.Awake, so a mouse click
            // plays it twice.
            _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
            _windowManager.Show<UiAchievementsWindow>();
        }
    }
}
