/*
 * Shows one premium product bought through PremiumMarket.PurchaseProduct, with a localized price
 * title and a level lock. Construct wires the click to the purchase and a click sound, fills the
 * price and subscribes to localization and level-settings signals; OnDestroy removes them. Success
 * hides the market window, and failure opens the generic error window with two error keys.
 */
#region

using System;
using Game.Helpers;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.LocalizationSystem;
using Game.Systems.PremiumMarket;
using Game.UI.Windows.GenericErrorWindow;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Debug = UnityEngine.Debug;

#endregion

namespace Game.UI.Windows.PremiumMarketWindow
{
	public class PremiumMarketItem : MonoBehaviour
	{
		public class Factory : PlaceholderFactory<EPremiumMarketType, PremiumProduct, PremiumMarketItem>
		{
		}

		[SerializeField] private Button _buyButton;

		[SerializeField] private Text _coinText;

		private PremiumMarket _premiumMarket;

		[SerializeField] private TextMeshProUGUI _priceText;

		[SerializeField] private GameObject _locker;

		private PremiumProduct _product;

		private WindowManager _windowManager;
		private LocalizationSystem _localizationSystem;
		private SignalBus _signalBus;
		private ISaveManager _saveManager;

		/// <summary>
		/// Does not call UpdateItem, so the lock state is set only when a level-settings signal
		/// fires.
		/// </summary>
		[InjectAttribute]
		public void Construct(PremiumProduct product, PremiumMarket premiumMarket, WindowManager windowManager, LocalizationSystem localizationSystem, SignalBus signalBus, ISaveManager saveManager)
		{
			_saveManager      = saveManager;
			_windowManager    = windowManager;
			_product          = product;
			_premiumMarket    = premiumMarket;
			_localizationSystem = localizationSystem;
			_signalBus        = signalBus;

			_buyButton.onClick.AddListener(() => OnBuyButton());
			_buyButton.onClick.AddListener(() =>
				_signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick}));
			Localize();

			_signalBus?.Subscribe<LocalizationChangedSignal>(Localize);
			_signalBus?.Subscribe<LevelSettingsInitializedSignal>(UpdateItem);
			_signalBus?.Subscribe<LevelSettingsUpdatedSignal>(UpdateItem);
		}

		public void Localize()
		{
			// Uses the product's ready-made PriceTitle instead of formatting Price.
			_priceText.text = _product.PriceTitle;
		}

		private void OnBuyButton()
		{
			_premiumMarket.PurchaseProduct(_product, () => _windowManager.Hide<PremiumMarketWindow>(), () =>
				_windowManager.Show<GenericErrorWindow.GenericErrorWindow>("ui.error.button", "ui.error.buy_error")
			);
		}

		/// <summary>
		/// With UnlockLevel 3, current level 2 shows the locker and disables the button component.
		/// Level 3 or higher hides the locker and enables the button again. A missing locker is
		/// skipped by the null-conditional call.
		/// </summary>
		private void UpdateItem()
		{
			var currentLevel = _saveManager.GetActiveStorage().GetCurrentLevel();
			_locker?.SetActive(currentLevel < _product.UnlockLevel);
			_buyButton.enabled = currentLevel >= _product.UnlockLevel;
		}

		private void OnDestroy()
		{
			_signalBus?.Unsubscribe<LocalizationChangedSignal>(Localize);
			_signalBus?.Unsubscribe<LevelSettingsInitializedSignal>(UpdateItem);
			_signalBus?.Unsubscribe<LevelSettingsUpdatedSignal>(UpdateItem);
			_buyButton?.onClick.RemoveAllListeners();
		}
	}
}
