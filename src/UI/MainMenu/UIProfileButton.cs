/*
 * Shows a localized welcome line and the active profile's display name, and opens the profile
 * window from a click or the gamepad Triangle action. It adds its own Construct to the one
 * inherited from UIButton. It also keeps private copies of the signal bus, save manager and
 * localization, which hide the base fields of the same names. UpdateProfileBackSignal triggers a
 * refresh once Initialize has subscribed.
 */
using System;
using Game.Managers.SaveManager.Interfaces;
using Game.UI.Buttons;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Zenject;
using Game.Systems.LocalizationSystem;
using Game.UI.Windows.ProfileWindow;
using Game.Managers.InputManager;

namespace Game.UI.MainMenu
{
    /// <summary>
    /// Carries no data; firing it only asks subscribed profile buttons to redisplay the name.
    /// </summary>
    public class UpdateProfileBackSignal { }

    /// <summary>
    /// Controller class for a custom UIProfileButton. 
    /// Controls the UI that is responsible for showing active user profile.
    /// </summary>
    public class UIProfileButton : UIButton, IInitializable
    {         
        [SerializeField]
        private Text _welcometext;
        [SerializeField]
        private Text _profiletext;

        private SignalBus _signalBus;
        private ISaveManager _saveManager;
        private LocalizationSystem _localizationSystem;

        public override void OnButtonClick()
        {
            _windowManager.Show<ProfileWindow>();
        }
        
        public override void Inititalize()
        {
            base.Inititalize();
            // Adds the Triangle gamepad icon after the base hook, which runs at the end of the
            // inherited Construct.
            _gamepadIcon?.GetGamepadIconImage(_button, PlayerActionTypes.Triangle);
        }
        
        public override void OnInputDown(InputKeyDownSignal signal)
        {
            base.OnInputDown(signal);
            // Besides the signal's own flag, this also requires the window manager to report no
            // opened windows.
            if(signal.ActionType==PlayerActionTypes.Triangle&& !signal.IsSomeWindowOpen && _windowManager.OpenedWindows.Count==0 )
            {
                OnButtonClick();
            }
        }

        [Inject]
        public void Construct(ISaveManager saveManager, SignalBus signalBus, LocalizationSystem localizationSystem)
        {
            _signalBus       = signalBus;
            _saveManager      = saveManager;
            _localizationSystem = localizationSystem;
            
            UpdateProfileName();
        }

        public void Initialize()
        {
            _signalBus.Subscribe<UpdateProfileBackSignal>(UpdateProfileName);
        }
   
        private void UpdateProfileName()
        {
            _welcometext.text = _localizationSystem._("ui.mainmenu.welcome", ",").ToUpper();
            
            // The default name "Player" is replaced by a localized string instead of being shown
            // as is.
            if (_saveManager.GetActiveStorageReference().DisplayName == "Player")
            {
                _profiletext.text = _localizationSystem._("ui.menu.player");
                return;
            }
            _profiletext.text = _saveManager.GetActiveStorageReference().DisplayName;
            
        }
    }
}
