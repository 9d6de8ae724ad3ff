/*
 * Presents a booster with its icon, name and description, and closes when its button is pressed.
 * Construct adds a transparent, non-interactive CanvasGroup, registers with the WindowManager,
 * hooks the button and the language-change signal, and fills the fixed texts. Initialize then
 * deactivates the object. Show reads a booster type and a count from its arguments and fades the
 * group in over 0.2 seconds. Hide fades it out the same way and disables interaction and the
 * object only when the fade ends.
 */
using DG.Tweening;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.BoosterManager.Interfaces;
using Game.Systems.LocalizationSystem;
using Game.UI.Interfaces;
using Game.UI.Windows.Interfaces;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.UnlockBoosterWindow
{
    public class UnlockBoosterWindow : MonoBehaviour, IWindow, IInitializable
    {
        [SerializeField]
        private Image _boosterImage;
        private CanvasGroup _canvasGroup;
        [SerializeField]
        private Text _description;
        [SerializeField]
        private Button _getButton;
        [SerializeField]
        private TextMeshProUGUI _getText;
        [SerializeField]
        private TextMeshProUGUI _header;
        private IUIIconLocator _iconLocator;
        [SerializeField]
        private Text _label;
        /// <summary>
        /// Prefix for this window's own keys, giving "ui.window.unlockbooster.header" and
        /// "ui.window.unlockbooster.get".
        /// </summary>
        private readonly string _localKitPreffix = "ui.window.unlockbooster.";
        private LocalizationSystem _localizationSystem;
        private SignalBus _signalBus;
        private WindowManager _windowManager;

        public void Hide()
        {
            DOTween.Complete(_canvasGroup);
            _canvasGroup
                .DOFade(0.0f, 0.2f)
                .OnComplete(
                    () =>
                    {
                        _canvasGroup.interactable = false;
                        _canvasGroup.blocksRaycasts = false;
                        gameObject.SetActive(false);
                    });
        }

        /// <summary>
        /// Interaction is turned off only when the fade-out finishes, so the window still reports
        /// showing while it fades.
        /// </summary>
        public bool IsShowing()
        {
            return _canvasGroup.interactable;
        }

        public void Show(params object[] args)
        {
            // args must hold a BoosterType first and a boxed int second. The casts unbox, so any
            // other type throws InvalidCastException.
            var boosterType = (BoosterType)args[0];
            int boosterCount = (int)args[1];

            // The icon key is the type name plus "Market". The sprite is set whenever the callback
            // runs, which may be after Show returns.
            _iconLocator.GetIconToStringAsync(boosterType + "Market",
                x =>
                {
                    _boosterImage.sprite = x;
                });

            // ToLower covers the whole key, so a type named Abc gives
            // "ui.window.buybooster.label.abc".
            _label.text = _localizationSystem._($"ui.window.buybooster.label.{boosterType}".ToLower());
            _description.text = _localizationSystem._($"ui.window.buybooster.description.{boosterType}".ToLower());
            
            // Completing first lets a running fade-out finish, and its callback deactivate the
            // object, before the object is re-enabled below. Otherwise that callback could hide
            // the window after it was shown.
            DOTween.Complete(_canvasGroup);
            DOTween.Complete(transform);
            gameObject.SetActive(true);
            
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
            
            _canvasGroup.DOFade(1.0f, 0.2f);
        }

        [Inject]
        public void Construct(WindowManager windowManager, LocalizationSystem localizationSystem, SignalBus signalBus,
            IUIIconLocator iconLocator)
        {
            _windowManager = windowManager;
            _iconLocator = iconLocator;
            _localizationSystem = localizationSystem;
            _signalBus = signalBus;
            
            // Added at runtime, so the prefab needs no CanvasGroup. The window starts invisible
            // and ignores clicks until Show.
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            _canvasGroup.alpha = 0.0f;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;

            _windowManager.RegisterWindow(this);
            _getButton.onClick.AddListener(OnGetClick);
            _getButton.onClick.AddListener(() =>
            {
                _signalBus.Fire(new UIAudioPlaySignal
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
            });

            _signalBus?.Subscribe<LocalizationChangedSignal>(Localize);
            Localize();
        }

        private void Localize()
        {
            _header.text = _localizationSystem._($"{_localKitPreffix}header");
            _getText.text = _localizationSystem._($"{_localKitPreffix}get");
        }

        private void OnGetClick()
        {
            _windowManager.Hide(this);
        }

        private void OnDestroy()
        {
            _getButton.onClick.RemoveAllListeners();
            _signalBus?.Unsubscribe<LocalizationChangedSignal>(Localize);
        }

        /// <summary>
        /// Zenject calls this after injection because the class is bound with its interfaces; it
        /// keeps the window hidden until the first Show.
        /// </summary>
        public void Initialize()
        {
            gameObject.SetActive(false);
        }
    }
}
