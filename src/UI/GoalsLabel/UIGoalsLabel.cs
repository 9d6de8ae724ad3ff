/*
 * Sets the goals label's background to a localized sprite. After injection it subscribes to game
 * state changes and asks the icon locator for the sprite keyed by "Goals_" plus the current
 * localization id. It then assigns that sprite to the Image on the same GameObject. Dispose
 * removes the subscription.
 */
using System;
using Game.Managers.GameManager.Signals;
using Game.Systems.LocalizationSystem;
using Game.UI.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Game.UI.GoalsLabel.Signals;
using Game.UI.GoalDisplay;

namespace Game.UI.GoalsLabel
{
    public class UIGoalsLabel : MonoBehaviour, IInitializable, IDisposable
    {
        private IUIIconLocator _uiIconLocator;
        
        private Image _background;
        private LocalizationSystem _localizationSystem;
        private SignalBus _signalBus;

        private Vector3 _initPos;
        private UIGoalDisplay _uiGoalDisplay;

        /// <summary>
        /// Runs before Initialize under Zenject; it caches the Image and records the label's
        /// starting world position.
        /// </summary>
        [Inject]
        public void Construct(IUIIconLocator iconLocator, UIGoalDisplay uiGoalDisplay, LocalizationSystem localizationSystem, SignalBus signalBus)
        {
            _uiIconLocator = iconLocator;
            _localizationSystem = localizationSystem;
            _uiGoalDisplay = uiGoalDisplay;
            _signalBus = signalBus;

            _background = GetComponent<Image>();
            _initPos = transform.position;
        }

        public void Initialize()
        {

            _signalBus?.Subscribe<GameStateChangedSignal>(OnLevelSettingsInit);
            OnLocalizationChanged();
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<GameStateChangedSignal>(OnLevelSettingsInit);
        }

        private void OnLevelSettingsInit(GameStateChangedSignal signal)
        {
        }

        private void OnLocalizationChanged()
        {
            // The callback checks _background because the GameObject may have no Image, or the
            // Image may be destroyed by the time the sprite arrives.
            _uiIconLocator.GetIconToStringAsync("Goals_" + _localizationSystem.CurrentLocalization(), delegate (Sprite sprite) { if (_background != null) _background.sprite = sprite; });
        }

        private void OnUIGoalsLabelPositionUpdated(int count)
        {
            transform.position -= Vector3.right * transform.position.x;
            transform.position += Vector3.right * _initPos.x * (220 + 90 * (count - 1)) / 400;
        }
    }
}
