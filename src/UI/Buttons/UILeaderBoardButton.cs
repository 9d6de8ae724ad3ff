/*
 * A main-menu button that opens the leaderboard window from a click or the left trigger, adding
 * the trigger icon and handling to its base class's own setup and input handling.
 */
using Game.Managers.InputManager;
using Game.UI.Windows.LeaderBoardWindow;
using Zenject;

namespace Game.UI.Buttons
{
    public class UILeaderBoardButton : UI.MainMenu.UIButton
    {
        public override void OnButtonClick() {
            // The window is shown with an empty argument array.
            _windowManager.Show<LeaderBoardWindow>(new object[] { });
        }
    
        public override void Inititalize() {
            base.Inititalize();
            
            // The trigger icon is added after the base setup has run.
            _gamepadIcon?.GetGamepadIconImage(_button, PlayerActionTypes.LeftTrigger);
        }

        public override void OnInputDown(InputKeyDownSignal signal)
        {
            // The base handling runs first, then the left trigger also opens the leaderboard when
            // no window is open.
            base.OnInputDown(signal);
            if (signal.ActionType == PlayerActionTypes.LeftTrigger && !signal.IsSomeWindowOpen) {
                OnButtonClick();
            }
        }
        
        [Inject]
        public void Construct(SignalBus signalBus) { }
    }
}
