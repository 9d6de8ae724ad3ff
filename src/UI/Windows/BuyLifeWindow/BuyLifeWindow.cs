/*
 * Runs a pop-up that sells a full refill of lives. Zenject injects the services through Construct,
 * which calls the virtual Init to add a hidden CanvasGroup, register with WindowManager, wire the
 * buttons and subscribe to life and localization signals; Initialize then deactivates the object.
 * Show and Hide fade the CanvasGroup over 0.2 seconds and report the visit and time on screen to
 * analytics. The restore button asks Market to charge for the missing lives and either refills
 * them or leads to a no-gems popup. Subclasses override Init, Localize, Show and the click
 * handlers.
 */
using DG.Tweening;
using Game.Interfaces;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.LifesManager;
using Game.Managers.LifesManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.AnalyticsSystem;
using Game.Systems.LocalizationSystem;
using Game.UI.Interfaces;
using Game.UI.Windows.BriefingWindow;
using Game.UI.Windows.GenericPopupWindow;
using Game.UI.Windows.Interfaces;
using Game.UI.Windows.PremiumMarketWindow;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.BuyLifeWindow
{
    public class BuyLifeWindow : MonoBehaviour, IWindow, IInitializable
    {
        [SerializeField]
        protected Button _cancelButton;

        protected CanvasGroup _canvasGroup;

        [SerializeField]
        protected Text _fullText;

        /// <summary>
        /// Key prefix for this window's texts; Localize appends "label", "full" and "restore" to
        /// it, and a subclass may replace it before Init runs.
        /// </summary>
        protected string _localKitPreffix = "ui.window.buylife.";
        private IGameAnalyticsGroup _gameAnalyticsGroup;
        protected GameManager _gameManager;

        [SerializeField]
        protected Text _labelText;

        protected LifesManager _lifesManager;
        protected LocalizationSystem _localizationSystem;

        [SerializeField]
        protected Text _priceText;

        [SerializeField]
        protected Button _restoreButton;

        [SerializeField]
        protected Text _restoreText;

        protected SignalBus _signalBus;
        private float _spentTime;
        protected WindowManager _windowManager;
        protected ILifeMarket Market;
        private IUIIconLocator _iconLocator;

        public virtual void Show(params object[] args)
        {
            _spentTime                  = Time.realtimeSinceStartup;
            _gameAnalyticsGroup.ScreenVisit(EScreenType.BuyLife);
            // The price is asked from Market with the current missing-life amount and timer, and
            // is recomputed only on each Show, not while the window stays open.
            _priceText.text = Market.GetLifePrice(_lifesManager.NotEnoughLife, _lifesManager.CurrentLastTime).ToString();
            // Completing running tweens first makes a pending Hide callback fire now, so its
            // SetActive(false) cannot land after this Show has reactivated the object.
            _canvasGroup.DOComplete();
            transform.DOComplete();
            gameObject.SetActive(true);
            _canvasGroup.interactable   = true;
            _canvasGroup.blocksRaycasts = true;
            _restoreButton.interactable = true;

            _canvasGroup.DOFade(1f, 0.2f);
        }

        public void Hide()
        {
                        // Time on screen is rounded to the nearest second: shown at 10.2 and
                        // hidden at 13.9 gives 3.7, reported as 4.
                        _gameAnalyticsGroup.ScreenSpentTime(EScreenType.BuyLife, Mathf.RoundToInt(Time.realtimeSinceStartup - _spentTime));
            _canvasGroup.DOComplete();

            // Input stays enabled until the fade ends, so IsShowing, which reads interactable,
            // keeps returning true for those 0.2 seconds.
            _canvasGroup.DOFade(0f, 0.2f).OnComplete(() =>
            {
                _canvasGroup.interactable   = false;
                _canvasGroup.blocksRaycasts = false;
                gameObject.SetActive(false);
            });
        }

        public bool IsShowing()
        {
            return _canvasGroup.interactable;
        }

        /// <summary>
        /// Zenject calls this once on injection; every field must be set before Init, because Init
        /// and the Localize it calls use them.
        /// </summary>
        [Inject]
        public void Construct(WindowManager windowManager, GameManager gameManager, LifesManager lifesManager,
            ILifeMarket market, LocalizationSystem localizationSystem, SignalBus signalBus, IGameAnalyticsGroup gameAnalyticsGroup, IUIIconLocator iconLocator)
        {
            _iconLocator                = iconLocator;
            _gameAnalyticsGroup         = gameAnalyticsGroup;
            _gameManager                = gameManager;
            _windowManager              = windowManager;
            _lifesManager               = lifesManager;
            _localizationSystem         = localizationSystem;
            _signalBus                  = signalBus;
            Market                      = market;
            Init();
        }

        protected virtual void Init()
        {
            // The CanvasGroup is added at runtime rather than serialized, so Show, Hide and
            // IsShowing need Construct to have run first.
            _canvasGroup                = gameObject.AddComponent<CanvasGroup>();
            _canvasGroup.alpha          = 0;
            _canvasGroup.interactable   = false;
            _canvasGroup.blocksRaycasts = false;

            _windowManager.RegisterWindow(this);
            _cancelButton.onClick.AddListener(OnCancelClick);
            _cancelButton?.onClick.AddListener(() =>
            {
                _signalBus.Fire(new UIAudioPlaySignal
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
            });
            _restoreButton.onClick.AddListener(OnRestoreClick);
            _restoreButton?.onClick.AddListener(() =>
            {
                _signalBus.Fire(new UIAudioPlaySignal
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
            });
            // Localize is subscribed as a method group, so a subclass override of it also runs
            // when the language changes.
            _signalBus ?.Subscribe<LifesChangedSignal>(OnLifesChanged);
            _signalBus ?.Subscribe<LocalizationChangedSignal>(Localize);

            Localize();
        }

        protected virtual void Localize()
        {
            _labelText.text   = _localizationSystem._(_localKitPreffix + "label");
            _fullText.text    = _localizationSystem._(_localKitPreffix + "full");
            _restoreText.text = _localizationSystem._(_localKitPreffix + "restore");
        }

        protected virtual void OnCancelClick()
        {
            _windowManager.Hide(this);
        }

        /// <summary>
        /// Nothing happens when lives are already full. A successful purchase calls RestoreLife
        /// until IsFull holds and hides the window; a refused purchase fetches an icon and opens a
        /// generic popup whose OK button opens the premium market on HardGems.
        /// </summary>
        protected virtual void OnRestoreClick()
        {
            if (!_lifesManager.IsFull)
            {
                if (Market.PurchaseLife(_lifesManager.NotEnoughLife, _lifesManager.CurrentLastTime))
                {
                    while (!_lifesManager.IsFull)
                        _lifesManager.RestoreLife();
                    _windowManager.Hide(this);
                }
                else
                {
                    // The popup opens only when the icon callback runs, so it can appear some time
                    // after the click.
                    _iconLocator.GetIconToStringAsync("KroggNoGems", x =>
                    {
                        _windowManager.Show<GenericPopupWindow.GenericPopupWindow>(new GenericPopupWindowParams
                        {
                            HeaderText = _localizationSystem._("ui.popup.nogems.header"),
                            MessageText = _localizationSystem._("ui.popup.nogems.text"),
                            OkText = _localizationSystem._("ui.popup.nogems.ok"),
                            Sprite = x,
                            ScreenType = EScreenType.NoGemsPopup,
                            OkCallback = () =>
                            {
                                _windowManager.Show<PremiumMarketWindow.PremiumMarketWindow>(EPremiumMarketType.HardGems);
                            }
                        });
                    });
                }
            }
        }

        /// <summary>
        /// This only disables the button once lives are full; it is enabled again by the next Show.
        /// </summary>
        protected virtual void OnLifesChanged(LifesChangedSignal signal)
        {
            if (_lifesManager.IsFull)
                _restoreButton.interactable = false;
        }

        /// <summary>
        /// RemoveAllListeners clears the listeners added at runtime in Init, and unsubscribing
        /// stops the SignalBus from calling into a destroyed window.
        /// </summary>
        protected virtual void OnDestroy()
        {
            _cancelButton.onClick.RemoveAllListeners();
            _restoreButton.onClick.RemoveAllListeners();
            _signalBus?.Unsubscribe<LifesChangedSignal>(OnLifesChanged);
            _signalBus?.Unsubscribe<LocalizationChangedSignal>(Localize);
        }

        /// <summary>
        /// Zenject runs this after injection because the class is bound to IInitializable, so the
        /// window starts inactive until WindowManager shows it.
        /// </summary>
        public void Initialize()
        {
            gameObject.SetActive(false);
        }
    }
}
