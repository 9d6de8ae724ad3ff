/*
 * A modal error dialog that the window manager opens and closes. Show localizes a button label and
 * a message from two keys, can take an optional callback, fades the window in and plays a sound
 * once it is fully visible. Construct runs at injection time. It creates the CanvasGroup,
 * registers the window with the WindowManager and wires both buttons. Because Show and Hide use
 * that CanvasGroup, they need Construct to have run first. Both buttons close the window through
 * WindowManager.Hide, and the OK button runs the stored callback first. IsShowing reads the
 * interactable flag, which Show sets at once and Hide clears only after the fade-out.
 */
using System;
using DG.Tweening;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Systems.AnalyticsSystem;
using Game.UI.Windows.Interfaces;
using Game.Systems.LocalizationSystem;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.GenericErrorWindow
{
    public class GenericErrorWindow : MonoBehaviour, IWindow, IInitializable
    {
        [SerializeField] private Button _cancelButton;
        [SerializeField] private Text _errorText;
        [SerializeField] private Button _exitButton;
        [SerializeField] private Text _exitText;
        private IGameAnalyticsGroup _gameAnalyticsGroup;
        private LocalizationSystem _localizationSystem;
        private CanvasGroup _canvasGroup;
        private Action _okCallback;
        private SignalBus _signalBus;
        private float _spentTime;
        private WindowManager _windowManager;

        public void Initialize()
        {
            gameObject.SetActive(false);
        }

        public void Show(params object[] args)
        {
            // args[0] becomes the OK button label and args[1] the message, both as localization
            // keys. Fewer than two arguments throws IndexOutOfRangeException, and a non-string
            // argument throws InvalidCastException.
            _exitText.text = _localizationSystem._((string) args[0]);
            _errorText.text = _localizationSystem._((string) args[1]);
            // Without a third argument the field keeps its old value. Hide resets it to null, so
            // after a normal close no callback is left.
            if (args.Length > 2)
                _okCallback = (Action) args[2];
            _spentTime = Time.realtimeSinceStartup;
            // Completing pending tweens first runs any unfinished fade-out to its end, including
            // its OnComplete that deactivates the object. The SetActive(true) below then wins, and
            // an old fade-out cannot hide the window after it reopens.
            DOTween.Complete(_canvasGroup);
            DOTween.Complete(transform);
            gameObject.SetActive(true);
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
            // Moving to the last sibling draws this window above the other windows under the same
            // parent.
            transform.SetAsLastSibling();
            _canvasGroup.DOFade(1, .2f).OnComplete(() =>
            {
                _signalBus.Fire(new UIAudioPlaySignal
                    {AudioClip = AudioUIHandler.EUIAudioClip.BonusCancel});
            });
        }

        public void Hide()
        {
            // Clearing the callback here means the next Show must pass a new one. OnOkClick has
            // already invoked it by the time WindowManager calls Hide.
            _okCallback = null;
            DOTween.Complete(_canvasGroup);
            _canvasGroup.DOFade(0, .2f).OnComplete(() =>
            {
                // Interaction is switched off only when the 0.2 s fade finishes, so IsShowing
                // still returns true during the fade-out.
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
            SignalBus signalBus, IGameAnalyticsGroup gameAnalyticsGroup)
        {
            _gameAnalyticsGroup = gameAnalyticsGroup;
            _windowManager = windowManager;
            _localizationSystem = localizationSystem;
            _signalBus = signalBus;
            // The CanvasGroup is created here, so Show, Hide and IsShowing depend on injection
            // having happened. It starts transparent and ignores input.
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            _canvasGroup.alpha = 0;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
            _windowManager.RegisterWindow(this);
            _cancelButton.onClick.AddListener(OnExitClick);
            _cancelButton.onClick.AddListener(() =>
            {
                _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
            });
            _exitButton.onClick.AddListener(OnOkClick);
            _exitButton.onClick.AddListener(() =>
            {
                _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
            });
            // This subscription is undone in OnDestroy.
            _signalBus?.Subscribe<LocalizationChangedSignal>(Localize);
            Localize();
        }

        void Localize()
        {
        }

        /// <summary>
        /// The callback runs before the window is hidden. This matters because Hide then clears it.
        /// </summary>
        public void OnOkClick()
        {
            _okCallback?.Invoke();
            OnExitClick();
        }

        public void OnExitClick()
        {
            _windowManager.Hide(this);
        }

        private void OnDestroy()
        {
            _cancelButton.onClick.RemoveAllListeners();
            _exitButton.onClick.RemoveAllListeners();
            _signalBus?.Unsubscribe<LocalizationChangedSignal>(Localize);
        }
    }
}
