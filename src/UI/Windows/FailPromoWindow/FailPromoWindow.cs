/*
 * Offer window that lets the player buy extra level time instead of ending the level. Show takes
 * an attempt count that sets both the price shown and the purchase made on click. A successful
 * purchase hides the window and adds 30 through IncreaseLevelTimeSignal; a failed one opens a
 * no-gems popup that leads to the premium market. Closing ends the level by switching to GameOver.
 * Both buttons act only while the game is in the Gameplay state.
 */
using DG.Tweening;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.TimeManager.Signals;
using Game.Systems.AnalyticsSystem;
using Game.Systems.LocalizationSystem;
using Game.UI.Interfaces;
using Game.UI.Windows.GenericPopupWindow;
using Game.UI.Windows.Interfaces;
using ModestTree;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.FailPromoWindow
{
    public class FailPromoWindow : MonoBehaviour, IWindow, IInitializable
    {
        private CanvasGroup _canvasGroup;

        [SerializeField] private Button _closeButton;

        private string _localKitPreffyx = "ui.window.promo.";
        private GameManager _gameManager;
        private ISaveManager _saveManager;
        private SignalBus _signalBus;
        private ILevelTimeMarket _levelTimeMarket;

        [SerializeField] private TextMeshProUGUI _priceTextField;
        [SerializeField] private Button _promoButton;
        [SerializeField] private TextMeshProUGUI _textLevel;
        [SerializeField] private Text _header;
        [SerializeField] private Text _button;
        [SerializeField] private TextMeshProUGUI _buy;
        /// <summary>
        /// Attempt count set by Show and passed unchanged to the market for both the price lookup
        /// and the purchase.
        /// </summary>
        private int _tryCount = 0;
        private WindowManager _windowManager;
        private LocalizationSystem _localizationSystem;
        private IUIIconLocator _iconLocator;

        /// <summary>
        /// Requires an int first argument. The level number shown is the stored current level plus
        /// one, so a stored 4 reads as 5.
        /// </summary>
        public void Show(params object[] args)
        {
            Assert.That(args.Length > 0 && args[0] is int);
            _tryCount = (int) args[0];
            _textLevel.text = _localizationSystem._(_localKitPreffyx + "level", $"{_saveManager.GetActiveStorage().GetCurrentLevel() + 1}");
            _canvasGroup.DOComplete();
            transform.DOComplete();
            gameObject.SetActive(true);
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
            _canvasGroup.DOFade(1, 0.2f);
            _priceTextField.text = _levelTimeMarket.GetAdditionalLevelTimePrice(_tryCount).ToString();
        }

        public void Hide()
        {
            _canvasGroup.DOComplete();
            _canvasGroup.DOFade(0, 0.2f).OnComplete(() =>
            {
                _canvasGroup.interactable = false;
                _canvasGroup.blocksRaycasts = false;
                gameObject.SetActive(false);
            });
        }

        public bool IsShowing()
        {
            return _canvasGroup.interactable;
        }

        /// <summary>
        /// Keeps the services and adds the CanvasGroup that drives fading and input blocking,
        /// starting hidden. It registers with the window manager, wires each button to its action
        /// followed by the click sound, subscribes to language changes and localizes once.
        /// </summary>
        [Inject]
        public void Construct(WindowManager windowManager,
            GameManager gameManager,
            GamePauseManager gamePauseManager,
            SignalBus signalBus,
            ILevelTimeMarket levelTimeMarket,
            ISaveManager saveManager,
            LocalizationSystem localizationSystem,
            IUIIconLocator iconLocator)
        {
            _iconLocator = iconLocator;
            _levelTimeMarket = levelTimeMarket;
            _signalBus = signalBus;
            _localizationSystem = localizationSystem;
            _gameManager = gameManager;
            _saveManager = saveManager;
            _windowManager = windowManager;
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            _canvasGroup.alpha = 0;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
            _windowManager.RegisterWindow(this);
            _promoButton.onClick.AddListener(OnPromoClick);
            _promoButton.onClick.AddListener(() => { _signalBus.Fire(new UIAudioPlaySignal() {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick}); });
            _closeButton.onClick.AddListener(OnCloseClick);
            _closeButton.onClick.AddListener(() => { _signalBus.Fire(new UIAudioPlaySignal() {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick}); });
            _signalBus?.Subscribe<LocalizationChangedSignal>(Localize);
            Localize();
        }

        /// <summary>
        /// Ignored outside Gameplay; otherwise hides the offer and moves the game to GameOver.
        /// </summary>
        private void OnCloseClick()
        {
            if (_gameManager.GetCurrentState() == GameState.Gameplay)
            {
                _windowManager.Hide(this);
                _gameManager.ChangeState(GameState.GameOver);
            }
        }

        /// <summary>
        /// Outside Gameplay a click does nothing. The purchase result picks the branch: on success
        /// the window closes and the signal carries 30. On failure this window stays open, and a
        /// popup is built only once the icon arrives asynchronously; its OK opens the premium
        /// market with the HardGems type.
        /// </summary>
        private void OnPromoClick()
        {
            if (_gameManager.GetCurrentState() == GameState.Gameplay)
            {
                if (_levelTimeMarket.PurchaseAdditionalLevelTime(_tryCount))
                {
                    _windowManager.Hide(this);
                    _signalBus.Fire(new IncreaseLevelTimeSignal {Value = 30});
                }
                else
                {
                    _iconLocator.GetIconToStringAsync("KroggNoGems", (x) =>
                    {
                        _windowManager.Show<GenericPopupWindow.GenericPopupWindow>(new GenericPopupWindowParams
                        {
                            HeaderText = _localizationSystem._("ui.popup.nogems.header"),
                            MessageText = _localizationSystem._("ui.popup.nogems.text"),
                            OkText = _localizationSystem._("ui.popup.nogems.ok"),
                            Sprite = x,
                            ScreenType = EScreenType.NoGemsPopup,
                            OkCallback =  () =>
                            {
                                _windowManager.Show<PremiumMarketWindow.PremiumMarketWindow>(PremiumMarketWindow.EPremiumMarketType.HardGems);
                            }
                        });
                    });
                }
            }
            
        }

        /// <summary>
        /// Runs at construction and on each language change. The level line tolerates a missing
        /// active storage: the null-conditional makes the sum null, and ?? falls back to showing 1.
        /// </summary>
        private void Localize()
        {
            _header.text = _localizationSystem._($"{_localKitPreffyx}header");
            _button.text = _localizationSystem._($"{_localKitPreffyx}button");
            _textLevel.text = _localizationSystem._(_localKitPreffyx + "level", $"{_saveManager.GetActiveStorage()?.GetCurrentLevel() + 1 ?? 1}");
            _buy.text = _localizationSystem._($"{_localKitPreffyx}buy");
        }

        private void OnDestroy()
        {
            _promoButton.onClick.RemoveAllListeners();
            _closeButton.onClick.RemoveAllListeners();
            _signalBus?.Unsubscribe<LocalizationChangedSignal>(Localize);
        }

        /// <summary>
        /// Called by Zenject after injection, so the window starts inactive.
        /// </summary>
        public void Initialize()
        {
            gameObject.SetActive(false);
        }
    }
}
