/*
 * Shows a premium pack with a buy button, a localized price and header, and a level lock.
 * Construct wires the click to PremiumMarket.PurchaseProduct and a click sound, subscribes to
 * localization and level-settings signals, then fills the texts; OnDestroy removes the
 * subscriptions and listeners. The booster, bonus and infinite-life rows are built by factories
 * that the pack installer parents under this object.
 */
#region

using System;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.CurrencyManager;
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
	public class PremiumMarketItemPack : MonoBehaviour
	{
		public class Factory : PlaceholderFactory<EPremiumMarketType, PremiumProduct, PremiumMarketItemPack>
		{
		}

		[SerializeField] private Image _backgroundImage;

		[SerializeField] private Button _buyButton;

		[SerializeField] private Text _coinText;

		[SerializeField] private Text _headerText;

		[SerializeField] private GameObject _locker;

		private PremiumMarket _premiumMarket;

		[SerializeField] private TextMeshProUGUI _priceText;

		private PremiumProduct _product;
		private WindowManager _windowManager;
		private LocalizationSystem _localizationSystem;
		private SignalBus _signalBus;
		private ISaveManager _saveManager;

		/// <summary>
		/// The lock state is not applied here; it follows the first level-settings signal.
		/// </summary>
		[InjectAttribute]
		public void Construct
		(PremiumProduct product,
			PremiumMarket premiumMarket,
			PremiumMarketItemBooster.Factory premiumMarketItemBoosterFactory,
			PremiumMarketItemBonus.Factory premiumMarketItemBonusFactory,
			PremiumMarketItemInfinityLife.Factory premiumMarketItemInfinityLifeFactory,
			WindowManager windowManager, 
			SignalBus signalBus, 
			LocalizationSystem localizationSystem,
			ISaveManager saveManager)
		{
			_windowManager    = windowManager;
			_saveManager      = saveManager;
			_product          = product;
			_premiumMarket    = premiumMarket;
			_localizationSystem = localizationSystem;
			_signalBus        = signalBus;

			_buyButton.onClick.AddListener(() => OnBuyButton());
			_buyButton.onClick.AddListener(() =>
				_signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick}));

			_signalBus?.Subscribe<LocalizationChangedSignal>(Localize);
			_signalBus?.Subscribe<LevelSettingsInitializedSignal>(UpdateItem);
			_signalBus?.Subscribe<LevelSettingsUpdatedSignal>(UpdateItem);

			Localize();
		}

		/// <summary>
		/// The locker shows and the button component is disabled while the current level is below
		/// UnlockLevel. With UnlockLevel 10, level 9 is locked and level 10 is open.
		/// </summary>
		private void UpdateItem()
		{
			var currentLevel = _saveManager.GetActiveStorage().GetCurrentLevel();
			_locker.SetActive(currentLevel < _product.UnlockLevel);
			_buyButton.enabled = currentLevel >= _product.UnlockLevel;
		}

		private void OnBuyButton()
		{
			// Success hides the whole market window; failure opens the generic error window with
			// two error keys.
			_premiumMarket.PurchaseProduct(_product, () => _windowManager.Hide<PremiumMarketWindow>(), () =>
				_windowManager.Show<GenericErrorWindow.GenericErrorWindow>("ui.error.button", "ui.error.buy_error"));
		}

		private void Localize()
		{
			// The price goes through the ui.market.currency template with Price as its argument.
			// The header key is built from the product name, so Name X looks up ui.market.X.
			_priceText.text  = _localizationSystem._("ui.market.currency", _product.Price.ToString());
			_headerText.text = _localizationSystem._("ui.market." + _product.Name);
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
