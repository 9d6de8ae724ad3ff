/*
 * Offers one bonus for coins. Show takes a BonusType as its first argument, looks up the matching
 * product in CoinMarket, fills in count, price, icon and localized texts, then fades the window
 * in. Buying spends through CoinMarket: on success a drop effect credits the bonus, and on failure
 * the premium market opens for gems. Construct builds the CanvasGroup, registers with the window
 * manager, wires the buttons and the localization signal, then deactivates the object. The
 * installer creates the single instance from a prefab when the container installs.
 */
using System;
using DG.Tweening;
using Game.Effects.FXDroppableItem;
using Game.Managers.AudioManager.Signals;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.BonusManager;
using Game.Managers.BonusManager.Interfaces;
using Game.Systems.AnalyticsSystem;
using Game.Systems.CoinMarket;
using Game.Systems.LocalizationSystem;
using Game.UI.GlobalCanvas;
using Game.UI.Interfaces;
using Game.UI.Windows.Interfaces;
using Game.UI.Windows.PremiumMarketWindow;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.BuyBonusWindow
{
	public class BuyBonusWindow : MonoBehaviour, IWindow
	{
		[SerializeField] protected Text           _bonusCountText;
		[SerializeField] protected Image          _bonusIcon;
		private                    BonusManager   _bonusManager;
		[SerializeField] protected Button         _buyButton;
		[SerializeField] protected Button         _cancelButton;
		protected                  CanvasGroup    _canvasGroup;
		private                    CoinMarket     _coinMarket;
		[SerializeField] private   Text           _descriptionText;
		[SerializeField] private   Text           _labelText;
		private                    FXDroppableItemManager _fxDroppableItemManager;
		private                    IGameAnalyticsGroup _gameAnalyticsGroup;
		[SerializeField] private   TextMeshProUGUI     _headerText;
		/// <summary>
		/// Key prefix; header, description.&lt;type&gt; and label.&lt;type&gt; follow it.
		/// </summary>
		private readonly           string              _localKitPreffyx = "ui.window.buybonus.";
		private                    LocalizationSystem   _localizationSystem;
		[SerializeField] protected Text       _priceText;
		/// <summary>
		/// Set only by Show, so OnBuyClick buys the product that the latest Show displayed.
		/// </summary>
		private                    CoinBonusProduct _product;
		private                    SignalBus          _signalBus;
		private                    float              _spentTime;
		private                    IUIIconLocator     _uiIconLocator;
		protected                  WindowManager      _windowManager;

		public virtual void Show(params object[] args)
		{
			_spentTime = Time.realtimeSinceStartup;
			_gameAnalyticsGroup.ScreenVisit(EScreenType.BuyBonus);
			// args[0] must be a boxed BonusType: an empty array throws IndexOutOfRangeException,
			// and any other type throws InvalidCastException.
			_product = _coinMarket.GetBonusProduct((BonusType) args[0]);

			_bonusCountText.text = $@"x{_product.Count}";

			// The icon loads asynchronously under the key <type>Market; the sprite is set whenever
			// the callback runs, which may be after the window is already visible.
			_uiIconLocator.GetIconToStringAsync($"{_product.BonusType}Market", x => { _bonusIcon.sprite = x; });

			_priceText.text = $@"{_product.Price}";
			// Keys use the lower-cased type name, so a type named Foo reads description.foo and
			// label.foo.
			_descriptionText.text =
				string.Format(_localizationSystem._($@"{_localKitPreffyx}description.{_product.BonusType.ToString().ToLower()}"));
			_labelText.text =
				string.Format(_localizationSystem._($@"{_localKitPreffyx}label.{_product.BonusType.ToString().ToLower()}"));

			_canvasGroup.DOComplete();
			transform.DOComplete();
			gameObject.SetActive(true);

			_canvasGroup.interactable   = true;
			_canvasGroup.blocksRaycasts = true;

			_canvasGroup.DOFade(1f, 0.2f);
		}

		public void Hide()
		{
			// Time is reported at the start of Hide, before the fade, on every call.
			_gameAnalyticsGroup.ScreenSpentTime(EScreenType.BuyBonus, Mathf.RoundToInt(Time.realtimeSinceStartup - _spentTime));
			_canvasGroup.DOComplete();
			_canvasGroup.DOFade(0f, 0.2f).OnComplete(() =>
			{
				_canvasGroup.interactable   = false;
				_canvasGroup.blocksRaycasts = false;

				gameObject.SetActive(false);
			});
		}

		public bool IsShowing()
		{
			// Show sets this flag at once, and Hide clears it only when the fade-out ends.
			return _canvasGroup.interactable;
		}

		[Inject]
		public void Construct(WindowManager windowManager, CoinMarket coinMarket, IUIIconLocator iconLocator,
			BonusManager bonusManager, LocalizationSystem localizationSystem, SignalBus signalBus, FXDroppableItemManager fxDroppableItemManager, IGameAnalyticsGroup gameAnalyticsGroup)
		{
			_gameAnalyticsGroup = gameAnalyticsGroup;
			_bonusManager = bonusManager;
			_uiIconLocator   = iconLocator;
			_coinMarket      = coinMarket;
			_fxDroppableItemManager = fxDroppableItemManager;
			_windowManager   = windowManager;
			_localizationSystem = localizationSystem;
			_signalBus       = signalBus;

			// Created in code, invisible and click-through until Show.
			_canvasGroup                = gameObject.AddComponent<CanvasGroup>();
			_canvasGroup.alpha          = 0;
			_canvasGroup.interactable   = false;
			_canvasGroup.blocksRaycasts = false;

			_windowManager.RegisterWindow(this);

			_cancelButton.onClick.AddListener(OnCancelClick);
			_cancelButton?.onClick.AddListener(() => _signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick }));

			_buyButton.onClick.AddListener(OnBuyClick);
			_buyButton?.onClick.AddListener(() => _signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick }));
			
			_signalBus?.Subscribe<LocalizationChangedSignal>(Localize);

			Localize();
			// Deactivated only after the buttons and subscription are wired, so the window starts
			// hidden but ready.
			gameObject.SetActive(false);
		}

		private void Localize()
		{
			_headerText.text = _localizationSystem._($@"{_localKitPreffyx}header");
		}

		protected void OnCancelClick()
		{
			// Fires BonusCountChangedSignal without setting any data, so listeners can refresh
			// counts after a cancel.
			_windowManager.Hide(this);
			_signalBus?.Fire<Managers.BonusManager.Signals.BonusCountChangedSignal>();
		}

		protected void OnBuyClick()
		{
			// On success the effect starts at the icon's position with the product count, and its
			// callback adds 1 to the bonus count whenever the effect invokes it. The window hides
			// without waiting for the effect.
			if (_coinMarket.PurchaseBonus(_product.BonusType))
			{
				_fxDroppableItemManager.DropBonus(_bonusIcon.transform.position, _product.BonusType, _product.Count, () =>
				{
					_bonusManager.IncreaseBonusCount(_product.BonusType, 1);
				});
				_windowManager.Hide(this);
				return;
			}

			// A failed purchase leaves this window open and shows the premium market on its hard
			// gems page.
			_windowManager.Show<PremiumMarketWindow.PremiumMarketWindow>(EPremiumMarketType.HardGems);
		}

		/// <summary>
		/// An override must call base, or the button listeners and the localization subscription
		/// stay attached.
		/// </summary>
		protected virtual void OnDestroy()
		{
			_cancelButton.onClick.RemoveAllListeners();
			_buyButton.onClick.RemoveAllListeners();

			_signalBus?.Unsubscribe<LocalizationChangedSignal>(Localize);
		}
	}

	public class BuyBonusWindowInstaller : Installer<BuyBonusWindowInstaller>
	{
		[Inject] public GameObject BuyBonusWindowPrefab;

		public override void InstallBindings()
		{
			// AsSingle with NonLazy makes one instance at install time, which runs Construct and
			// registers the window; it is parented under the Windows child of the global canvas.
			Container
				.BindInterfacesAndSelfTo<BuyBonusWindow>()
				.FromComponentInNewPrefab(BuyBonusWindowPrefab)
				.UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows"))
				.AsSingle().NonLazy();
		}
	}
}
