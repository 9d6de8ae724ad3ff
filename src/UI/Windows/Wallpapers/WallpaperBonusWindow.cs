/*
 * Lets the player pick a wallpaper and confirm it. Wallpaper buttons fire
 * ChangeCurrentWallpaperSignal, which moves the highlight marker and stores the chosen number, but
 * only while this window is showing. Yes opens WallpaperConfirmWindow with that number and Exit
 * closes the window. Reject and Accept from the input signal do the same, but only when this is
 * the sole opened window. Show gives focus to the current wallpaper button so gamepad navigation
 * has a starting point.
 */
using System.Security.Principal;
using DG.Tweening;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.InputManager;
using Game.Systems.LocalizationSystem;
using Game.UI.Buttons;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.Wallpapers
{
    public class WallpaperBonusWindow : MonoBehaviour, IWindow, IInitializable
    {        
        private readonly string _localizationPrefix = "ui.window.wallapapers.";

        [SerializeField] private Text _headerText;
        private LocalizationSystem _localizationSystem;
        [SerializeField] private Button _exitButton;
        private SignalBus _signalBus;
        [SerializeField] private Button _yesButton;
        private CanvasGroup _canvasGroup;
        private GamepadIcon _gamepadIcon;
        /// <summary>
        /// Zero after Initialize, and updated only by OnChangeCurrentWallpaper.
        /// </summary>
        private int _currentWallpaperNumber;
        [SerializeField] private RectTransform _wallpaperTargetTransform;
        private WindowManager _windowManager;
        /// <summary>
        /// Set in the inspector for the first Show and then replaced by each chosen button. It is
        /// what receives focus on Show and after focus is lost.
        /// </summary>
        [SerializeField] private Button _currentWallpaper;

        [Inject]
        void Construct(SignalBus signalBus, WindowManager windowManager, LocalizationSystem localizationSystem, GamepadIcon gamepadIcon)
        {
            _signalBus = signalBus;
            _windowManager = windowManager;
            _gamepadIcon = gamepadIcon;
            _localizationSystem = localizationSystem;
            _canvasGroup = GetComponent<CanvasGroup>();
            
            _exitButton.onClick.AddListener(OnExitClick);
            _exitButton.onClick.AddListener(() => _signalBus.Fire<UIAudioPlaySignal>(new UIAudioPlaySignal()
            {
                AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
            }));
            _yesButton.onClick.AddListener(OnYesClick);
            _yesButton.onClick.AddListener(() => _signalBus.Fire<UIAudioPlaySignal>(new UIAudioPlaySignal()
            {
                AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
            }));
            
            _signalBus.Subscribe<ChangeCurrentWallpaperSignal>(OnChangeCurrentWallpaper);
            
            _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
            
            // Registration comes before Initialize deactivates the object.
            _windowManager.RegisterWindow(this);

            Initialize();
        }
    
        public void Initialize()
        {
            _currentWallpaperNumber = 0;
            gameObject.SetActive(false);
        }

        private void OnChangeCurrentWallpaper(ChangeCurrentWallpaperSignal signal)
        {
            // Selections made while the window is hidden or fading out are ignored. IsShowing
            // depends on interactable, which is set only by Show.
            if (!IsShowing()) return;
            _wallpaperTargetTransform.position = signal.Button.GetComponent<RectTransform>().position;
            _currentWallpaper = signal.Button;
            _currentWallpaperNumber = signal.WallpaperNumber;
        }

        public void Show(params object[] args)
        {
            // Focus is set even before activation, so the initial selection also fires the current
            // button's OnSelect, and the signal re-sends its own number.
            EventSystem.current.SetSelectedGameObject(_currentWallpaper.gameObject);
            
            _signalBus.Fire<InputWindowsSignal>(new InputWindowsSignal()
            {
                IsWindowOpen  = true
            });
            
            
            DOTween.Complete(_canvasGroup);
            DOTween.Complete(transform);
            gameObject.SetActive(true);
            
            _canvasGroup.interactable = true;
            // Unlike a delayed unlock, input is accepted at once rather than after the 0.2 s fade.
            _canvasGroup.blocksRaycasts = true;
            
            _canvasGroup.DOFade(1, 0.2f);
            
            _gamepadIcon?.GetGamepadIconImage(_exitButton, PlayerActionTypes.Reject);
            _gamepadIcon?.GetGamepadIconImage(_yesButton, PlayerActionTypes.Accept);
            // Text is refreshed on every Show; no language-change signal is subscribed here.
            Localize();
            
        }
        
        private void Localize()
        {
            _headerText.text = _localizationSystem._($"{_localizationPrefix}header");
        }

        public void Hide()
        {
            DOTween.Complete(_canvasGroup);
            _canvasGroup.DOFade(0, 0.2f).OnComplete(() =>
            {
                _canvasGroup.interactable = false;
                _canvasGroup.blocksRaycasts = false;
                gameObject.SetActive(false);
            });
        }

        public void OnInputDown(InputKeyDownSignal signal)
        {
            // Restores focus to the current wallpaper if a key press finds nothing selected, so
            // gamepad input is never left without a target.
            if(gameObject.activeSelf && _windowManager.OpenedWindows.Count == 1 && IsShowing() && EventSystem.current.currentSelectedGameObject == null)
            {
                EventSystem.current.SetSelectedGameObject(_currentWallpaper.gameObject);
            }
            
            // The single-window check keeps Reject and Accept from acting here while a window such
            // as the confirm window is open on top.
            if (signal.ActionType == PlayerActionTypes.Reject && signal.IsSomeWindowOpen && gameObject.activeSelf && _windowManager.OpenedWindows.Count == 1)
            {
                _signalBus.Fire<UIAudioPlaySignal>(new UIAudioPlaySignal()
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
                
                OnExitClick();
            }
            
            if (signal.ActionType == PlayerActionTypes.Accept && signal.IsSomeWindowOpen && gameObject.activeSelf && _windowManager.OpenedWindows.Count == 1)
            {
                _signalBus.Fire<UIAudioPlaySignal>(new UIAudioPlaySignal()
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
                
                OnYesClick();
            }
        }

        private void OnExitClick()
        {
            _windowManager.Hide(this);
        }

        private void OnYesClick()
        {
            // The stored wallpaper number is passed as the argument for WallpaperConfirmWindow.
            _windowManager.Show<WallpaperConfirmWindow>(_currentWallpaperNumber);
            Debug.Log(_currentWallpaperNumber);
        }

        public bool IsShowing()
        {
            return _canvasGroup.interactable;
        }
    }
}
