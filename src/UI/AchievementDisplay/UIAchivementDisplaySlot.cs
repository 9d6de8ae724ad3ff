using Game.Managers.AchievementManager;
using Game.Managers.AchievementManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.SocialPlatformManager.Signals;
using Game.Systems.LocalizationSystem;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.AchievementDisplay
{
    /// <summary>
    /// Represents a slot for displaying an achievement UI element.
    /// </summary>
    public class UIAchivementDisplaySlot : MonoBehaviour, IInitializable
    {
        private AchievementManager _achievementManager; //!< Manager for handling achievements.
        private LocalizationSystem _localizationSystem; //!< System for handling localization.
        private ISaveManager _saveManager;              //!< Manager for loading player's progress.
        private SignalBus _signalBus;                   //!< SignalBus to achievement's display updating. 

        public string AchievementID;                    //!< ID of achievement to display.

        public Image IconBlocked;                       //!< Image for blocked achievement.
        public Image IconUnblocked;                     //!< Image for unblocked achievement.
        public Text TextField;                          //!< Text field of the slot.



        /// <summary>
        /// Runs after injection, so the text is set again once the container finishes initializing.
        /// </summary>
        public void Initialize()
        {
            OnLocalize();
        }

        [Inject]
        public void Construct(SignalBus signalBus,AchievementManager achievementManager, LocalizationSystem localizationSystem, ISaveManager saveManager, string achieve, UIAchivementDisplaySlot displaySlot)
        {
            _saveManager = saveManager;
            _achievementManager = achievementManager;
            _localizationSystem = localizationSystem;
            _signalBus = signalBus;
            AchievementID = achieve;
            // Both unlock and show signals redraw the icons, so the slot stays current whether one
            // achievement unlocks or the whole list is shown again.
            _signalBus.Subscribe<AchievementUnlockedSignal>(ShowAchievement);
            _signalBus.Subscribe<AchievementsShowSignal>(ShowAchievement);
            _signalBus.Subscribe<LocalizationChangedSignal>(OnLocalize);
            ShowAchievement();
            OnLocalize();
        }

        /// <summary>
        /// Displays the given achievement.
        /// </summary>
        private void ShowAchievement()
        {
            string accountName=_saveManager.GetActiveStorageReference().DisplayName;
            // Unlock state is per account, keyed by the active storage's display name.
            if (!_achievementManager.IsAchievementUnlocked(AchievementID, accountName))
            {
                // Icons are toggled by alpha rather than by enabling objects, so both stay in the
                // layout and only one is visible.
                IconUnblocked.color = new Color(1, 1, 1, 0);
                IconBlocked.color = new Color(1, 1, 1, 1);
                return;
            }

            IconUnblocked.color = new Color(1, 1, 1, 1);
            IconBlocked.color = new Color(1, 1, 1, 0);
        }

        /// <summary>
        /// Updates the text on new selected language.
        /// </summary>
        public void OnLocalize()
        {
            // The localization key is built from the achievement ID, so every ID needs a matching
            // "ui.window.achivements." entry.
            TextField.text = _localizationSystem._("ui.window.achivements." + AchievementID);
        }

        /// <summary>
        /// Unsubscribe from every signal subscribed in Construct, or the bus would call back into a
        /// destroyed slot.
        /// </summary>
        private void OnDestroy()
        {
            _signalBus.Unsubscribe<LocalizationChangedSignal>(OnLocalize);
            _signalBus.Unsubscribe<AchievementUnlockedSignal>(ShowAchievement);
            _signalBus.Unsubscribe<AchievementsShowSignal>(ShowAchievement);
        }

        public class Factory : PlaceholderFactory<string, UIAchivementDisplaySlot>
        {
        }
    }
}
