/*
 * A popup that shows a header, a message, an OK label and a sprite, all taken as given from a
 * GenericPopupWindowParams object. The window manager opens and closes it. Show stores the params,
 * fills the widgets, reports a screen visit to analytics and fades in. Hide reports the whole
 * seconds spent since Show for the same screen type, then fades out. Hide reads the stored params,
 * so it needs an earlier Show. Both buttons close through WindowManager.Hide, and OK first invokes
 * the params' OkCallback.
 */
using DG.Tweening;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Systems.AnalyticsSystem;
using Game.UI.Windows.Interfaces;
using Game.Systems.LocalizationSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.GenericPopupWindow
{
    public class GenericPopupWindow : MonoBehaviour, IInitializable, IWindow
    {
        private CanvasGroup _canvasGroup;
        [SerializeField] private Button _cancelButton;
        [SerializeField] private Text _errorText;
        [SerializeField] private Button _exitButton;
        [SerializeField] private Text _exitText;
        [SerializeField] private TextMeshProUGUI _headerText;
        [SerializeField] private Image _image;
        private IGameAnalyticsGroup _gameAnalytics;
        private GenericPopupWindowParams _currentParams;
        private LocalizationSystem _localizationSystem;
        private SignalBus _signalBus;
        private float _spentTime;
        private WindowManager _windowManager;

        public void Initialize()
        {
            gameObject.SetActive(false);
        }

        public void Show(params object[] args)
        {
            // A non-GenericPopupWindowParams argument throws InvalidCastException. The params stay
            // stored after Hide until the next Show replaces them.
            _currentParams = (GenericPopupWindowParams) args[0];
            // The timestamp uses real time, so the duration reported in Hide ignores time scaling.
            _spentTime = Time.realtimeSinceStartup;
            _headerText.text = _currentParams.HeaderText;
            _errorText.text = _currentParams.MessageText;
            _exitText.text = _currentParams.OkText;
            _image.sprite = _currentParams.Sprite;
            _gameAnalytics.ScreenVisit(_currentParams.ScreenType);
            // Running pending fades to completion first keeps an unfinished fade-out's OnComplete
            // from deactivating the window after it reopens.
            DOTween.Complete(_canvasGroup);
            DOTween.Complete(transform);
            gameObject.SetActive(true);
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
            transform.SetAsLastSibling();
            _canvasGroup.DOFade(1, .2f).OnComplete(() =>
            {
                _signalBus.Fire(new UIAudioPlaySignal
                    {AudioClip = AudioUIHandler.EUIAudioClip.BonusCancel});
            });
        }

        public void Hide()
        {
            // Time is rounded to the nearest second. For example, Show at 10.2 and Hide at 13.9
            // gives 3.7, which is reported as 4.
            _gameAnalytics.ScreenSpentTime(_currentParams.ScreenType, Mathf.RoundToInt(Time.realtimeSinceStartup - _spentTime));
            DOTween.Complete(_canvasGroup);
            _canvasGroup.DOFade(0, .2f).OnComplete(() =>
            {
                // Input stays enabled until the fade ends, so IsShowing is true during the
                // fade-out.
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
        public void Construct(WindowManager windowManager, LocalizationSystem localizationSystem,
            SignalBus signalBus, IGameAnalyticsGroup gameAnalytics)
        {
            _gameAnalytics = gameAnalytics;
            _windowManager = windowManager;
            _localizationSystem = localizationSystem;
            _signalBus = signalBus;
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            _canvasGroup.alpha = 0;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
            _windowManager.RegisterWindow(this);
            _exitButton.onClick.AddListener(OnOkClick);
            _exitButton.onClick.AddListener(() =>
            {
                _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
            });
            _cancelButton.onClick.AddListener(OnExitClick);
            _cancelButton.onClick.AddListener(() =>
            {
                _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
            });
        }

        public void OnOkClick()
        {
            // The callback is not cleared, so reopening with the same params object would run it
            // again on the next OK.
            _currentParams.OkCallback?.Invoke();
            OnExitClick();
        }

        public void OnExitClick()
        {
            _windowManager.Hide(this);
        }

        private void OnDestroy()
        {
            _exitButton.onClick.RemoveAllListeners();
            _cancelButton.onClick.RemoveAllListeners();
        }
    }
}
