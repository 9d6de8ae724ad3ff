/*
 * A menu chest that opens once per interval of completed levels, with the interval taken from the
 * chest manager. UpdateState shows it ready to open when the completed count sits one below the
 * next interval boundary and that count has not been opened yet. Otherwise it shows closed with
 * the level still needed, and with no completed levels it hides. Opening shows the chest window,
 * records the count in the save and repaints. Repaints happen on Initialize, on entering the Menu
 * state and on every LevelSettingsUpdatedSignal; SetParent and ResetObject move the chest out and
 * back for the tutorial.
 */
using System.Linq;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.ChestManager;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.LevelCompletedManager;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.AnalyticsSystem;
using Game.Systems.LocalizationSystem;
using Game.UI.Interfaces;
using Game.UI.StarChest;
using Game.UI.Windows;
using Game.UI.Windows.ChestLevelWindow;
using Game.UI.Windows.GenericPopupWindow;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.LevelChest
{
  public class UILevelChest : MonoBehaviour, Windows.MenuTutorialWindow.ITutorialObject, IInitializable
  {
    public Image        Close;
    public Text         Count;
    public GameObject   Light;
    public GameObject   Open;
    public Button       OpenButton;
    public Button       PopupButton;
    public Image        Raycast;
    private ChestManager          _chestManager;
    private IUIIconLocator        _iconLocator;
    /// <summary>
    /// Set after the first repaint, so Menu state changes before Initialize are ignored.
    /// </summary>
    private bool                  _initialized;
    private LevelCompletedManager _levelCompletedManager;
    private LocalizationSystem _localizationSystem;
    /// <summary>
    /// Parent, scale and position from before the last SetParent, restored by ResetObject.
    /// </summary>
    private Transform          _oldParent;
    private Vector3            _oldPosition;
    private Vector3            _oldScale;
    private RectTransform      _rectTransform;
    private ISaveManager       _saveManager;
    private SignalBus          _signalBus;
    /// <summary>
    /// Resolved on first use in MoveToTop.
    /// </summary>
    private LazyInject<UIStarChest> _starChest;
    private WindowManager      _windowManager;
    private string             _profileName;

    public void Initialize()
    {
      UpdateState();
      _initialized = true;
    }

    public void ResetObject()
    {
      _rectTransform.SetParent(_oldParent);
      _rectTransform.localScale     = _oldScale;
      _rectTransform.anchoredPosition = _oldPosition;
      UpdateState();
    }

    public void SetParent(Transform parent)
    {
      // Saves only when the parent actually changes, so a repeated call does not overwrite the
      // original placement with the temporary one.
      if (_rectTransform.parent != parent)
      {
        _oldScale         = _rectTransform.localScale;
        _oldPosition      = _rectTransform.anchoredPosition;
        _oldParent        = _rectTransform.parent;
        _rectTransform.SetParent(parent);
        // Reapplies the local scale and anchored position, because reparenting alone keeps the
        // world placement and changes these values.
        _rectTransform.localScale     = _oldScale;
        _rectTransform.anchoredPosition = _oldPosition;
      }
    }

    public RectTransform GetRectTransform()
    {
      return _rectTransform;
    }

    [Inject]
    public void Construct(ChestManager chestManager, SignalBus signalBus, WindowManager windowManager, LocalizationSystem localizationSystem, ISaveManager saveManager, LevelCompletedManager levelCompletedManager, IUIIconLocator iconLocator, LazyInject<UIStarChest> starChest)
    {
      _starChest                                                                            =  starChest;
      _iconLocator                                                                          =  iconLocator;
      _signalBus                                                                            =  signalBus;
      _chestManager                                                                         =  chestManager;
      _windowManager                                                                        =  windowManager;
      _localizationSystem                                                                   =  localizationSystem;
      _levelCompletedManager                                                                =  levelCompletedManager;
      _saveManager                                                                          =  saveManager;
      _windowManager                                                                        =  windowManager;
      _signalBus.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
      // Subscribed with the parameterless UpdateState, so any announced level triggers a repaint.
      _signalBus.Subscribe<LevelSettingsUpdatedSignal>(UpdateState);
      PopupButton.onClick.AddListener(OnPopupClick);
      OpenButton.onClick.AddListener(OnOpenClick);
      OpenButton.onClick.AddListener(() => { _signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick }); });
      _rectTransform = GetComponent<RectTransform>();
      
      _profileName = _saveManager.GetActiveStorageReference().DisplayName;
    }

    private void OnPopupClick()
    {
      int completeCount = _levelCompletedManager.GetLevelCompletedCount(_profileName);
      int chestCount    = _chestManager.GetLevelCompleteCount();
      // Target level for the next chest: with an interval of 5, 3 completed gives 5, 4 gives 4 / 5
      // * 5 + 5 = 5, and 5 gives 10. The interval must be positive; with zero the division throws.
      int targetLevel   = completeCount < chestCount - 1 ? chestCount : completeCount / chestCount * chestCount + chestCount;
      // When the chest for this count is already opened, the target moves a full interval ahead.
      if (_saveManager.GetActiveStorage().GetLevelOpenChestList().Contains(completeCount))
        targetLevel += chestCount;
      // The popup opens only once its icon loads, with targetLevel captured for the message.
      _iconLocator.GetIconToStringAsync("PopupLevelChest", sprite => { _windowManager.Show<GenericPopupWindow>(new GenericPopupWindowParams { HeaderText = _localizationSystem._("ui.popup.level_chest.header"), MessageText = _localizationSystem._("ui.popup.level_chest.text", targetLevel
          .ToString()), OkText                                                                                                                                                                                                   = _localizationSystem._("ui.button.ok"), Sprite = sprite, ScreenType = EScreenType.ChestLevelPopup }); });
    }

    private void OnOpenClick()
    {
      _windowManager.Show<ChestLevelWindow>();
      OpenButton.gameObject.SetActive(false);
      // Records the completed count whose chest was opened. UpdateState compares this list with
      // the completed count, so the chest stays closed until the next interval.
      _saveManager.GetActiveStorage().SetLevelOpenChest(_levelCompletedManager.GetLevelCompletedCount(_profileName));
      UpdateState();
    }

    private void OnGameStateChanged(GameStateChangedSignal obj)
    {
      if (_initialized && obj.NewGameState == GameState.Menu)
        UpdateState();
    }

    private void UpdateState()
    {
      int completeCount = _levelCompletedManager.GetLevelCompletedCount(_profileName);

      // With no completed levels the chest hides; a later repaint with progress shows it again.
      if (completeCount == 0)
      {
        gameObject.SetActive(false);
        return;
      }

      if (completeCount > 0)
      {
        int chestCount  = _chestManager.GetLevelCompleteCount();
        int targetLevel = completeCount < chestCount - 1 ? chestCount : completeCount / chestCount * chestCount + chestCount;

        // Ready when the count is one below the target: with an interval of 5, counts 4, 9 and 14
        // qualify unless they are already in the opened list.
        if (targetLevel - 1 == completeCount && !_saveManager.GetActiveStorage().GetLevelOpenChestList().Contains(completeCount))
        {
          gameObject.SetActive(true);
          Count.text = _localizationSystem._("ui.window.chest.get");
          OpenButton.gameObject.SetActive(true);
          PopupButton.gameObject.SetActive(false);
          Open.gameObject.SetActive(true);
          Close.gameObject.SetActive(false);
          Raycast.gameObject.SetActive(true);
          Light.SetActive(true);
          // The availability sound plays on every repaint that lands here, not just the first.
          _signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ChestAviable });
          MoveToTop();
        }
        else
        {
          if (_saveManager.GetActiveStorage().GetLevelOpenChestList().Contains(completeCount))
          {
            // Already opened at this count, so point to the next interval: for example, 4 opened
            // shows 10.
            targetLevel += chestCount;
          }
          gameObject.SetActive(true);
          Count.text           = _localizationSystem._("ui.window.chest.needlevel", targetLevel.ToString());
          OpenButton.gameObject.SetActive(false);
          PopupButton.gameObject.SetActive(true);
          Open.gameObject.SetActive(false);
          Close.gameObject.SetActive(true);
          Raycast.gameObject.SetActive(false);
          Light.SetActive(false);
        }
      }
    }

    private void MoveToTop()
    {
      if (_starChest.Value)
      {
        // Places the chest right after the star chest among its siblings, so it draws above it;
        // Unity's object check skips this when the star chest is missing or destroyed.
        GetRectTransform().SetSiblingIndex(_starChest.Value.GetRectTransform().GetSiblingIndex() + 1);
      }
    }

    private void OnDestroy()
    {
      // The null checks cover Construct never having run, and TryUnsubscribe tolerates missing
      // subscriptions.
      _signalBus?.TryUnsubscribe<GameStateChangedSignal>(OnGameStateChanged);
      _signalBus?.TryUnsubscribe<LevelSettingsUpdatedSignal>(UpdateState);
    }
  }
}
