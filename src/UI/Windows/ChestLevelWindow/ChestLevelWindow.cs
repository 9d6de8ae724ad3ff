/*
 * Runs the level-chest window. Show resets the buttons and chest animation, fades in and takes the
 * chest contents from ChestManager. The open button plays the chest animation and has the FX
 * manager fly the items to the slot positions; the get button, shown when that finishes, applies
 * the chest, hides the window and drops coin effects. Construct, called by Zenject, builds the
 * hidden CanvasGroup, registers with WindowManager, wires both buttons with click sounds and
 * collects the Spine graphics, and Initialize then deactivates the object. _currentChestItems is
 * filled by Show, so Show must run before either button is pressed.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.ChestManager;
using Game.Managers.CoinManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.AnalyticsSystem;
using Game.Systems.LocalizationSystem;
using Game.UI.Windows.Interfaces;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.ChestLevelWindow
{
    public class ChestLevelWindow : MonoBehaviour, IWindow, IInitializable
    {
        /// <summary>
        /// Prefix for this window's localization keys; OnLocalize appends "open" and "get".
        /// </summary>
        private const string _localKitPreffyx = "ui.window.chest.";
        
        private AnalyticsGlobalContext      _analyticsGlobalContext;
        private CanvasGroup                 _canvasGroup;
        [SerializeField] private SkeletonGraphic _chestAnimation;
        private ChestManager                _chestManager;
        private CoinManager                 _coinManager;
        /// <summary>
        /// Set on each Show and read by both click handlers; it is null until the first Show.
        /// </summary>
        private List<ChestSetItem>          _currentChestItems;
        private Effects.FXChestItem.FXChestItemManager
                                            _fxChestItemManager;
        private Effects.FXDroppableItem.FXDroppableItemManager
                                            _fxDroppableItemManager;
        private IGameAnalyticsGroup         _gameAnalyticsGroup;
        [SerializeField] private Button     _getButton;
        [SerializeField] private Text       _getText;
        private LocalizationSystem          _localizationSystem;
        [SerializeField] private Button     _openButton;
        [SerializeField] private Text       _openText;
        private ISaveManager                _saveManager;
        private SignalBus                   _signalBus;
        /// <summary>
        /// Spine graphics under this window, gathered once in Construct and faded together with the
        /// CanvasGroup.
        /// </summary>
        private SkeletonGraphic[]           _skeletonGraphics;
        /// <summary>
        /// World positions of the slot markers, computed on the first open and reused after that.
        /// </summary>
        private Vector3[]                   _slotPositions;
        [SerializeField] private GameObject _slots;
        private float                       _spentTime;
        private Managers.StarManager.StarManager _starManager;
        
        private WindowManager               _windowManager;
        
        public void Initialize()
        {
            gameObject.SetActive(false);
        }

        public void Show(params object[] args)
        {
            _spentTime = Time.realtimeSinceStartup;
            _gameAnalyticsGroup.ScreenVisit(EScreenType.ChestLevel);
            // Each Show restores the pre-open state: get is hidden but clickable again, open is
            // visible, and the chest plays "animation2" without looping.
            _getButton.gameObject.SetActive(false);
            _getButton.interactable = true;
            _openButton.gameObject.SetActive(true);
            _chestAnimation.AnimationState.SetAnimation(0, "animation2", false);
            // Completing pending tweens first lets a running Hide fade finish and deactivate the
            // object before it is reactivated below, not after.
            _canvasGroup.DOComplete();
            transform   .DOComplete();
            gameObject.SetActive(true);
            _canvasGroup.interactable   = true;
            _canvasGroup.blocksRaycasts = true;
            
            foreach (var graphic in _skeletonGraphics)
                graphic.DOFade(1, 0.2f);
            
                _canvasGroup.DOFade         (1f, 0.2f).OnComplete(()=>
            {
            });
            
            // The contents are fetched after the fade starts but before any click can reach
            // OnOpenClick or OnGetClick.
            _currentChestItems = _chestManager.GetLevelChest();
        }

        public void Hide()
        {
            // Time on screen is rounded to whole seconds, so 2.4 seconds is reported as 2.
            _gameAnalyticsGroup.ScreenSpentTime(EScreenType.ChestLevel, Mathf.RoundToInt(Time.realtimeSinceStartup - _spentTime));
            _canvasGroup.DOComplete();

            foreach (var graphic in _skeletonGraphics)
            {
                // Completing each graphic's running fade-in first keeps it from competing with the
                // fade-out.
                graphic.DOComplete();
                graphic.DOFade(0, 0.2f);
            }

            // interactable stays true until the fade ends, so IsShowing reports true during the
            // 0.2-second fade-out.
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

        [Inject]
        public void Construct(WindowManager windowManager, LocalizationSystem localizationSystem, SignalBus signalBus,
            IGameAnalyticsGroup gameAnalyticsGroup, Managers.StarManager.StarManager starManager, ChestManager chestManager,
            Effects.FXDroppableItem.FXDroppableItemManager fxDroppableItemManager, CoinManager coinManager,
            Effects.FXChestItem.FXChestItemManager fxChestItemManager, ISaveManager saveManager, AnalyticsGlobalContext analyticsGlobalContext)
        {
            _analyticsGlobalContext     = analyticsGlobalContext;
            _saveManager                = saveManager;
            _chestManager               = chestManager;
            _coinManager                = coinManager;
            _gameAnalyticsGroup         = gameAnalyticsGroup;
            _fxDroppableItemManager     = fxDroppableItemManager;
            _fxChestItemManager         = fxChestItemManager;
            _windowManager              = windowManager;
            _localizationSystem         = localizationSystem;
            _signalBus                  = signalBus;
            _starManager                = starManager;

            // The CanvasGroup is added at runtime, so every other method needs Construct to have
            // run.
            _canvasGroup                = gameObject.AddComponent<CanvasGroup>();
            _canvasGroup.alpha          = 0;
            _canvasGroup.interactable   = false;
            _canvasGroup.blocksRaycasts = false;

            _windowManager.RegisterWindow(this);
            _openButton?.onClick.AddListener(OnOpenClick);
            _openButton?.onClick.AddListener(() =>
            {
                _signalBus.Fire(new UIAudioPlaySignal
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
            });
            _getButton?.onClick.AddListener(OnGetClick);
            _getButton?.onClick.AddListener(() =>
            {
                _signalBus.Fire(new UIAudioPlaySignal
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
            });
            _signalBus ?.Subscribe<LocalizationChangedSignal>(OnLocalize);
            // GetComponentsInChildren without includeInactive returns only graphics on objects
            // active at this moment.
            _skeletonGraphics = transform.GetComponentsInChildren<SkeletonGraphic>();
            
            OnLocalize();
        }

        private void OnOpenClick()
        {
            _signalBus.Fire(new UIAudioPlaySignal
            {
                AudioClip = AudioUIHandler.EUIAudioClip.ChestOpen
            });
            // The opening clip plays once and looping "idle" is queued to follow it on the same
            // track.
            _chestAnimation.AnimationState.SetAnimation(0, "animation",false);
            _chestAnimation.AnimationState.AddAnimation(0, "idle", true, 0);
            if (_slotPositions == null)
            {
                // GetComponentsInChildren also returns _slots' own RectTransform, which the Where
                // drops; four child markers yield four positions, and deeper descendants are
                // included too.
                _slotPositions = _slots
                    .GetComponentsInChildren<RectTransform>()
                    .Where(x => x.gameObject != _slots).Select(x => x.position)
                    .ToArray();
            }

            // Hiding the open button here prevents a second spawn of the same items.
            _openButton.gameObject.SetActive(false);

            // Items fly from the chest's position to the slots, and the get button appears only
            // from the completion callback.
            _fxChestItemManager.SpawnItem(_chestAnimation.transform.position, _currentChestItems,
                _slotPositions,
                () => { _getButton.gameObject.SetActive(true); });
        }

        private void OnGetClick()
        {
            // The button is disabled first so repeated clicks cannot apply the chest twice; Show
            // re-enables it.
            _getButton.interactable = false;
            _chestManager.ApplyChest(_currentChestItems, ChestManager.EChestType.LevelChest);
            _fxChestItemManager.Reset();
            _windowManager.Hide<ChestLevelWindow>();

            // Only Coin items count toward this total: Coin 5 and Coin 10 plus a non-coin item
            // give 15.
            var coinsCount = _currentChestItems.Where(x => x.ItemType == ChestSetItemType.Coin).Sum(x => x.Count);
            if (coinsCount > 0)
            {
                _signalBus.Fire(new UIAudioPlaySignal
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.MenuGemFlying
                });
                _gameAnalyticsGroup.CurrencyForFree(coinsCount, EBuyItemReason.ChestLevel);
                // Coins drop from the get button's position, which still exists while the window
                // fades out, and each time DropCoins invokes the callback one coin is added.
                _fxDroppableItemManager.DropCoins(_getButton.transform.position, coinsCount, () => { _coinManager.Increase(1); });
            }
        }

        private void OnLocalize()
        {
            _openText.text = _localizationSystem._($"{_localKitPreffyx}open");
            _getText.text = _localizationSystem._($"{_localKitPreffyx}get");
        }

        private void OnDestroy()
        {
            _openButton.onClick.RemoveAllListeners();
            _getButton.onClick.RemoveAllListeners();
            _signalBus?.Unsubscribe<LocalizationChangedSignal>(OnLocalize);
        }
    }
}
