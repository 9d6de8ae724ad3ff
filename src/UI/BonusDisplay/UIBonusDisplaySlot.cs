/*
 * Drives one bonus slot in the UI. It picks a visual state for a single bonus from the player's
 * level, the bonus count, its remaining time and an availability check, then shows the matching
 * child images. Dependencies arrive through the injected Construct, which also wires the buttons
 * and signal subscriptions; Initialize then sets the first state and loads the three icon sprites
 * asynchronously. Most incoming signals rerun UpdateState, which clears every image and calls one
 * of the state methods, each of which records its state in _state. A click is then handled by what
 * _state holds: it fires start, cancel or audio signals, or opens the premium market. OnDestroy
 * removes the listeners and subscriptions.
 */
namespace Game.UI.BonusDisplay
{
    using System;
    using UnityEngine;
    using Zenject;
    using UnityEngine.UI;
    using System.Collections.Generic;

    using Game.UI.Interfaces;
    using Game.UI.Windows;
    using Game.Managers.GameManager;
    using Game.Managers.BonusManager;
    using Game.Managers.SaveManager;
    using Game.Managers.AudioManager;
    using Game.Effects.FXBonusSlot;
    using Game.Managers.BonusManager.Signals;
    using Game.Managers.ResourceManager;
    using Game.Managers.GameManager.Signals;
    using Game.Managers.PathFinding.Signals;
    using Game.Entities.Worker.Signals;
    using Game.Managers.BonusManager.Interfaces;
    using Game.Managers.AudioManager.Signals;
    using Game.Managers.AudioManager.Handlers;
    using Game.UI.Windows.PremiumMarketWindow;
    using Game.Managers.SaveManager.Interfaces;

    public class UIBonusDisplaySlot : MonoBehaviour, IInitializable
    {
        #region Framework Methods 

        public void Initialize()
        {
            // The state is set before the icons arrive, so the right images are already active or
            // hidden while the sprites load.
            this.UpdateState();

            // Each callback checks its image for null, because Construct stores the result of a
            // List.Find by name, which yields null when no child image has that name.
            this._uiIconLocator.GetBonusIconAsync(this._bonus, "On", (Sprite sprite) =>
            {
                if (this._images["IconOn"] != null)
                {
                    this._images["IconOn"].sprite = sprite;
                }
            });

            this._uiIconLocator.GetBonusIconAsync(this._bonus, "Off", (Sprite sprite) =>
            {
                if (this._images["IconOff"] != null)
                {
                    this._images["IconOff"].sprite = sprite;
                }
            });

            this._uiIconLocator.GetBonusIconAsync(this._bonus, "Active", (Sprite sprite) =>
            {
                if (this._images["IconActive"] != null)
                {
                    this._images["IconActive"].sprite = sprite;
                }
            });
        }

