/*
 * Shows a window asking the player to update, fading a CanvasGroup added at runtime in and out,
 * and closing through either of its two buttons. Zenject calls Construct first, which stores the
 * services, registers the window with WindowManager, hooks the buttons and fills the localized
 * texts. Initialize then deactivates the object until WindowManager shows it. Show and Hide share
 * _spentTime so Hide can report how long the window was visible, and IsShowing reads the
 * interactable flag those two set.
 */
using DG.Tweening;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.NetworkManager;
using Game.Systems.AnalyticsSystem;
using Game.Systems.LocalizationSystem;
using Game.UI.Windows.Interfaces;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.UpdateWindow
{
    public class UpdateWindow : MonoBehaviour, IWindow, IInitializable
    {
        /// <summary>
        /// OnLocalize joins this prefix with "ok", "info" and "header" to build the localization
        /// keys.
        /// </summary>
        private const string _localKitPreffyx = "ui.window.updatewindow.";
        private string _appStoreId = "";
        private CanvasGroup _canvasGroup;
        [SerializeField] private Button _exitButton;
        private IGameAnalyticsGroup _gameAnalyticsGroup;
        [SerializeField] private TextMeshProUGUI _headerText;

        [SerializeField] private Text _infoText;
        private LocalizationSystem _localizationSystem;
        private NetworkManager _networkManager;
        private SignalBus _signalBus;
        /// <summary>
        /// Value of realtimeSinceStartup at the last Show; Hide subtracts it to get the time the
        /// window was visible.
        /// </summary>
        private float _spentTime;

        [SerializeField] private Button _updateButton;
        [SerializeField] private Text _updateButtonText;
        private WindowManager _windowManager;

        public void Initialize()
        {
            gameObject.SetActive(false);
        }

        public void Show(params object[] args)
        {
            // Real time ignores Time.timeScale, so the measured duration stays correct even when
            // the game is paused.
            _spentTime = Time.realtimeSinceStartup;
            // Moving to the end of the parent's children draws this window above its sibling
            // windows.
            transform.SetAsLastSibling();
            gameObject.SetActive(true);
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;

            // Kills a fade-out still running from Hide, so its completion callback cannot
            // deactivate the window that is being shown.
            _canvasGroup.DOKill();
            transform.DOComplete();

            // Requests an immediate network check each time the window appears.
            _signalBus?.Fire(new NetworkForceCheckSignal());

            // Fades from the current alpha up to 1 over 0.2 seconds.
            _canvasGroup.DOFade(1, .2f).OnComplete(() => { });
        }

        public void Hide()
        {
            // Reports whole seconds since Show: shown at 100.3 and hidden at 112.8 gives 12.5,
            // which Mathf.RoundToInt rounds to the even 12.
            _gameAnalyticsGroup.ScreenSpentTime(EScreenType.Update,
                Mathf.RoundToInt(Time.realtimeSinceStartup - _spentTime));

            // Finishes any running fade-in at once, so the fade-out always starts from full alpha.
            _canvasGroup.DOComplete();

            // Interactivity and the active state are cleared only when the fade ends, so IsShowing
            // stays true for those 0.2 seconds.
            _canvasGroup.DOFade(0, .2f).OnComplete(() =>
            {
                _canvasGroup.interactable = false;
                _canvasGroup.blocksRaycasts = false;

                gameObject.SetActive(false);
            });
        }


        public bool IsShowing()
        {
            // True from Show until Hide's fade completes; Construct starts it as false.
            return _canvasGroup.interactable;
        }

        [Inject]
        public void Construct(WindowManager windowManager,
            LocalizationSystem localizationSystem,
            SignalBus signalBus,
            IGameAnalyticsGroup gameAnalyticsGroup,
            NetworkManager networkManager)
        {
            _gameAnalyticsGroup = gameAnalyticsGroup;
            _windowManager = windowManager;
            _localizationSystem = localizationSystem;
            _signalBus = signalBus;
            _networkManager = networkManager;

            // The CanvasGroup is created here rather than serialized, so every use of _canvasGroup
            // depends on Construct having run first.
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            _canvasGroup.alpha = 0;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;

            _windowManager.RegisterWindow(this);

            // Each button gets the close handler plus a click sound; the null checks let the
            // prefab leave either button out.
            _updateButton?.onClick.AddListener(OnOkClick);
            _updateButton?.onClick.AddListener(() =>
            {
                _signalBus.Fire(new UIAudioPlaySignal
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
            });
            _exitButton?.onClick.AddListener(OnExitClick);
            _exitButton?.onClick.AddListener(() =>
            {
                _signalBus.Fire(new UIAudioPlaySignal
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
            });

            // Language changes rewrite the texts; the direct call below fills them once at
            // construction.
            _signalBus?.Subscribe<LocalizationChangedSignal>(OnLocalize);

            OnLocalize();
        }

        private void OnExitClick()
        {
            // The exit and update buttons do the same thing: both only close the window through
            // WindowManager.
            _windowManager.Hide(this);
        }

        private void OnOkClick()
        {
            _windowManager.Hide(this);
        }

        private void OnLocalize()
        {
            _updateButtonText.text = _localizationSystem._(_localKitPreffyx + "ok");
            _infoText.text = _localizationSystem._(_localKitPreffyx + "info");
            _headerText.text = _localizationSystem._(_localKitPreffyx + "header");
        }

        private void OnDestroy()
        {
            _updateButton.onClick.RemoveAllListeners();
            // Unsubscribing stops later language changes from writing to a destroyed window's
            // texts.
            _signalBus?.Unsubscribe<LocalizationChangedSignal>(OnLocalize);
        }
    }
}
