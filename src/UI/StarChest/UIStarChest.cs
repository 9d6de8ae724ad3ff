/*
 * Drives the menu's star chest widget, which shows collected stars against the maximum, a fill
 * image, and either an open button or an info popup button. Construct wires the signals and
 * buttons. Initialize runs the first UpdateState and sets _initialized; only after that do
 * game-state changes to Menu or MenuTutorial refresh it, while StarsUpdatedSignal refreshes it at
 * any time. UpdateState reads the star counts and two save flags. When the first-star flag is
 * unset, or a collect-star event is pending, it first shows count - 1, then flies a star effect
 * from screen centre into the chest, clears the flags and shows the real count. SetParent and
 * ResetObject let a tutorial lift the widget under another parent and then put it back.
 */
using System;
using DG.Tweening;
using Game.Effects.FXWinStar;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.SaveManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.StarManager;
using Game.Managers.StarManager.Signals;
using Game.Systems.AnalyticsSystem;
using Game.Systems.LocalizationSystem;
using Game.UI.Buttons;
using Game.UI.Interfaces;
using Game.UI.LevelChest;
using Game.UI.SubCanvas;
using Game.UI.Windows;
using Game.UI.Windows.ChestStarWindow;
using Game.UI.Windows.GenericPopupWindow;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.UI.StarChest
{
    public class UIStarChest : MonoBehaviour, Windows.MenuTutorialWindow.ITutorialObject, IInitializable
    {
        private FXWinStarManager _fxWinStarManager;

        private IUIIconLocator _iconLocator;
        /// <summary>
        /// Set by Initialize; until then OnGameStateChanged ignores state changes.
        /// </summary>
        private bool _initialized;
        private UIPreviousLevelButton _levelButton;
        /// <summary>
        /// Resolved only when MoveToTop first reads Value.
        /// </summary>
        private LazyInject<UILevelChest> _levelChest;
        private LocalizationSystem _localizationSystem;
        /// <summary>
        /// _oldParent, _oldPosition and _oldScale are written by SetParent and read back by
        /// ResetObject.
        /// </summary>
        private Transform _oldParent;
        private Vector3 _oldPosition;
        private Vector3 _oldScale;
        private RectTransform _rectTransform;
        private ISaveManager _saveManager;
        private SignalBus _signalBus;
        private StarManager _starManager;
        private WindowManager _windowManager;
        public Image Close;
        public Text Count;
        public Image Fill;
        public GameObject Light;
        public GameObject Open;
        public Button OpenButton;
        public Button PopupButton;
        public Image Raycast;

        /// <summary>
        /// Called by Zenject through IInitializable, because the installer binds this type's
        /// interfaces.
        /// </summary>
        public void Initialize()
        {
            UpdateState();
            _initialized = true;
        }

        /// <summary>
        /// Puts the widget back where the last SetParent found it, then refreshes the display; it
        /// relies on SetParent having run first.
        /// </summary>
        public void ResetObject()
        {
            _rectTransform.SetParent(_oldParent);
            _rectTransform.localScale = _oldScale;
            _rectTransform.anchoredPosition = _oldPosition;
            UpdateState();
        }

        /// <summary>
        /// RectTransform.SetParent keeps the world placement by default, which changes local scale
        /// and position. Re-applying the saved values keeps the widget's local layout under the new
        /// parent instead.
        /// </summary>
        public void SetParent(Transform parent)
        {
            _oldScale = _rectTransform.localScale;
            _oldPosition = _rectTransform.anchoredPosition;
            _oldParent = _rectTransform.parent;
            _rectTransform.SetParent(parent);
            _rectTransform.localScale = _oldScale;
            _rectTransform.anchoredPosition = _oldPosition;
        }

        public RectTransform GetRectTransform()
        {
            return _rectTransform;
        }

        /// <summary>
        /// Zenject injection entry point. OpenButton gets two listeners: one opens the chest window
        /// and the other plays a click sound.
        /// </summary>
        [Inject]
        public void Construct(StarManager starManager, SignalBus signalBus, WindowManager windowManager,
            LocalizationSystem localizationSystem, ISaveManager saveManager, UIPreviousLevelButton levelButton,
            FXWinStarManager fxWinStarManager, IUIIconLocator iconLocator, LazyInject<UILevelChest> levelChest)
        {
            _levelChest = levelChest;

            _iconLocator = iconLocator;
            _fxWinStarManager = fxWinStarManager;
            _signalBus = signalBus;
            _starManager = starManager;
            _saveManager = saveManager;
            _levelButton = levelButton;
            _localizationSystem = localizationSystem;
            _windowManager = windowManager;
            _signalBus.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus.Subscribe<StarsUpdatedSignal>(UpdateState);
            PopupButton.onClick.AddListener(OnPopupClick);
            OpenButton.onClick.AddListener(OnOpenClick);
            OpenButton.onClick.AddListener(() => _signalBus.Fire(new UIAudioPlaySignal
            {
                AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
            }));
            _rectTransform = GetComponent<RectTransform>();
        }

        private void OnPopupClick()
        {
            // The icon loads asynchronously, so the popup appears only when the callback runs.
            // "10" is passed as a format argument to the message text.
            _iconLocator.GetIconToStringAsync("PopupStarChest", x =>
            {
                _windowManager.Show<GenericPopupWindow>(new GenericPopupWindowParams
                {
                    HeaderText = _localizationSystem._("ui.popup.star_chest.header"),
                    MessageText = _localizationSystem._("ui.popup.star_chest.text", "10"),
                    OkText = _localizationSystem._("ui.button.ok"),
                    Sprite = x,
                    ScreenType = EScreenType.ChestStarPopup
                });
            });
        }

        private void OnOpenClick()
        {
            // Finishes any running tweens on the button before hiding it, so no tween is left
            // acting on a hidden object.
            _windowManager.Show<ChestStarWindow>();
            OpenButton.transform.DOComplete();
            OpenButton.gameObject.SetActive(false);
        }

        private void OnGameStateChanged(GameStateChangedSignal obj)
        {
            // Refreshes only after Initialize, and only when the menu or menu tutorial is entered.
            if (_initialized)
                if (obj.NewGameState == GameState.Menu || obj.NewGameState == GameState.MenuTutorial)
                    UpdateState();
        }

        /// <summary>
        /// Three branches share the same display rule: "full" means the shown count is at least
        /// maxCount. The first branch runs when the first-star flag is unset or there is no active
        /// storage. The second runs when the flag is set and no collect event is pending. The third
        /// runs when a collect event is pending.
        /// </summary>
        private void UpdateState()
        {
            int count = _starManager.GetCount();
            int maxCount = _starManager.GetMaxCount();
            // With no active storage, the null-coalescing treats the flag as unset and takes the
            // first branch.
            if (!(_saveManager.GetActiveStorage()?.GetFirstStarEvent() ?? false))
            {
                // With no stars yet, the chest stays hidden and no animation runs.
                if (count == 0)
                {
                    gameObject.SetActive(false);
                }
                else
                {
                    gameObject.SetActive(true);
                    // Shows the count before the arriving star. For example, with count 3 and max
                    // 10 it shows "2/10" with fill 0.2, and the popup button and Close are
                    // visible.
                    Count.text = $"{count - 1}/{maxCount}";
                    OpenButton.gameObject.SetActive(count - 1 >= maxCount);
                    Open.gameObject.SetActive(count - 1 >= maxCount);
                    PopupButton.gameObject.SetActive(count - 1 < maxCount);
                    Close.gameObject.SetActive(count - 1 < maxCount);
                    Raycast.gameObject.SetActive(count - 1 >= maxCount);
                    Light.SetActive(count - 1 >= maxCount);
                    Fill.fillAmount = (float) (count - 1) / maxCount;
                    // After a 0.1 s delay, a star effect is spawned at screen centre. b captures
                    // the chest's world position at that moment as the flight target.
                    DOTween.Sequence().AppendInterval(0.1f)
                        .AppendCallback(() =>
                    {
                        var droppable =
                            _fxWinStarManager.SpawnCustom(new Vector3(Screen.width / 2f, Screen.height / 2f));
                        var b = gameObject.transform.position;
                        // The scale goes to 0.5 instantly, grows to 3 over 0.6 s and shrinks to 1
                        // over 0.6 s, ending at 1.2 s. The 1 s CatmullRom path is inserted at 0.2
                        // s, so it also ends at 1.2 s. It arcs up and right, then over the
                        // midpoint, and lands on b.
                        DOTween.Sequence()
                                .Append(droppable.transform.DOScale(Vector3.one * 0.5f, 0))
                                .Append(droppable.transform.DOScale(Vector3.one * 3, 0.6f))
                                .Append(droppable.transform.DOScale(Vector3.one, 0.6f))
                                .Insert(0.2f, droppable.transform
                                    .DOPath(new[]
                                    {
                                        droppable.transform.position,
                                        (droppable.transform.position + Vector3.up * Screen.height / 4f +
                                         Vector3.right * Screen.height / 8),
                                        (droppable.transform.position + b) / 2 +
                                        Vector3.up * Screen.height / 4,
                                        b
                                    }, 1, PathType.CatmullRom, PathMode.Ignore))
                        .OnComplete(() =>
                        {
                            // The collect flag is cleared and the first-star flag is set, so later
                            // calls take the second branch, unless a new collect event is pending,
                            // which sends them to the third.
                            _saveManager.GetActiveStorage().SetCollectStarEvent(false);
                            _saveManager.GetActiveStorage().SetFirstStarEvent();
                            _fxWinStarManager.CustomDespawn(droppable);

                            // The real count is applied only after the star lands. If the chest is
                            // now full, it moves above the level chest, its text switches to the
                            // localized open label and the chest-available sound plays. The Close
                            // image then gets a 1 s punch rotation.
                            DOTween.Sequence().AppendCallback(() =>
                                {
                                    gameObject.SetActive(true);
                                    Count.text = $"{count}/{maxCount}";
                                    OpenButton.gameObject.SetActive(count >= maxCount);
                                    PopupButton.gameObject.SetActive(count < maxCount);
                                    Open.gameObject.SetActive(count >= maxCount);
                                    Close.gameObject.SetActive(count < maxCount);
                                    Raycast.gameObject.SetActive(count >= maxCount);
                                    Light.SetActive(count >= maxCount);
                                    Fill.fillAmount = (float)count / maxCount;
                                    if (count >= maxCount)
                                    {
                                        MoveToTop();
                                        Count.text = _localizationSystem._("ui.window.chest.open");
                                        _signalBus.Fire(new UIAudioPlaySignal
                                        {
                                            AudioClip = AudioUIHandler.EUIAudioClip.ChestAviable
                                        });
                                    }
                                })
                                .Append(Close.transform.DOPunchRotation(Vector3.forward * 10, 1, 10, 1));
                        });
                    });
                    
                }
            }
            else
            {
                // Shows the real count directly, with no animation. For example, with count 10 and
                // max 10, OpenButton, Open, Raycast and Light turn on, Popup and Close turn off,
                // and the fill is 1.
                if (!_saveManager.GetActiveStorage().GetCollectStarEvent())
                {
                    gameObject.SetActive(true);
                    Count.text = $"{count}/{maxCount}";
                    OpenButton.gameObject.SetActive(count >= maxCount);
                    PopupButton.gameObject.SetActive(count < maxCount);
                    Open.gameObject.SetActive(count >= maxCount);
                    Close.gameObject.SetActive(count < maxCount);
                    Raycast.gameObject.SetActive(count >= maxCount);
                    Light.SetActive(count >= maxCount);
                    Fill.fillAmount = (float) count / maxCount;
                    if (count >= maxCount)
                    {
                        MoveToTop();
                        Count.text = _localizationSystem._("ui.window.chest.open");
                        _signalBus.Fire(new UIAudioPlaySignal
                        {
                            AudioClip = AudioUIHandler.EUIAudioClip.ChestAviable
                        });
                    }
                }
                else
                {
                    // Same flight animation as the first branch, but its completion only clears
                    // the collect flag, since the first-star flag is already set.
                    gameObject.SetActive(true);
                    Count.text = $"{count-1}/{maxCount}";
                    OpenButton.gameObject.SetActive(count - 1 >= maxCount);
                    Open.gameObject.SetActive(count - 1 >= maxCount);
                    PopupButton.gameObject.SetActive(count - 1 < maxCount);
                    Close.gameObject.SetActive(count - 1 < maxCount);
                    Raycast.gameObject.SetActive(count - 1 >= maxCount);
                    Light.SetActive(count - 1 >= maxCount);
                    Fill.fillAmount = (float)(count - 1) / maxCount;
                    DOTween.Sequence().AppendInterval(0.1f)
                        .AppendCallback(() =>
                        {
                            var droppable =
                            _fxWinStarManager.SpawnCustom(new Vector3(Screen.width / 2f, Screen.height / 2f));
                            var b = gameObject.transform.position;
                            DOTween.Sequence()
                                .Append(droppable.transform.DOScale(Vector3.one * 0.5f, 0))
                                .Append(droppable.transform.DOScale(Vector3.one * 3, 0.6f))
                                .Append(droppable.transform.DOScale(Vector3.one, 0.6f))
                                .Insert(0.2f, droppable.transform
                                    .DOPath(new[]
                                    {
                                        droppable.transform.position,
                                        (droppable.transform.position + Vector3.up * Screen.height / 4f +
                                         Vector3.right * Screen.height / 8),
                                        (droppable.transform.position + b) / 2 +
                                        Vector3.up * Screen.height / 4,
                                        b
                                    }, 1, PathType.CatmullRom, PathMode.Ignore))
                                .OnComplete(() =>
                                {
                                    _saveManager.GetActiveStorage().SetCollectStarEvent(false);
                                    _fxWinStarManager.CustomDespawn(droppable);
                                    DOTween.Sequence().AppendCallback(() =>
                                        {
                                            gameObject.SetActive(true);
                                            Count.text = $"{count}/{maxCount}";
                                            OpenButton.gameObject.SetActive(count >= maxCount);
                                            PopupButton.gameObject.SetActive(count < maxCount);
                                            Open.gameObject.SetActive(count >= maxCount);
                                            Close.gameObject.SetActive(count < maxCount);
                                            Raycast.gameObject.SetActive(count >= maxCount);
                                            Light.SetActive(count >= maxCount);
                                            Fill.fillAmount = (float)count / maxCount;
                                            if (count >= maxCount)
                                            {
                                                MoveToTop();
                                                Count.text = _localizationSystem._("ui.window.chest.open");
                                                _signalBus.Fire(new UIAudioPlaySignal
                                                {
                                                    AudioClip = AudioUIHandler.EUIAudioClip.ChestAviable
                                                });
                                            }
                                        })
                                        .Append(Close.transform.DOPunchRotation(Vector3.forward * 10, 1, 10, 1));
                                });
                        });
                }
            }
        }

        /// <summary>
        /// Puts this widget right after the level chest among its siblings, so it draws on top of
        /// it. Unity's bool conversion skips this when the level chest is null or destroyed.
        /// </summary>
        private void MoveToTop()
        {
            if (_levelChest.Value)
            {
                GetRectTransform().SetSiblingIndex(_levelChest.Value.GetRectTransform().GetSiblingIndex() + 1);
            }
        }

        private void OnDestroy()
        {
            // The null-conditional covers the case where Construct never ran, and TryUnsubscribe
            // tolerates a missing subscription. Only OpenButton's listeners are removed.
            _signalBus?.TryUnsubscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus?.TryUnsubscribe<StarsUpdatedSignal>(UpdateState);
            OpenButton.onClick.RemoveAllListeners();
        }
    }
}
