/*
 * Shows the boosters market button only when the current level is above the unlock level of the
 * MultifunctionalHammer bonus, and opens the premium market on its boosters tab when clicked.
 * Visibility is checked at construction and again on each LevelSettingsUpdatedSignal. Zenject
 * subscriptions do not depend on the GameObject being active, so a hidden button can come back.
 */
using Game.Managers.BonusManager;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.SaveManager.Interfaces;
using Game.UI.Windows;
using Game.UI.Windows.PremiumMarketWindow;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;

namespace Game.UI.Buttons {
	public class UIMarketButton : MonoBehaviour {
		BonusManager _bonusManager;
		Button _button;
		ISaveManager _saveManager;
		SignalBus _signalBus;
		WindowManager _windowManager;

		[Inject]
		public void Construct(Button button, WindowManager windowManager, SignalBus signalBus, ISaveManager saveManager,
		BonusManager bonusManager) {
			_bonusManager = bonusManager;
			_signalBus = signalBus;
			_saveManager = saveManager;
			_windowManager = windowManager;
			_button = button;
			_button.onClick.AddListener(OnButtonClick);
			// A second listener plays the click sound. Both listeners are dropped together in
			// OnDestroy.
			_button.onClick.AddListener(() => {
				signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick });
			});
			_signalBus?.Subscribe<LevelSettingsUpdatedSignal>(OnLevelSettingsUpdated);
			Initialize();
		}

		void OnLevelSettingsUpdated() {
			Initialize();
		}

		void Initialize() {
			var level = _saveManager.GetActiveStorage().GetCurrentLevel();
			// The comparison is strict. With an unlock level of 5, level 5 hides the button and
			// level 6 shows it.
			gameObject.SetActive(level >
				_bonusManager.GetBonus(BonusType.MultifunctionalHammer).BalanceSettings.UnlockLevel);
		}

		void OnButtonClick() {
			_windowManager.Show<PremiumMarketWindow>(EPremiumMarketType.Boosters);
		}

		void OnDestroy() {
			_button?.onClick.RemoveAllListeners();
			_signalBus?.TryUnsubscribe<LevelSettingsUpdatedSignal>(OnLevelSettingsUpdated);
		}
	}
}
