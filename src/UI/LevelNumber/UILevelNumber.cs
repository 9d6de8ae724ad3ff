/*
 * Shows the play-button label with a level number and rewrites it when level settings are
 * initialized or the localization changes. Construct stores its services, takes the Text on the
 * same GameObject and subscribes to both signals, and OnDestroy removes the same handlers. The
 * number shown depends on the level type read from the active save storage.
 */
using System;
using Game.Managers.LevelSettingsManager;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.LocalizationSystem;
using Zenject;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.LevelNumber
{
    public class UILevelNumber : MonoBehaviour
    {
        #region Data

        private SignalBus _signalBus;

        private ISaveManager _saveManager;
        private LocalizationSystem _localizationSystem;

        private Text _textLevel;

        #endregion


        #region Public methods

        [Inject]
        public void Construct(SignalBus signalBus, ISaveManager saveManager, LocalizationSystem localizationSystem)
        {
            _signalBus = signalBus;
            _saveManager = saveManager;
            _localizationSystem = localizationSystem;
            _textLevel = GetComponent<Text>();

            _signalBus?.Subscribe<LevelSettingsInitializedSignal>(OnLevelSettingsInitialized);
            _signalBus?.Subscribe<LocalizationChangedSignal>(OnLocalizationChanged);
        }

        /// <summary>
        /// Forwards to the shared refresh so both signals produce the same text.
        /// </summary>
        public void OnLevelSettingsInitialized(LevelSettingsInitializedSignal signal)
        {
            OnLocalizationChanged();
        }

        private void OnLocalizationChanged()
        {
            // Stays 0 if the active storage is null, because a null nullable enum matches no case,
            // or if the type is another value.
            var level = 0;
            switch (_saveManager.GetActiveStorage()?.GetTypeLevel())
            {
                case ELevelType.Current:
                    level = _saveManager.GetActiveStorage()?.GetCurrentLevel() ?? 1;
                    break;
                case ELevelType.Previous:
                    // Reads the same current level as the Current case; only the fallback used
                    // when the storage is null differs (2 instead of 1).
                    level = _saveManager.GetActiveStorage()?.GetCurrentLevel() ?? 2;
                    break;
                case ELevelType.Random:
                    level = _saveManager.GetActiveStorage()?.GetRandomLevel() ?? 1;
                    break;
            }
            
            // The level is the only format argument passed to the localized play-button string.
            _textLevel.text = _localizationSystem._("ui.mainmenu.playbutton", new string[]{string.Format("{0}", level)});
        }

        public void OnDestroy()
        {
            _signalBus?.Unsubscribe<LevelSettingsInitializedSignal>(OnLevelSettingsInitialized);
            _signalBus?.Unsubscribe<LocalizationChangedSignal>(OnLocalizationChanged);
        }

        #endregion
    }
}