        /// <summary>
        /// Zenject calls this with the slot's dependencies; the images, text and buttons come from
        /// the bindings in UIBonusDisplaySlotInstaller. Buttons are picked by GameObject name, so
        /// the order of the injected lists does not matter. All four buttons route to
        /// OnSelectClick, whose action depends on _state.
        /// </summary>
        [Inject]
        public void Construct(
            IUIIconLocator uiIconLocator,
            IBonus bonus,
            ISaveManager saveManager,
            List<Image> iconImages,
            Text text,
            List<Button> buttons,
            SignalBus signalBus,
            WindowManager windowManager,
            GameManager gameManager,
            FXBonusSlotManager fxBonusSlotManager,
            BonusAviabilityHandler aviabilityHandler)
        {
            _aviabilityHandler = aviabilityHandler;
            _uiIconLocator = uiIconLocator;
            _windowManager = windowManager;
            _bonus = bonus;
            _countBoosters = text;
            _saveManager = saveManager;
            _selectButton = buttons.Find(x => x.name == "IconOn");
            _selectButton1 = buttons.Find(x => x.name == "IconOff");
            _selectButton2 = buttons.Find(x => x.name == "RaycastTarget");
            _buyButton = buttons.Find(x => x.name == "BuyContent");
            _signalBus = signalBus;
            _gameManager = gameManager;
            _fxBonusSlotManager = fxBonusSlotManager;

            // Keys are the names the state methods look up, except "Buy", which holds the image
            // named BuyContent.
            _images = new Dictionary<string, Image>()
            {
                { "IconOn", iconImages.Find(x => x.name == "IconOn") },
                { "IconOff", iconImages.Find(x => x.name == "IconOff") },
                { "IconActive", iconImages.Find(x => x.name == "IconActive") },
                { "CountContent", iconImages.Find(x => x.name == "CountContent") },
                { "Lock", iconImages.Find(x => x.name == "Lock") },
                { "Buy", iconImages.Find(x => x.name == "BuyContent") },
                { "Timer", iconImages.Find(x => x.name == "Timer") },
                { "TimerContent" , iconImages.Find(x => x.name == "TimerContent") }
            };

            _selectButton.onClick.AddListener(OnSelectClick);
            _selectButton1.onClick.AddListener(OnSelectClick);
            _selectButton2.onClick.AddListener(OnSelectClick);
            _buyButton.onClick.AddListener(OnSelectClick);
            // Both cancel and stop signals go to OnStopBonus. The other signals rerun UpdateState,
            // directly or through OnBonusCountChanged, so the slot follows level, count, timer and
            // game-state changes.
            _signalBus?.Subscribe<CancelBonusSignal>(OnStopBonus);
            _signalBus?.Subscribe<StopBonusSignal>(OnStopBonus);
            _signalBus?.Subscribe<UpdateBonusSignal>(UpdateState);
            _signalBus?.Subscribe<BonusCountChangedSignal>(OnBonusCountChanged);
            _signalBus?.Subscribe<ResourceChangedSignal>(UpdateState);
            _signalBus?.Subscribe<PathChangedSignal>(UpdateState);
            _signalBus?.Subscribe<GameStateChangedSignal>(UpdateState);
        }

        /// <summary>
        /// The timer fill follows the bonus's remaining time each frame only while applying. Other
        /// states leave it as their state method set it, which is zero for None, Buy and
        /// Unaviability.
        /// </summary>
        private void Update()
        {
            if (_state == EState.Applying)
            {
                _images["Timer"].fillAmount = _bonus.GetNormalLastTime();
            }
        }

        private void OnBonusCountChanged()
        {
            UpdateState();
        }

        /// <summary>
        /// Clicks after game over or victory are ignored. Otherwise WorkerDropedSignal is fired
        /// first, in every state; Lock has no case of its own, so in Lock nothing else happens.
        /// </summary>
        public void OnSelectClick()
        {
            GameState currentGmaeState = _gameManager.GetCurrentState();

            if (currentGmaeState == GameState.GameOver || currentGmaeState == GameState.Victory)
            {
                return;
            }

            _signalBus.Fire(new WorkerDropedSignal());
            
            switch (_state)
            {
                case EState.Applying:
                    // Only these two types can be cancelled by clicking again. Clicking any other
                    // applying bonus changes nothing beyond the worker signal above.
                    if (_bonus.Settings.Type == BonusType.MultifunctionalHammer || _bonus.Settings.Type == BonusType.CancelTask)
                    {
                        _signalBus.Fire(new CancelBonusSignal()
                        {
                            BonusType = _bonus.Settings.Type
                        });

                        _signalBus.Fire(new UIAudioPlaySignal()
                        {
                            AudioClip = AudioUIHandler.EUIAudioClip.BonusCancel
                        });
                    }

                    break;

                case EState.None:
                    // The slot switches to the applying visuals itself before StartBonusSignal
                    // goes out, so it looks active without waiting for another signal to rerun
                    // UpdateState.
                    DisableAll();

                    ApplyState();

                    _signalBus.Fire(new StartBonusSignal()
                    {
                        BonusType = _bonus.Settings.Type
                    });

                    _signalBus.Fire(new UIAudioPlaySignal()
                    {
                        AudioClip = AudioUIHandler.EUIAudioClip.BonusClick
                    });
                    break;

                case EState.Buy:
                    _windowManager.Show<PremiumMarketWindow>(EPremiumMarketType.Boosters);

                    _signalBus.Fire(new UIAudioPlaySignal()
                    {
                        AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                    });

                    // Refreshes right after opening the market; any later change in count reaches
                    // the slot only through the subscribed signals.
                    this.UpdateState();
                    break;

                case EState.Unaviability:
                    _signalBus.Fire(new UIAudioPlaySignal()
                    {
                        AudioClip = AudioUIHandler.EUIAudioClip.BonusCancel
                    });
                    break;
            }
        }

