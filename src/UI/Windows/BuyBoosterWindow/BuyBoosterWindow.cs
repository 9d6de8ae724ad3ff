/*
 * Offers one booster pack for coins. Show takes a BoosterType as its first argument, fetches the
 * matching CoinMarket product, fills in count, price, icon, label and description, then fades the
 * window in. On a successful purchase Buy credits the product's full count to BoosterManager at
 * once and hides; a failed purchase opens the premium market for gems. Construct prepares the
 * CanvasGroup, registers the window, wires the buttons and the localization signal, then
 * deactivates the object. The installer creates the single instance from a prefab at install.
 */
using System;
using DG.Tweening;
using Game.Managers.AudioManager.Signals;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.BoosterManager;
using Game.Managers.BoosterManager.Interfaces;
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

namespace Game.UI.Windows.BuyBoosterWindow
{
	public class BuyBoosterWindow : MonoBehaviour, IWindow
	{
		[SerializeField] protected Text           _boosterCountText;
		[SerializeField] protected Image          _boosterIcon;
		private                    BoosterManager _boosterManager;
		[SerializeField] protected Button         _buyButton;
		[SerializeField] protected Button         _cancelButton;
		protected                  CanvasGroup    _canvasGroup;
		private                    CoinMarket     _coinMarket;
		[SerializeField] private   Text           _descriptionText;
		[SerializeField] private   Text           _labelText;
		private                    IGameAnalyticsGroup _gameAnalyticsGroup;
		[SerializeField] private   TextMeshProUGUI     _headerText;

		/// <summary>
		/// Key prefix; header, description.&lt;type&gt; and label.&lt;type&gt; follow it.
		/// </summary>
		private readonly string               _localKitPreffyx = @"ui.window.buybooster.";
		private          LocalizationSystem   _localizationSystem;
		[SerializeField] protected Text       _priceText;
		/// <summary>
		/// Set only by Show and read by OnBuyClick, so a purchase matches what is on screen.
		/// </summary>
		private                    CoinBoosterProduct _product;
		private                    SignalBus  _signalBus;
		private                    float      _spentTime;
		private                    IUIIconLocator _uiIconLocator;
		protected                  WindowManager  _windowManager;

		public virtual void Show(params object[] args)
		{
			_spentTime = Time.realtimeSinceStartup;
			_gameAnalyticsGroup.ScreenVisit(EScreenType.BuyBooster);

			// args[0] must be a boxed BoosterType: an empty array throws IndexOutOfRangeException,
			// and any other type throws InvalidCastException.
			_product = _coinMarket.GetBoosterProduct((BoosterType) args[0]);

			_boosterCountText.text = $@"x{_product.Count}";

			// The icon arrives asynchronously under the key <type>Market and may be set after the
			// window is already visible.
			_uiIconLocator.GetIconToStringAsync($"{_product.BoosterType}Market", x => { _boosterIcon.sprite = x; });

			_priceText.text = $@"{_product.Price}";
			// A type named Foo reads description.foo and label.foo.
			_descriptionText.text =
				string.Format(_localizationSystem._($@"{_localKitPreffyx}description.{_product.BoosterType.ToString().ToLower()}"));
			_labelText.text =
				string.Format(_localizationSystem._($@"{_localKitPreffyx}label.{_product.BoosterType.ToString().ToLower()}"));

			_canvasGroup.DOComplete();
			transform.DOComplete();
			gameObject.SetActive(true);

			_canvasGroup.interactable   = true;
			_canvasGroup.blocksRaycasts = true;

			_canvasGroup.DOFade(1f, 0.2f);
		}

		public void Hide()
		{
			// Spent time is reported at the start of Hide, before the 0.2 s fade.
			_gameAnalyticsGroup.ScreenSpentTime(EScreenType.BuyBooster, Mathf.RoundToInt(Time.realtimeSinceStartup - _spentTime));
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
			BoosterManager boosterManager, LocalizationSystem localizationSystem, SignalBus signalBus, IGameAnalyticsGroup gameAnalyticsGroup)
		{
			_gameAnalyticsGroup = gameAnalyticsGroup;
			_boosterManager    = boosterManager;
			_uiIconLocator     = iconLocator;
			_coinMarket        = coinMarket;
			_windowManager     = windowManager;
			_localizationSystem = localizationSystem;
			_signalBus         = signalBus;

			// Starts invisible and click-through; Show and Hide only fade and toggle this group.
			_canvasGroup                = gameObject.AddComponent<CanvasGroup>();
			_canvasGroup.alpha          = 0;
			_canvasGroup.interactable   = false;
			_canvasGroup.blocksRaycasts = false;

			_windowManager.RegisterWindow(this);

			_cancelButton.onClick.AddListener(OnCancelClick);
			_cancelButton?.onClick.AddListener(() =>  _signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick }));
			_buyButton.onClick.AddListener(OnBuyClick);
			_buyButton?.onClick.AddListener(() =>  _signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick }));

			_signalBus?.Subscribe<LocalizationChangedSignal>(Localize);

			Localize();
			// Hidden once wiring is done, so the first Show finds it ready.
			gameObject.SetActive(false);
		}

		private void Localize()
		{
			_headerText.text = _localizationSystem._($@"{_localKitPreffyx}header");
		}

		protected void OnCancelClick()
		{
			// Only closes the window; nothing is bought or refreshed.
			_windowManager.Hide(this);
		}

		protected void OnBuyClick()
		{
			// On success the count rises by the product's Count, so a pack shown as x3 adds 3, and
			// only then does the window hide.
			if (_coinMarket.PurchaseBooster(_product.BoosterType))
			{
				_boosterManager.IncreaseBoosterCount(_product.BoosterType, _product.Count);
				_windowManager.Hide(this);
				return;
			}

			// On failure this window stays open under the premium market's hard gems page.
			_windowManager.Show<PremiumMarketWindow.PremiumMarketWindow>(EPremiumMarketType.HardGems);
		}

		/// <summary>
		/// An override must call base, or the listeners and the localization subscription remain.
		/// </summary>
		protected virtual void OnDestroy()
		{
			_cancelButton.onClick.RemoveAllListeners();
			_buyButton.onClick.RemoveAllListeners();

			_signalBus?.Unsubscribe<LocalizationChangedSignal>(Localize);
		}
	}

	public class BuyBoosterWindowInstaller : Installer<BuyBoosterWindowInstaller>
	{
		[Inject] public GameObject BuyBoosterWindowPrefab;

		public override void InstallBindings()
		{
			// One instance is built at install from the prefab under the global canvas's Windows
			// child; building it runs Construct, which registers the window.
			Container
				.BindInterfacesAndSelfTo<BuyBoosterWindow>()
				.FromComponentInNewPrefab(BuyBoosterWindowPrefab)
				.UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows"))
				.AsSingle().NonLazy();
		}
	}
}
