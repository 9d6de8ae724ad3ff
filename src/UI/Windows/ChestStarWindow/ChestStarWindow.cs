/*
 * Runs the star-chest reward window. Show fades it in, resets its buttons and chest animation, and
 * fetches the chest contents into _currentChestItems; once the fade ends it decreases the star
 * manager by its max count. The open button plays the chest animation and spawns item effects
 * toward the slot positions, then reveals the get button. The get button applies the stored items,
 * hides the window through the window manager and, if there are coins, sends analytics and starts
 * the coin-drop effect. Both click handlers read the list that Show stores, so Show must run
 * before either button is clicked.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Game.Effects.FXChestItem;
using Game.Effects.FXDroppableItem;
using Game.Managers.ChestManager;
using Game.Managers.CoinManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.StarManager;
using Game.Systems.AnalyticsSystem;
using Game.Systems.LocalizationSystem;
using Game.UI.Windows.Interfaces;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.ChestStarWindow
{
	public class ChestStarWindow : MonoBehaviour, IWindow, IInitializable
	{
		/// <summary>
		/// Combined with "open" and "get" in OnLocalize to build the localization keys.
		/// </summary>
		private const string _localKitPreffyx = "ui.window.chest.";
		private AnalyticsGlobalContext _analyticsGlobalContext;
		private CanvasGroup _canvasGroup;
		[SerializeField] private SkeletonGraphic _chestAnimation;
		private ChestManager _chestManager;
		private CoinManager _coinManager;
		private List<ChestSetItem> _currentChestItems;
		private FXChestItemManager _fxChestItemManager;
		private FXDroppableItemManager _fxDroppableItemManager;
		private IGameAnalyticsGroup _gameAnalyticsGroup;

		[SerializeField] private Button _getButton;
		[SerializeField] private Text _getText;
		private LocalizationSystem _localizationSystem;

		[SerializeField] private Button _openButton;
		[SerializeField] private Text _openText;
		private ISaveManager _saveManager;
		private SignalBus _signalBus;
		private SkeletonGraphic[] _skeletonGraphics;
		/// <summary>
		/// Filled lazily on the first open and reused afterwards, so these world positions reflect
		/// the layout at that first open.
		/// </summary>
		private Vector3[] _slotPositions;
		[SerializeField] private GameObject _slots;
		/// <summary>
		/// Realtime stamp taken in Show; Hide reports the elapsed time since then in whole seconds.
		/// </summary>
		private float _spentTime;
		private StarManager _starManager;
		private WindowManager _windowManager;

		/// <summary>
		/// Runs after injection because the installer binds this class's interfaces, so the window
		/// starts inactive until Show reactivates it.
		/// </summary>
		public void Initialize()
		{
			gameObject.SetActive(false);
		}

		public void Show(params object[] args)
		{
			_spentTime = Time.realtimeSinceStartup;
			
			_gameAnalyticsGroup.ScreenVisit(EScreenType.ChestStar);
			// Re-enables the get button because OnGetClick disables it, and hides it until the
			// open effect finishes.
			_getButton.gameObject.SetActive(false);
			_getButton.interactable = true;
			_openButton.gameObject.SetActive(true);
			// Replaces any "idle" loop that OnOpenClick queued, putting the chest back on its
			// non-looping pre-open animation.
			_chestAnimation.AnimationState.SetAnimation(0, "animation2", false);
			// Completing an unfinished hide fade runs its OnComplete now, before reactivation.
			// Otherwise it would deactivate the window after this Show.
			_canvasGroup.DOComplete();
			transform.DOComplete();
			gameObject.SetActive(true);
			_canvasGroup.interactable = true;
			_canvasGroup.blocksRaycasts = true;

			foreach (var skeletonGraphic in _skeletonGraphics) skeletonGraphic.DOFade(1f, 0.2f);

			// The star decrease waits until the fade-in has finished.
			_canvasGroup.DOFade(1f, 0.2f).OnComplete(() => { _starManager.Decrease(_starManager.GetMaxCount()); });

			// Fetched anew on each Show, and read by both OnOpenClick and OnGetClick.
			_currentChestItems = _chestManager.GetStarChest();
		}

		public void Hide()
		{
			// Example: Show at 10.2 s and Hide at 15.9 s gives 5.7, which rounds to 6 seconds.
			_gameAnalyticsGroup.ScreenSpentTime(EScreenType.ChestStar, Mathf.RoundToInt(Time.realtimeSinceStartup - _spentTime));

			_canvasGroup.DOComplete();
			foreach (var skeletonGraphic in _skeletonGraphics)
			{
				skeletonGraphic.DOComplete();
				skeletonGraphic.DOFade(0f, 0.2f);
			}

			// interactable is cleared only when the fade ends, so IsShowing stays true for the
			// whole 0.2 s fade-out.
			_canvasGroup.DOFade(0f, 0.2f).OnComplete(() =>
			{
				_canvasGroup.interactable = false;
				_canvasGroup.blocksRaycasts = false;

				gameObject.SetActive(false);
			});
		}

		/// <summary>
		/// True from Show until the hide fade completes, because Construct, Show and Hide's
		/// callback are the only places that set this flag.
		/// </summary>
		public bool IsShowing()
		{
			return _canvasGroup.interactable;
		}


		/// <summary>
		/// The CanvasGroup is added at runtime and starts transparent and non-interactive. Each
		/// button gets its handler first and then a click-sound listener. The current texts are
		/// applied at once, and again on every localization change.
		/// </summary>
		[Inject]
		public void Construct(WindowManager windowManager, LocalizationSystem localizationSystem, SignalBus signalBus, IGameAnalyticsGroup gameAnalyticsGroup, StarManager starManager, ChestManager chestManager, FXDroppableItemManager fxDroppableItemManager, CoinManager coinManager, FXChestItemManager fxChestItemManager, ISaveManager saveManager, AnalyticsGlobalContext analyticsGlobalContext)
		{
			_analyticsGlobalContext = analyticsGlobalContext;
			_saveManager = saveManager;
			_chestManager = chestManager;
			_coinManager = coinManager;
			_gameAnalyticsGroup = gameAnalyticsGroup;
			_fxDroppableItemManager = fxDroppableItemManager;
			_fxChestItemManager = fxChestItemManager;
			_windowManager = windowManager;
			_localizationSystem = localizationSystem;
			_signalBus = signalBus;
			_starManager = starManager;
			_canvasGroup = gameObject.AddComponent<CanvasGroup>();
			_canvasGroup.alpha = 0f;
			_canvasGroup.interactable = false;
			_canvasGroup.blocksRaycasts = false;

			_windowManager.RegisterWindow(this);

			_openButton?.onClick.AddListener(OnOpenClick);
			_openButton?.onClick.AddListener(() =>
			{
				_signalBus.Fire(new Managers.AudioManager.Signals.UIAudioPlaySignal
				{
					AudioClip = Managers.AudioManager.Handlers.AudioUIHandler.EUIAudioClip.ButtonClick
				});
			});
			_getButton?.onClick.AddListener(OnGetClick);
			_getButton?.onClick.AddListener(() =>
			{
				_signalBus.Fire(new Managers.AudioManager.Signals.UIAudioPlaySignal
				{
					AudioClip = Managers.AudioManager.Handlers.AudioUIHandler.EUIAudioClip.ButtonClick
				});
			});
			_signalBus?.Subscribe<LocalizationChangedSignal>(OnLocalize);
			// Collected once here, so graphics added later are not faded by Show or Hide. The
			// search also includes this object's own components.
			_skeletonGraphics = transform.GetComponentsInChildren<SkeletonGraphic>();
			OnLocalize();
		}


		private void OnOpenClick()
		{
			_signalBus.Fire(new Managers.AudioManager.Signals.UIAudioPlaySignal
			{
				AudioClip = Managers.AudioManager.Handlers.AudioUIHandler.EUIAudioClip.ChestOpen
			});
			_chestAnimation.AnimationState.SetAnimation(0, "animation", false);
			// Queued with zero delay, so "idle" loops as soon as the open animation ends.
			_chestAnimation.AnimationState.AddAnimation(0, "idle", true, 0);
			// GetComponentsInChildren also returns the _slots object's own RectTransform, so it is
			// filtered out and only children give positions, in hierarchy order.
			if (_slotPositions == null)
				_slotPositions = _slots.GetComponentsInChildren<RectTransform>()
					.Where(x => x.gameObject != _slots).Select(x => x.position).ToArray();
			_openButton.gameObject.SetActive(false);
			// The callback reveals the get button once the item manager reports that its effect
			// has finished.
			_fxChestItemManager.SpawnItem(_chestAnimation.transform.position, _currentChestItems, _slotPositions,
				() => { _getButton.gameObject.SetActive(true); });
		}

		private void OnGetClick()
		{
			// Disabled first so a second click during the fade-out cannot apply the chest again;
			// Show re-enables it.
			_getButton.interactable = false;
			_chestManager.ApplyChest(_currentChestItems, ChestManager.EChestType.StarChest);
			_fxChestItemManager.Reset();

			_windowManager.Hide<ChestStarWindow>();
			// Adds up Count over the coin entries only; for example, coin entries of 50 and 25
			// give 75.
			var coinCount = _currentChestItems.Where(x => x.ItemType == ChestSetItemType.Coin).Sum(x => x.Count);
			if (coinCount > 0)
			{
				_signalBus.Fire(new Managers.AudioManager.Signals.UIAudioPlaySignal
				{
					AudioClip = Managers.AudioManager.Handlers.AudioUIHandler.EUIAudioClip.MenuGemFlying
				});

				_gameAnalyticsGroup.CurrencyForFree(coinCount, EBuyItemReason.ChestStar);
				
				// The drop starts at the get button; each time the effect calls back, the coin
				// manager is increased by 1.
				_fxDroppableItemManager.DropCoins(_getButton.transform.position, coinCount, () =>
				{
					_coinManager.Increase(1);
				});
			}
		}

		private void OnLocalize()
		{
			_openText.text = _localizationSystem._(_localKitPreffyx + "open");
			_getText.text = _localizationSystem._(_localKitPreffyx + "get");
		}

		/// <summary>
		/// Removes the button listeners and the localization subscription so that no later signal
		/// or click reaches a destroyed window.
		/// </summary>
		private void OnDestroy()
		{
			_openButton.onClick.RemoveAllListeners();
			_getButton.onClick.RemoveAllListeners();
			_signalBus?.Unsubscribe<LocalizationChangedSignal>(OnLocalize);
		}
	}
}
