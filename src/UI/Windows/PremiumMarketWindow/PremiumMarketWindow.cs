/*
 * Runs the full-game purchase window. It picks between the regular and the sale product and shows
 * their localized prices, plus a countdown that Tick refreshes every frame while a sale lasts.
 * Construct looks up both products, registers the window and hides it. Initialize starts a
 * coroutine that wires the buttons and waits for PremiumMarket to report ready, and that readiness
 * gates Tick. Show takes optional arguments that can refuse a repeat showing for the same level
 * and store callbacks for buy and close; the buy and restore buttons fall back to an error window
 * while the market is not ready.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Systems.AnalyticsSystem;
using Game.Systems.LocalizationSystem;
using Game.Systems.PremiumMarket;
using Game.UI.GlobalCanvas;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Debug = UnityEngine.Debug;
using Game.Managers.AsyncManager;
using Game.Managers.SaveManager.Interfaces;

namespace Game.UI.Windows.PremiumMarketWindow
{
	public class PremiumMarketWindow : MonoBehaviour, IWindow, IInitializable, ITickable
	{
		#region Reference fields

		private CanvasGroup _canvasGroup;

		[SerializeField]
		private Button _closeButton;
		[SerializeField]
		private Button _buyButton;
		[SerializeField]
		private Button _restorePurchaseButton;
		[SerializeField]
		private Text _headerText;
		[SerializeField]
		private Text _timerText;
		[SerializeField]
		private Text _restorePuchaseButtonText;
		[SerializeField]
		private Text _buttonPriceText;
		[SerializeField]
		private Text _regularPriceText;

		private SignalBus _signalBus;
		private LocalizationSystem _localizationSystem;
		private PremiumMarket _premiumMarket;
		private WindowManager _windowManager;
		/// <summary>
		/// Chosen on each Show and again when the sale ends; GetCurrentProduct maps it to one of
		/// the two products.
		/// </summary>
		private EPremiumMarketType _currentMarketItemType;
		/// <summary>
		/// Sale countdown target; GetSaleTime subtracts the local clock from it.
		/// </summary>
		private DateTime _saleEndTime;
		private TimeSpan _currentSaleTime;
		private IGameAnalyticsGroup _gameAnalyticsGroup;
		private AsyncManager _asyncManager;

		/// <summary>
		/// Set once PremiumMarket reports ready; until then Tick does nothing.
		/// </summary>
		private bool _isInitialized;
		private ISaveManager _saveManager;
		private PremiumProduct _saleProduct;
		private PremiumProduct _product;
		private bool _isSaleAvailable;

		private Action _okCallback;
		private Action _cancelCallback;

		private InAppManager _inAppManager;
		/// <summary>
		/// Level numbers for which the window has already been shown in this session, held only in
		/// memory.
		/// </summary>
		private List<int> _launchedLevelPerSession;

		
		#endregion

		/// <summary>
		/// Lets Tick refresh the texts only once after the sale runs out; Show clears it.
		/// </summary>
		private bool _isUpdated;

		public void Initialize()
		{
			// Runs on AsyncManager because Hide deactivates this object, and a coroutine started
			// on it would then stop.
			_asyncManager.StartCoroutine(_Initialize());
			Hide();
		}

		private PremiumProduct GetCurrentProduct()
		{
			switch (_currentMarketItemType)
			{
				case EPremiumMarketType.SaleFullGameVersion:
					return _saleProduct;
				case EPremiumMarketType.FullGameVersion:
					return _product;
				default:
					// No product is held for any other market type.
					throw new ArgumentOutOfRangeException();
			}
		}

		private void OnPremiumMarketUpdated()
		{
		}
		
		private IEnumerator _Initialize()
		{
			_closeButton.onClick.AddListener(OnCloseButton);
			_closeButton.onClick.AddListener(() =>
			{
				_signalBus.Fire(new UIAudioPlaySignal()
				{
					AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick,
				});
			});

			_buyButton.onClick.AddListener(OnBuyButton);
			_buyButton.onClick.AddListener(() =>
			{
				_signalBus.Fire(new UIAudioPlaySignal()
				{
					AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick,
				});
			});

			_restorePurchaseButton.onClick.AddListener(OnRestorePuchase);
			_restorePurchaseButton.onClick.AddListener(() =>
			{
				_signalBus.Fire(new UIAudioPlaySignal()
				{
					AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick,
				});
			});
			
			// Polls once per frame; if the market never initializes, _isInitialized stays false
			// and Tick never updates the texts.
			while (!_premiumMarket.IsInitialized())
			{
				yield return null;
			}

			_isInitialized = true;
		}

		private void OnRestorePuchase()
		{
			// Shows the error window, then hides this one at the end of the frame.
			if (!_premiumMarket.IsInitialized())
			{
				_windowManager.Show<ErrorWindow>("no_internet_header", "no_internet");
				StartCoroutine(HideCoroutine());
			}
			else
			{
				_inAppManager.RestorePurchases();
			}
		}

		private void OnBuyButton()
		{
			if (!_premiumMarket.IsInitialized())
			{
				_windowManager.Show<ErrorWindow>("no_internet_header", "no_internet");
				StartCoroutine(HideCoroutine());
				return;
			}

			// The first callback closes this window after a successful purchase; the second shows
			// a purchase error window.
			_premiumMarket.PurchaseProduct(GetCurrentProduct(), () =>
			{
				_windowManager.Hide<PremiumMarketWindow>();
			}, () =>
			{
				_windowManager.Show<ErrorWindow>("buy_error_header", "buy_error");
			});
			_okCallback?.Invoke();
		}

		private EPremiumMarketType GetCurrentMarketItemType()
		{
			if (!IsSaleAvailable())
			{
				return EPremiumMarketType.FullGameVersion;
			}

			return EPremiumMarketType.SaleFullGameVersion;
		}

		public void Show(params object[] args)
		{
			DOTween.Complete(_canvasGroup);
			DOTween.Complete(transform);
			gameObject.SetActive(true);

			_okCallback = null;
			_cancelCallback = null;

			// Arguments by position: args[0] is an int level number, args[1] is an Action run
			// after a buy request, and args[2] is an Action run on close. A value of the wrong
			// type throws InvalidCastException.
			if (args.Length > 1)
			{
				_okCallback = (Action) args[1];
			}
			if (args.Length > 2)
			{
				_cancelCallback = (Action) args[2];
			}

			// Example: Show(4) adds 4 and shows the window, while a later Show(4) finds 4 listed
			// and hides again at the end of the frame. Level -1 is added on first use and
			// afterwards passes the second check, so it always shows, as does a call with no
			// arguments.
			if (args.Length > 0 && !_launchedLevelPerSession.Contains((int)args[0]))
			{
				_launchedLevelPerSession.Add((int)args[0]);
			}
			else
			{
				if (args.Length > 0 && (int)args[0] != -1)
				{
					StartCoroutine(HideCoroutine());
					return;
				}
			}

			_isUpdated = false;
			
			_gameAnalyticsGroup.ScreenVisit(EScreenType.PremiumMarket);
			_currentMarketItemType = GetCurrentMarketItemType();
			Localize();

			_canvasGroup.interactable = true;
			_canvasGroup.blocksRaycasts = true;
			// Moves the window last among its parent's children so it draws above its siblings.
			transform.SetAsLastSibling();
			
			_canvasGroup.DOFade(1, 0.2f);
		}
		
		/// <summary>
		/// Waiting for the end of the frame makes the hide happen after the current Show or button
		/// handler has returned.
		/// </summary>
		private IEnumerator HideCoroutine()
		{
			yield return new WaitForEndOfFrame();
			_windowManager.Hide(this);
		}

		public void Hide()
		{
			// Interactable turns off at once, so IsShowing is false and Tick stops updating during
			// the fade-out.
			DOTween.Complete(_canvasGroup);
			_canvasGroup.interactable = false;
			_canvasGroup.DOFade(0, 0.2f).OnComplete(() =>
			{
				_canvasGroup.blocksRaycasts = false;
				gameObject.SetActive(false);
			});
		}

		public bool IsShowing()
		{
			return _canvasGroup.interactable;
		}

		private void OnCloseButton()
		{
			_windowManager.Hide(this);

			_cancelCallback?.Invoke();
		}

		[Inject]
		public void Construct(
			WindowManager windowManager,
			LocalizationSystem localizationSystem,
			SignalBus signalBus,
			PremiumMarket premiumMarket,
			IGameAnalyticsGroup gameAnalyticsGroup, 
			AsyncManager asyncManager,
			ISaveManager saveManager,
			InAppManager inAppManager)
		{
			_windowManager = windowManager;
			_localizationSystem = localizationSystem;
			_signalBus = signalBus;
			_premiumMarket = premiumMarket;
			_gameAnalyticsGroup = gameAnalyticsGroup;
			_asyncManager = asyncManager;
			_saveManager = saveManager;
			_inAppManager = inAppManager;
			_launchedLevelPerSession = new List<int>();
			// FirstOrDefault leaves the field null when no product of that type is listed.
			_product = premiumMarket.GetProducts().FirstOrDefault(x => x.ProductType == EPremiumMarketType.FullGameVersion);
			_saleProduct = premiumMarket.GetProducts().FirstOrDefault(x => x.ProductType == EPremiumMarketType.SaleFullGameVersion);
			_windowManager.RegisterWindow(this);
			_canvasGroup = gameObject.AddComponent<CanvasGroup>();
			_canvasGroup.alpha = 0;
			_canvasGroup.interactable = false;
			_canvasGroup.blocksRaycasts = false;
			Hide();
		}

		private void Localize()
		{
			_headerText.text = _localizationSystem._("ui.market.header");
			// The localized price string has its %n markers turned into line breaks.
			_buttonPriceText.text = _localizationSystem._("ui.market.buttonprice", GetCurrentProduct().PriceTitle).Replace("%n", "\n");
			_restorePuchaseButtonText.text = _localizationSystem._("ui.market.restore_purchase");

			// While the market is not ready, the price is replaced by a generic label and both the
			// regular price and the timer's parent object are hidden.
			if (!_premiumMarket.IsInitialized())
			{
				_buttonPriceText.text = _localizationSystem._("ui.button.fullgame");
				_regularPriceText.gameObject.SetActive(false);
				_timerText.transform.parent.gameObject.SetActive(false);
			}
			else if(IsSaleAvailable())
			{
				_regularPriceText.gameObject.SetActive(true);
				_timerText.transform.parent.gameObject.SetActive(true);
				_timerText.text = _localizationSystem._("ui.market.timer", 
				GetSaleTime().Hours.ToString("D2"), 
				GetSaleTime().Minutes.ToString("D2"), 
				GetSaleTime().Seconds.ToString("D2"));
				_regularPriceText.text = _localizationSystem._("ui.market.regularprice", _product.PriceTitle);
			}
			else
			{
				_regularPriceText.gameObject.SetActive(false);
				_timerText.transform.parent.gameObject.SetActive(false);
			}
		}

		private void OnDestroy()
		{
			_closeButton?.onClick.RemoveAllListeners();
			_buyButton?.onClick.RemoveAllListeners();
			_restorePurchaseButton?.onClick.RemoveAllListeners();
			_signalBus?.TryUnsubscribe<LocalizationChangedSignal>(Localize);
			_signalBus?.TryUnsubscribe<LocalizationChangedSignal>(Localize);
			_signalBus?.TryUnsubscribe<PremiumMarketUpdatedSignal>(OnPremiumMarketUpdated);
		}

		private TimeSpan GetSaleTime()
		{
			// The result turns negative once the sale end has passed; it is also stored in
			// _currentSaleTime.
			_currentSaleTime = _saleEndTime 
			                   - DateTime.Now;
			return _currentSaleTime;
		}

		private bool IsSaleAvailable()
		{
			// All components of a negative TimeSpan are zero or negative. For example, 30 s past
			// the end gives Seconds -30 and returns false, while exactly at the end all are 0 and
			// it still returns true.
			return GetSaleTime().Hours >= 0 && GetSaleTime().Minutes >= 0 && GetSaleTime().Seconds >= 0;
		}

		public void Tick()
		{
			if (_isInitialized && IsShowing() && IsSaleAvailable())
			{
				_timerText.text = _localizationSystem._("ui.market.timer", 
					GetSaleTime().Hours.ToString("D2"), 
					GetSaleTime().Minutes.ToString("D2"), 
					GetSaleTime().Seconds.ToString("D2"));
			}
			else if (_isInitialized && IsShowing() && !IsSaleAvailable() && !_isUpdated)
			{
				// Recomputes the item type and texts once when the sale ends while the window is
				// open; the flag stops this from repeating every frame.
				_currentMarketItemType = GetCurrentMarketItemType();
				Localize();
				_isUpdated = true;
			}
		}
	}

	public class PremiumMarketWindowInstaller : Installer<PremiumMarketWindowInstaller>
	{
		[Inject(Id = "WindowPrefab")] 
		public GameObject PremiumMarketWindowPrefab;

		public override void InstallBindings()
		{
			// BindInterfacesAndSelfTo also binds IInitializable and ITickable, so Zenject calls
			// Initialize once and Tick every frame; NonLazy builds the window at startup.
			Container
				.BindInterfacesAndSelfTo<PremiumMarketWindow>()
				.FromComponentInNewPrefab(PremiumMarketWindowPrefab)
				.UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows"))
				.AsSingle()
				.NonLazy();
		}
	}
}
