/*
 * Moves one booster button through four display states. A booster stays locked until the saved
 * level reaches its unlock level. After that it is buyable when its count is zero or less, and
 * otherwise idle or selected. Construct wires the parts and the signals, and Initialize then loads
 * both icons asynchronously and sets the first state. Game state, level settings and booster count
 * signals each recompute the state. A click toggles selection or opens the premium market.
 * OnDestroy removes the listeners and subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.BoosterManager.Signals;
using Game.Managers.GameManager.Signals;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.UI.Interfaces;
using Game.UI.Windows;
using Game.UI.Windows.PremiumMarketWindow;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.BoosterSlot
{
    public partial class UIBoosterSlot : MonoBehaviour, IInitializable
    {
        private IBooster _booster;
        private Text _countBoosters;

        private SignalBus _signalBus;
        /// <summary>
        /// Keyed by fixed names, where "Count" maps to the image named CountBack. UpdateState hides
        /// every entry before a state shows its own.
        /// </summary>
        private Dictionary<string, Image> _images;

        private ISaveManager _saveManager;
        private Button _selectButton;
        private EState _state;

        private IUIIconLocator _uiIconLocator;
        private WindowManager _windowManager;
        private RectTransform _rectTransform;

        /// <summary>
        /// Set through SetCallback and run only when a click moves the slot from None to Select.
        /// </summary>
        private Action _additionalCallback;

        public void Initialize()
        {
            // Sprites arrive in callbacks, so an icon may be filled in after UpdateState has
            // already chosen which image is visible.
            _uiIconLocator.GetBoosterIconAsync(_booster, "", (x) => { _images["IconOn"].sprite = x; });
            _uiIconLocator.GetBoosterIconAsync(_booster, "Off", (x) => { _images["IconOff"].sprite = x; });
            UpdateState();
        }

        #region Inject

        [Inject]
        public void Construct(IBooster booster, Button selectButton, Text countBoosters, List<Image> iconImages,
            ISaveManager saveManager, SignalBus signalBus, IUIIconLocator uiIconLocator, WindowManager windowManager)
        {
            _windowManager = windowManager;
            _booster = booster;
            _selectButton = selectButton;
            _countBoosters = countBoosters;
            _saveManager = saveManager;
            _uiIconLocator = uiIconLocator;
            _signalBus = signalBus;

            // Find gives null for a name missing from the list, and any later SetActive on that
            // entry would throw.
            _images = new Dictionary<string, Image>
            {
                {"IconOn", iconImages.Find(x => x.name == "IconOn")},
                {"IconOff", iconImages.Find(x => x.name == "IconOff")},
                {"Lock", iconImages.Find(x => x.name == "Lock")},
                {"Buy", iconImages.Find(x => x.name == "Buy")},
                {"Arrow", iconImages.Find(x => x.name == "Arrow")},
                {"Count", iconImages.Find(x => x.name == "CountBack")}
            };

            _selectButton.onClick.AddListener(OnSelectClick);
            // This second listener plays the click sound on every press, whatever the state.
            _selectButton.onClick.AddListener(() =>
            {
                _signalBus.Fire(new UIAudioPlaySignal() {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
            });

            _signalBus?.Subscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus?.Subscribe<LevelSettingsInitializedSignal>(OnLevelSettingsInitialized);
            _signalBus?.Subscribe<BoosterCountChangedSignal>(OnBoosterCountChanged);

            _rectTransform = GetComponent<RectTransform>();
        }

        #endregion

        private void OnBoosterCountChanged()
        {
            UpdateState();
        }

        private void OnGameStateChanged(GameStateChangedSignal signal)
        {
            UpdateState();
        }

        public void OnSelectClick()
        {
            // Lock has no case, so clicking a locked slot only plays the sound. Example: with
            // count 3 in None, a click selects the booster, runs the callback and shows the arrow,
            // and a second click unselects it.
            switch (_state)
            {
                case EState.None:
                    _booster.Select();
                    _additionalCallback?.Invoke();
                    SelectState();
                    break;
                case EState.Select:
                    _booster.Unselect();
                    NoneState();
                    break;
                case EState.Buy:
                {
                    // State is recomputed after the market is requested, so it stays Buy unless
                    // the count is already positive.
                    _windowManager.Show<PremiumMarketWindow>(EPremiumMarketType.Boosters);
                    UpdateState();
                    break;
                }
            }
        }

        public void OnLevelSettingsInitialized()
        {
            UpdateState();
        }

        public Managers.BoosterManager.Interfaces.BoosterType GetBoosterType()
        {
            return _booster.BalanceSettings.Type;
        }

        public RectTransform GetRectTransform()
        {
            return _rectTransform;
        }

        public void SetCallback(Action callback)
        {
            _additionalCallback = callback;
        }

        #region State

        /// <summary>
        /// The lock check comes before the stock check. Example: level 4 with unlock level 5 gives
        /// Lock even with 2 boosters, and level 5 with count 0 gives Buy. Select is never produced
        /// here, so any signal shows a selected slot as None again.
        /// </summary>
        private void UpdateState()
        {
            foreach (var image in _images)
                image.Value.gameObject.SetActive(false);

            if (_saveManager.GetActiveStorage().GetCurrentLevel() < _booster.BalanceSettings.UnlockLevel)
            {
                LockState();
                return;
            }

            if (_booster.Settings.CountBooster > 0)
            {
                NoneState();
                return;
            }

            BuyState();
        }

        private void LockState()
        {
            _state = EState.Lock;
            _countBoosters.text = "";

            _images["IconOff"].gameObject.SetActive(true);
            _images["Lock"].gameObject.SetActive(true);
            _images["Arrow"].gameObject.SetActive(false);
        }

        /// <summary>
        /// Only a click in None leads here, so the icon and count stay as NoneState left them and
        /// the arrow is added.
        /// </summary>
        private void SelectState()
        {
            _state = EState.Select;
            _countBoosters.text = _booster.Settings.CountBooster.ToString();

            _images["IconOn"].gameObject.SetActive(true);
            _images["Count"].gameObject.SetActive(true);
            _images["Arrow"].gameObject.SetActive(true);
        }

        private void NoneState()
        {
            _state = EState.None;
            _countBoosters.text = _booster.Settings.CountBooster.ToString();

            _images["IconOn"].gameObject.SetActive(true);
            _images["Count"].gameObject.SetActive(true);
            _images["Arrow"].gameObject.SetActive(false);
        }

        /// <summary>
        /// The count text and badge are hidden because the count is zero or below.
        /// </summary>
        private void BuyState()
        {
            _state = EState.Buy;
            _countBoosters.text = "";

            _images["IconOn"].gameObject.SetActive(true);
            _images["Buy"].gameObject.SetActive(true);
            _images["Count"].gameObject.SetActive(false);
            _images["Arrow"].gameObject.SetActive(false);
        }

        #endregion

        /// <summary>
        /// RemoveAllListeners also drops the sound listener added in Construct.
        /// </summary>
        private void OnDestroy()
        {
            _selectButton?.onClick.RemoveAllListeners();
            _signalBus?.Unsubscribe<GameStateChangedSignal>(OnGameStateChanged);
            _signalBus?.Unsubscribe<LevelSettingsInitializedSignal>(OnLevelSettingsInitialized);
            _signalBus?.Unsubscribe<BoosterCountChangedSignal>(OnBoosterCountChanged);
        }

        #region DI

        /// <summary>
        /// Both factories have the same signature and share IMyFactory, so the container can bind
        /// them separately while UIBooster holds either in one field.
        /// </summary>
        public class Factory : PlaceholderFactory<IBooster, UIBoosterSlot>, IMyFactory
        {
        }

        public class FactoryFail : PlaceholderFactory<IBooster, UIBoosterSlot>, IMyFactory
        {
        }

        /// <summary>
        /// Lock and Buy come only from UpdateState, and Select comes only from a click.
        /// </summary>
        public enum EState
        {
            Lock,
            None,
            Select,
            Buy
        }

        #endregion
    }
}
