/*
 * Shows one gem-priced premium product as a buy button with a price label and a level lock.
 * Construct stores the services, wires clicks, fills the price, subscribes to localization and
 * level-settings signals and applies the lock once; OnDestroy undoes the subscriptions and
 * listeners. A click goes through PremiumMarket.PurchaseHardProduct: success hides the market
 * window, and failure shows a no-gems popup.
 */
#region

using System;
using Game.Helpers;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.BonusManager;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.AnalyticsSystem;
using Game.Systems.LocalizationSystem;
using Game.Systems.PremiumMarket;
using Game.UI.Interfaces;
using Game.UI.Windows.GenericPopupWindow;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Debug = UnityEngine.Debug;

#endregion

namespace Game.UI.Windows.PremiumMarketWindow
{
	public class PremiumMarketHard : MonoBehaviour
	{
		public class Factory : PlaceholderFactory<EPremiumMarketType, PremiumProduct, PremiumMarketHard>
		{
		}

		private InAppManager _appManager;

		[SerializeField] private Button _buyButton;

		[SerializeField] private Text _coinText;

		[SerializeField] private Image _iconImage;
		private IUIIconLocator _iconLocator;
		private LocalizationSystem _localizationSystem;

		[SerializeField] private GameObject _locker;

		private PremiumMarket _premiumMarket;

		[SerializeField] private TextMeshProUGUI _priceText;

		private PremiumProduct _product;

		private ISaveManager _saveManager;

		private SignalBus _signalBus;

		private WindowManager _windowManager;
		[InjectAttribute]
		public void Construct(IUIIconLocator iconLocator, PremiumProduct product, PremiumMarket premiumMarket, InAppManager appManager, WindowManager windowManager, LocalizationSystem localizationSystem, SignalBus signalBus, ISaveManager saveManager)
		{
			_appManager       = appManager;
			_windowManager    = windowManager;
			_product          = product;
			_premiumMarket    = premiumMarket;
			_localizationSystem = localizationSystem;
			_signalBus        = signalBus;
			_saveManager      = saveManager;
			_iconLocator      = iconLocator;

			// Listeners run in the order they were added, so the purchase request starts before
			// the click-sound signal is fired.
			_buyButton.onClick.AddListener(() => OnBuyButton());
			_buyButton.onClick.AddListener(() =>
				_signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick}));
			Localize();

			_signalBus?.Subscribe<LocalizationChangedSignal>(Localize);
			_signalBus?.Subscribe<LevelSettingsInitializedSignal>(UpdateItem);
			_signalBus?.Subscribe<LevelSettingsUpdatedSignal>(UpdateItem);

			// Applies the lock at once, so the item is correct before any level-settings signal
			// arrives.
			UpdateItem();
		}

		public string GetId()
		{
			return _product.Id;
		}

		public void Localize()
		{
			// Writes the raw price number, so this text does not change with the language.
			_priceText.text = _product.Price.ToString();
		}

		/// <summary>
		/// Compares the saved current level with the product's unlock level. With UnlockLevel 5,
		/// level 4 shows the locker and disables the Button component, so clicks are ignored. Level
		/// 5 hides the locker and enables the button.
		/// </summary>
		private void UpdateItem()
		{
			var currentLevel = _saveManager.GetActiveStorage().GetCurrentLevel();
			_locker.SetActive(currentLevel < _product.UnlockLevel);
			_buyButton.enabled = currentLevel >= _product.UnlockLevel;
		}

		private void OnBuyButton()
		{
			// On success the market window is hidden. On failure the popup icon is fetched
			// asynchronously, and the no-gems popup is shown only when it arrives; its OK action
			// reopens the market on the HardGems tab.
			_premiumMarket.PurchaseHardProduct(_product, () => _windowManager.Hide<PremiumMarketWindow>(), () =>
				_iconLocator.GetIconToStringAsync("KroggNoGems", x => _windowManager.Show<GenericPopupWindow.GenericPopupWindow>(new GenericPopupWindowParams
				{
					HeaderText     = _localizationSystem._("ui.popup.nogems.header"),
					MessageText    = _localizationSystem._("ui.popup.nogems.text"),
					OkText         = _localizationSystem._("ui.popup.nogems.ok"),
					Sprite         = x,
					ScreenType     = EScreenType.NoGemsPopup,
					OkCallback     = () => _windowManager.Show<PremiumMarketWindow>(EPremiumMarketType.HardGems)
				})
			));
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
