/*
 * Modal confirmation window that asks whether to leave, either back to the map or out of the
 * application. Show receives the exit kind, fades the window in and announces it over the signal
 * bus. The Yes, No and Cancel buttons, or gamepad Accept and Reject presses, then act on it. The
 * window manager owns visibility: Construct registers the window, and cancelling or returning to
 * the map both go through the manager to hide it. Text comes from localization keys under a shared
 * prefix and is refreshed whenever the language changes.
 */
using System.Collections;
using DG.Tweening;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.LevelSettingsManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.LocalizationSystem;
using Game.UI.Buttons;
using Game.UI.Windows.Interfaces;
using Game.UI.Windows.Signals;
using Spine;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.ExitWindow
{
    public class ExitWindow : MonoBehaviour, IWindow, IInitializable
    {
        private bool _animationCompleted;
        [SerializeField] private Button _cancelButton;
        private CanvasGroup _canvasGroup;
        private EExitType _exitType;

        private GameManager _gameManager;

        private GamepadIcon _gamepadIcon;
        [SerializeField] private Text _header;
        [SerializeField] protected Text _label;

        [SerializeField] private Button _noButton;

        private LevelSettingsManager _levelSettings;

        protected string _localKitPreffix = "ui.window.exit.";

        protected LocalizationSystem _localizationSystem;

        private ISaveManager _saveManager;

        protected SignalBus _signalBus;
        private WindowManager _windowManager;
        [SerializeField] private Button _yesButton;

        /// <summary>
        /// Zenject calls this through IInitializable after injection, so the window starts inactive
        /// even though Construct has already set it up.
        /// </summary>
        public void Initialize()
        {
            gameObject.SetActive(false);
        }

        public void Show(params object[] args)
        {
            _signalBus.Fire(new InputWindowsSignal() {IsWindowOpen = true});
            // A missing or non-EExitType first argument falls back to 0, which is EExitType.Menu,
            // so Yes returns to the map rather than quitting.
            _exitType = args.Length > 0 && args[0] is EExitType ? (EExitType) args[0] : 0;
            // Finishes any tween still running on the group or transform, so a fade-out started by
            // Hide cannot deactivate the window after it reappears.
            _canvasGroup.DOComplete();
            transform.DOComplete();
            gameObject.SetActive(true);
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
            _canvasGroup.DOFade(1, 0.2f);
            
            _gamepadIcon?.GetGamepadIconImage(_noButton, PlayerActionTypes.Reject);
            _gamepadIcon?.GetGamepadIconImage(_yesButton, PlayerActionTypes.Accept);
            _signalBus?.TryFire(new OpenWindowSignal());
        }

        public void Hide()
        {
            _canvasGroup.DOComplete();
            _canvasGroup.DOFade(0, 0.1f).OnComplete(() =>
            {
                _canvasGroup.interactable = false;
                _canvasGroup.blocksRaycasts = false;
                gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Reads the canvas group flag, which Hide clears only when its fade-out completes, so this
        /// stays true during the 0.1 s fade.
        /// </summary>
        public bool IsShowing()
        {
            return _canvasGroup.interactable;
        }

        /// <summary>
        /// Reject acts like No/Cancel and Accept like Yes, each with the same click sound the
        /// buttons play. They act only while this object is active and the signal reports a window
        /// open; Hide keeps the object active until its fade ends, so a press during that fade
        /// still acts.
        /// </summary>
        public void OnInputDown(InputKeyDownSignal signal)
        {
            if (signal.ActionType == PlayerActionTypes.Reject
                && signal.IsSomeWindowOpen
                && gameObject.activeSelf)
            {
                _signalBus.Fire(new UIAudioPlaySignal() {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
                OnCancelClick();
            }

            if (signal.ActionType == PlayerActionTypes.Accept
                && signal.IsSomeWindowOpen
                && gameObject.activeSelf)
            {
                _signalBus.Fire(new UIAudioPlaySignal() {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
                OnYesClick();
            }
        }

        private void OnAnimationComplete(TrackEntry trackentry)
        {
            _animationCompleted = true;
        }

        /// <summary>
        /// Stores the services and adds the CanvasGroup used for fading and input blocking,
        /// starting hidden. It then registers with the window manager, wires each button's action
        /// before its click sound (listeners run in that order), subscribes to signals and fills
        /// the texts once.
        /// </summary>
        [Inject]
        public void Construct(WindowManager windowManager,
            GameManager gameManager,
            LocalizationSystem localizationSystem,
            SignalBus signalBus,
            ISaveManager saveManager,
            GamepadIcon gamepadIconProvider)
        {
            _gameManager = gameManager;
            _localizationSystem = localizationSystem;
            _saveManager = saveManager;
            _signalBus = signalBus;
            _windowManager = windowManager;

            _gamepadIcon = gamepadIconProvider;
            
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();

            _canvasGroup.alpha = 0;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
            _windowManager.RegisterWindow(this);
            _cancelButton.onClick.AddListener(OnCancelClick);
            _cancelButton.onClick.AddListener(() => { _signalBus.Fire(new UIAudioPlaySignal() {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick}); });
            _noButton.onClick.AddListener(OnCancelClick);
            _noButton.onClick.AddListener(() => { _signalBus.Fire(new UIAudioPlaySignal() {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick}); });
            _yesButton.onClick.AddListener(OnYesClick);
            _yesButton.onClick.AddListener(() => { _signalBus.Fire(new UIAudioPlaySignal() {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick}); });
            _signalBus?.Subscribe<LocalizationChangedSignal>(Localize);
            _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
            Localize();
        }

        /// <summary>
        /// Virtual so variants can override single texts after calling the base; runs at
        /// construction and on every LocalizationChangedSignal.
        /// </summary>
        protected virtual void Localize()
        {
            _header.text = _localizationSystem._($"{_localKitPreffix}header");
            _label.text = _localizationSystem._($"{_localKitPreffix}label");
        }

        private void OnCancelClick()
        {
            _windowManager.Hide(this);
        }

        /// <summary>
        /// Menu exits go through the _Quit coroutine to the map; any other type closes the
        /// application.
        /// </summary>
        private void OnYesClick()
        {
            if (_exitType.Equals(EExitType.Menu))
            {
                StartCoroutine(_Quit());
            }
            else
            {
                Application.Quit();
            }
        }

        /// <summary>
        /// Resumes one frame later, then hides this window and the pause window before the state
        /// change. If the stored level lies in the bonus range (inclusive at both ends), it is
        /// moved to the last level of the current chapter: chapter 2 with ChapterLength 10 gives 2
        /// * 10 + 10 - 1 = 29.
        /// </summary>
        private IEnumerator _Quit()
        {
            _animationCompleted = false;
            yield return null;
            _windowManager.Hide(this);
            _windowManager.Hide<PauseWindow.PauseWindow>();
            
            int currentLevel = _saveManager.GetActiveStorage().GetCurrentLevel();
            if (currentLevel >= _gameManager.GetGameSettings().FirstBonusLevel && currentLevel <= _gameManager.GetGameSettings().LastBonusLevel)
            {
                int chapterLength = _gameManager.GetGameSettings().ChapterLength;
                _saveManager.GetActiveStorage().SetCurrentLevel(_saveManager.GetActiveStorage().GetCurrentChapter() * chapterLength + chapterLength - 1);
            }
            _gameManager.ChangeState(GameState.Map);
        }

        /// <summary>
        /// Removes the button listeners and the localization subscription added in Construct.
        /// </summary>
        private void OnDestroy()
        {
            _cancelButton.onClick.RemoveAllListeners();
            _noButton.onClick.RemoveAllListeners();
            _yesButton.onClick.RemoveAllListeners();
            _signalBus?.Unsubscribe<LocalizationChangedSignal>(Localize);
        }

        public enum EExitType
        {
            Menu,
            Game
        }
    }
}