        /// <summary>
        /// Ignores signals for other bonus types. For its own type it recomputes the state and
        /// hides the slot effect, even for CancelTask, which the state methods never show or hide.
        /// </summary>
        public void OnStopBonus(StopBonusSignal type)
        {
            if (_bonus.Settings.Type == type.BonusType)
            {
                this.UpdateState();
                _fxBonusSlotManager.Hide(this);
            }
        }

        public BonusType GetBonusType()
        {
            return _bonus.Settings.Type;
        }

        /// <summary>
        /// Hides every image in the dictionary, so each state method only has to turn on the images
        /// it needs.
        /// </summary>
        private void DisableAll()
        {
            foreach (KeyValuePair<string, Image> item in _images)
            {
                item.Value.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The checks run in a fixed order: level lock, then count, then remaining time, then
        /// availability. For example, at level 3 with UnlockLevel 5 the slot is Lock whatever the
        /// count. At level 6 with CountBonus 2 and GetLastTime() 0 it is None if the handler allows
        /// the bonus, and Unaviability otherwise; with time left it is Applying. A count of 0 gives
        /// Buy even while time remains, because the count is tested before the timer.
        /// </summary>
        private void UpdateState()
        {
            this.DisableAll();

            if (_saveManager.GetActiveStorage().GetCurrentLevel() < _bonus.BalanceSettings.UnlockLevel)
            {
                this.LockState();

                return;
            }

            if (_bonus.Settings.CountBonus > 0)
            {
                if (_bonus.GetLastTime() <= 0)
                {
                    if (_aviabilityHandler.IsAviabilityBonus(_bonus.Settings.Type))
                    {
                        this.NoneState();

                        return;
                    }

                    this.UnaviabilityState();

                    return;
                }

                this.ApplyState();

                return;
            }

            this.BuyState();
        }

        private void LockState()
        {
            _state = EState.Lock;

            _images["IconOff"].gameObject.SetActive(true);
            _images["Lock"].gameObject.SetActive(true);

            // CancelTask is left out of every effect call in the state methods.
            if (_bonus.Settings.Type != BonusType.CancelTask)
            {
                _fxBonusSlotManager.Hide(this);
            }
        }

        private void ApplyState()
        {
            _state = EState.Applying;

            // The timer holder is hidden for MultifunctionalHammer and CancelTask while the fill
            // image stays on. The count holder is hidden only for CancelTask.
            _images["TimerContent"].gameObject.SetActive(_bonus.Settings.Type != BonusType.MultifunctionalHammer && _bonus.Settings.Type != BonusType.CancelTask);
            _images["Timer"].gameObject.SetActive(true);
            _images["IconActive"].gameObject.SetActive(true);
            _images["CountContent"].gameObject.SetActive(_bonus.Settings.Type != BonusType.CancelTask);
            _images["Timer"].fillAmount = _bonus.GetNormalLastTime();

            if (_bonus.Settings.Type != BonusType.CancelTask)
            {
                _fxBonusSlotManager.Show(this);
            }
        }

        private void NoneState()
        {
            _state = EState.None;

            _images["CountContent"].gameObject.SetActive(_bonus.Settings.Type != BonusType.CancelTask);
            _images["IconOn"].gameObject.SetActive(true);
            // The count text is written only in None and Unaviability; Lock, Applying and Buy
            // leave whatever it already held.
            _countBoosters.text = _bonus.Settings.CountBonus.ToString();
            _images["Timer"].fillAmount = 0;

            if (_bonus.Settings.Type != BonusType.CancelTask)
            {
                _fxBonusSlotManager.Hide(this);
            }
        }

        private void BuyState()
        {
            _state = EState.Buy;

            _images["Timer"].fillAmount = 0;
            _images["IconOff"].gameObject.SetActive(true);
            _images["Buy"].gameObject.SetActive(true);

            if (_bonus.Settings.Type != BonusType.CancelTask)
            {
                _fxBonusSlotManager.Hide(this);
            }
        }

        private void UnaviabilityState()
        {
            _state = EState.Unaviability;

            _images["Timer"].fillAmount = 0;
            _images["IconOff"].gameObject.SetActive(true);
            _images["CountContent"].gameObject.SetActive(_bonus.Settings.Type != BonusType.CancelTask);
            _countBoosters.text = _bonus.Settings.CountBonus.ToString();
            
            if (_bonus.Settings.Type != BonusType.CancelTask)
            {
                _fxBonusSlotManager.Hide(this);
            }
        }

        private void OnDestroy()
        {
            _selectButton.onClick.RemoveListener(OnSelectClick);
            _selectButton1.onClick.RemoveListener(OnSelectClick);
            _selectButton2.onClick.RemoveListener(OnSelectClick);
            _buyButton.onClick.RemoveListener(OnSelectClick);
            _signalBus?.Unsubscribe<CancelBonusSignal>(OnStopBonus);
            _signalBus?.Unsubscribe<StopBonusSignal>(OnStopBonus);
            _signalBus?.Unsubscribe<BonusCountChangedSignal>(OnBonusCountChanged);
            _signalBus?.Unsubscribe<ResourceChangedSignal>(UpdateState);
            _signalBus?.Unsubscribe<PathChangedSignal>(UpdateState);
            // TryUnsubscribe does not throw when no matching subscription exists, unlike the plain
            // Unsubscribe calls around it.
            _signalBus?.TryUnsubscribe<UpdateBonusSignal>(UpdateState);
            _signalBus?.Unsubscribe<GameStateChangedSignal>(UpdateState);
        }
        #endregion

        #region Nested class and enum 

        /// <summary>
        /// Lock, None, Applying, Buy and Unaviability are set by the matching state methods, with
        /// ApplyState setting Applying.
        /// </summary>
        public enum EState
        {
            Lock,
            None,
            Applying,
            Buy,
            Unaviability,
            Blocked
        }

        /// <summary>
        /// Zenject factory that takes the slot's IBonus as its one argument.
        /// </summary>
        public class Factory : PlaceholderFactory<IBonus, UIBonusDisplaySlot>
        {

        }

        #endregion

        #region Core Fields

        private IBonus _bonus;
        private Text _countBoosters;
        private Dictionary<string, Image> _images;
        private ISaveManager _saveManager;
        private Button _selectButton;
        private Button _selectButton1;
        private Button _selectButton2;
        private Button _buyButton;
        private Color _slotColor;
        /// <summary>
        /// OnSelectClick switches on this value, and only the state methods write it.
        /// </summary>
        private EState _state;
        private WindowManager _windowManager;
        private GameManager _gameManager;
        private FXBonusSlotManager _fxBonusSlotManager;
        private IUIIconLocator _uiIconLocator;
        private SignalBus _signalBus;
        private BonusAviabilityHandler _aviabilityHandler;
        #endregion
    }
}
