/*
 * Shows a modal telling the player a purchase failed, with two buttons that both close it through
 * the window manager. Construct adds and hides a CanvasGroup, registers the window, wires the
 * button sounds and follows language changes; Zenject then calls Initialize to deactivate the
 * object. Show and Hide fade the group and report a screen visit and the seconds spent on screen
 * to analytics. The start time that Show stores links the two reports.
 */
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Systems.AnalyticsSystem;
using Game.Systems.LocalizationSystem;
using Game.UI.Windows.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using DG.Tweening;

namespace Game.UI.Windows.PurchaseErrorWindow
{
    public class PurchaseErrorWindow : MonoBehaviour, IWindow, IInitializable
	{
		#region Inspector Variables

		[SerializeField]
		private Button _exitButton = default;

		[SerializeField] 
		private Button _cancelButton = default;

        [SerializeField]
        private Text _errorText = default;
        
        [SerializeField]
        private Text _exitText = default;

        #endregion

        #region Non-Inspector Variables

        private readonly string _localKitPreffyx = "ui.window.purchaseerror.";

        private CanvasGroup _canvasGroup;

        private IGameAnalyticsGroup _gameAnalyticsGroup;

        private LocalizationSystem _localizationSystem;

        private SignalBus _signalBus;

        private WindowManager _windowManager;
        
        /// <summary>
        /// Real time since startup when Show ran; Hide subtracts it from the current time to get
        /// the seconds on screen.
        /// </summary>
        private float _spentTime;
        #endregion

        public void Show(params object[] args)
        {
            _spentTime = Time.realtimeSinceStartup;
            _gameAnalyticsGroup.ScreenVisit(EScreenType.PurchaseError);
            
            DOTween.Complete(_canvasGroup);
            DOTween.Complete(transform);
            gameObject.SetActive(true);
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
            
            // Moves the window to the end of its parent's children so it draws over sibling
            // windows that are already open.
            transform.SetAsLastSibling();
            
            // The cancel sound plays only once the fade-in has finished, not at the moment Show is
            // called.
            _canvasGroup
                .DOFade(1.0f, 0.2f)
                .OnComplete(() => _signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.BonusCancel }));
        }

        public void Hide()
        {
            // The time is rounded to whole seconds: shown at 10.2 and hidden at 13.9 gives 3.7,
            // reported as 4. The report is sent at the start of Hide, before the fade-out runs.
            _gameAnalyticsGroup.ScreenSpentTime(EScreenType.PurchaseError, Mathf.RoundToInt((Time.realtimeSinceStartup - _spentTime)));
            
            DOTween.Complete(_canvasGroup);
            _canvasGroup
                .DOFade(0.0f, 0.2f)
                .OnComplete(() => {
                    _canvasGroup.interactable = false;
                    _canvasGroup.blocksRaycasts = false;
                    gameObject.SetActive(false);
                });
        }

        public bool IsShowing()
        {
            return _canvasGroup.interactable;
        }

        [Inject]
        public void Construct(
            WindowManager windowManager,
            LocalizationSystem localizationSystem,
            SignalBus signalBus,
            IGameAnalyticsGroup gameAnalyticsGroup)
        {
            _gameAnalyticsGroup = gameAnalyticsGroup;
            _windowManager = windowManager;
            _localizationSystem = localizationSystem;
            _signalBus = signalBus;

            // The group is added at runtime, so the prefab needs no CanvasGroup of its own. Alpha
            // 0 and no raycasts keep the window invisible and click-through until Show.
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            _canvasGroup.alpha = 0;
            _canvasGroup.interactable = _canvasGroup.blocksRaycasts = false;

            _windowManager.RegisterWindow(this);

            _cancelButton.onClick.AddListener(OnExitClick);
            _cancelButton.onClick.AddListener(() => 
                _signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick }));

            _exitButton.onClick.AddListener(OnExitClick);
            _exitButton.onClick.AddListener(() =>
                _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick}));

            // Localize runs again on each language change so both labels follow the current
            // language; OnDestroy removes this subscription.
            _signalBus?.Subscribe<LocalizationChangedSignal>(Localize);
            Localize();
        }

        private void Localize()
        {
            _exitText.text = _localizationSystem._(_localKitPreffyx + "exit");
            _errorText.text = _localizationSystem._(_localKitPreffyx + "error");
        }

        #region Private methods
		
        public void OnExitClick()
        {
            _windowManager.Hide(this);
        }


        private void OnDestroy()
        {
            // Clears every listener added in Construct, including the sound lambdas, which have no
            // stored reference to remove them by.
            _cancelButton.onClick.RemoveAllListeners();
            _exitButton.onClick.RemoveAllListeners();
            _signalBus?.Unsubscribe<LocalizationChangedSignal>(Localize);
        }

        #endregion

        public void Initialize()
        {
            gameObject.SetActive(false);
        }
    }
}
