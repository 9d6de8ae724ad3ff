/*
 * Main-menu button that opens WallpaperBonusWindow, by click or by the gamepad LeftTrigger. It
 * stays hidden in Debug builds.
 */
using Game.Managers.InputManager;
using Game.Managers.VersionManager;
using Game.UI.CoinDisplay;
using Game.UI.Windows.Wallpapers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Wallpapers
{
    using MainMenu;

    public class UIBonusButton : UIButton
    {
        public Text BonusText;
        
        
        public override void Inititalize()
        {
            // Hidden first, so a Debug build leaves it inactive.
            gameObject.SetActive(false);
            
            // Returns before the base initialization and the gamepad icon setup.
            if (_version.BuildType == VersionManagerInstaller.GameBuildType.Debug) return;
            
            BonusText.text = _localizationSystem._("ui.mainmenu.bonuslevel");
            
            gameObject.SetActive(true);
            
            base.Inititalize();
                    
            _gamepadIcon?.GetGamepadIconImage(_button, PlayerActionTypes.LeftTrigger);
        }
            
        public override void OnInputDown(InputKeyDownSignal signal)
        {
            // The base class handles the input first; this override only adds the LeftTrigger
            // shortcut.
            base.OnInputDown(signal);

            // The shortcut is ignored while any window is open.
            if (signal.ActionType == PlayerActionTypes.LeftTrigger &&
                signal.IsSomeWindowOpen == false)
                OnButtonClick();
        }
        
        public override void OnButtonClick()
        {
            _windowManager.Show<WallpaperBonusWindow>();
        }
    }
}
