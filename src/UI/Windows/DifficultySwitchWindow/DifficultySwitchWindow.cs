/*
 * Lets the player pick one of three difficulty levels and then confirm or cancel. Show reads the
 * stored difficulty and selects its button. Clicks or Left/Right input move the selection, and
 * each move only updates _newDifficulty, the highlight and the description. OK writes
 * _newDifficulty to the active save storage, while Cancel writes back the value read at Show. Both
 * fire GameDifficultyChangedSignal and hide the window. Gamepad input is accepted only after the
 * fade-in has finished and blocksRaycasts is on.
 */
using System;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.InputManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.LocalizationSystem;
using Game.UI.Buttons;
using Game.UI.Windows.Interfaces;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.DifficultySwitchWindow
{
    public class DifficultySwitchWindow : MonoBehaviour, IWindow, IDisposable
    {
        /// <summary>
        /// Holds whichever button is currently enlarged. Each selection first resets it to
        /// _defaultButtonSize, so it must reference a button before the first selection.
        /// </summary>
        [SerializeField] private RectTransform _buttonRectTransform;
        [SerializeField] private Button _cancelButton;
        private CanvasGroup _canvasGroup;
        [SerializeField] private Button _challengeButton;
        [SerializeField] private Text _challengeText;
        [SerializeField] private Vector2 _defaultButtonSize;
        [SerializeField] private Text _descriptionText;
        private GamepadIcon _gamepadIcon;
        [SerializeField] private Button _hardButton;
        [SerializeField] private Text _hardText;
        [SerializeField] private Text _headerText;
        /// <summary>
        /// Every localization key starts with this prefix. For example, "header" becomes
        /// "ui.window.difficulty.header".
        /// </summary>
        private readonly string _localKitPreffyx = "ui.window.difficulty.";
        /// <summary>
        /// The stored difficulty captured at Show, which Cancel restores.
        /// </summary>
        private EGameDifficulty _lastDifficulty;
        private LocalizationSystem _localizationSystem;
        /// <summary>
        /// The current selection. It is written to storage only by OK.
        /// </summary>
        private EGameDifficulty _newDifficulty;
        [SerializeField] private Button _okButton;
        private DifficultySwitchWindowParams _params;
        [SerializeField] private Vector2 _pressedButtonSize;
        [SerializeField] private Button _relaxButton;
        [SerializeField] private Text _relaxText;
        private ISaveManager _saveManager;
        [SerializeField] private RectTransform _select;
        private SignalBus _signalBus;
        private WindowManager _windowManager;

        /// <summary>
        /// Removes the input handler that Construct subscribed.
        /// </summary>
        public void Dispose()
        {
            _signalBus.Unsubscribe<InputKeyDownSignal>(OnInputDown);
        }

        public void Show(params object[] args)
        {
            _params = (DifficultySwitchWindowParams)args[0];

            _canvasGroup.DOComplete();
            transform.DOComplete();
            gameObject.SetActive(true);
            _canvasGroup.interactable = true;

            // Raycasts are enabled only when the 0.3 s fade completes. OnInputDown checks
            // blocksRaycasts, so gamepad input is ignored during the fade.
            _canvasGroup.DOFade(1f, 0.3f).OnComplete(() => { _canvasGroup.blocksRaycasts = true; });

            _lastDifficulty = _saveManager.GetActiveStorage().GetGameDifficulty();

            // Reuses the button handlers to place the highlight and set _newDifficulty. A stored
            // value outside these three cases leaves the previous selection in place.
            switch (_lastDifficulty)
            {
                case EGameDifficulty.Relax:
                    OnRelaxButton();
                    break;
                case EGameDifficulty.Challenge:
                    OnChallengeButton();
                    break;
                case EGameDifficulty.Hard:
                    OnHardButton();
                    break;
            }

            _gamepadIcon?.GetGamepadIconImage(_cancelButton, PlayerActionTypes.Reject);
            _gamepadIcon?.GetGamepadIconImage(_okButton, PlayerActionTypes.Accept);

            // Hide turns the cancel button back on once its fade completes, so IsHiddenClose lasts
            // for one showing only.
            _cancelButton.gameObject.SetActive(!_params.IsHiddenClose);

            _signalBus.Fire(new InputWindowsSignal {IsWindowOpen = true});
        }

        public void Hide()
        {
            _canvasGroup.DOComplete();
            // Flags are cleared and the cancel button is restored in the tween's completion.
            // IsShowing keeps returning true until then.
            _canvasGroup.DOFade(0f, 0.2f).OnComplete(() =>
            {
                _canvasGroup.interactable = false;
                _canvasGroup.blocksRaycasts = false;

                gameObject.SetActive(false);

                _cancelButton.gameObject.SetActive(true);
            });

            // The object is deactivated right away, before the fade-out tween has run.
            gameObject.SetActive(false);
        }

        public bool IsShowing()
        {
            return _canvasGroup.interactable;
        }

        [Inject]
        public void Construct(WindowManager windowManager, ISaveManager saveManager, SignalBus signalBus, LocalizationSystem localizationSystem, GamepadIcon gamepadIconProvider)
        {
            _signalBus = signalBus;
            _windowManager = windowManager;
            _localizationSystem = localizationSystem;
            _saveManager = saveManager;
            _gamepadIcon = gamepadIconProvider;

            // The CanvasGroup is added at runtime and starts transparent and non-blocking.
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            _canvasGroup.alpha = 0f;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;

            _windowManager.RegisterWindow(this);

            _relaxButton.onClick.AddListener(OnRelaxButton);
            _relaxButton?.onClick.AddListener(() => _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick}));

            _challengeButton.onClick.AddListener(OnChallengeButton);
            _challengeButton?.onClick.AddListener(() => _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick}));

            _hardButton.onClick.AddListener(OnHardButton);
            _hardButton?.onClick.AddListener(() => _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick}));

            _okButton.onClick.AddListener(OnOkButton);
            _okButton?.onClick.AddListener(() => _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick}));
            
            _cancelButton.onClick.AddListener(OnCancelButton);
            _cancelButton?.onClick.AddListener(() => _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick}));

            gameObject.SetActive(false);
            
            // Localize runs now and on every LocalizationChangedSignal, so the labels are filled
            // before the first Show.
            _signalBus?.Subscribe<LocalizationChangedSignal>(Localize);
            Localize();

            _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
        }

        /// <summary>
        /// Each action requires an open window and a finished fade-in. Reject cancels when the
        /// cancel button is visible. When the button is hidden, Reject confirms the current
        /// selection like OK does.
        /// </summary>
        public void OnInputDown(InputKeyDownSignal signal)
        {
            switch (signal.ActionType)
            {
                case PlayerActionTypes.Reject:
                {
                    if (signal.IsSomeWindowOpen && _canvasGroup.blocksRaycasts)
                    {
                        _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
                        if (_cancelButton.gameObject.activeSelf)
                            OnCancelButton();
                        else
                            OnOkButton();
                    }
                    break;
                }
                case PlayerActionTypes.Accept:
                {
                    if (signal.IsSomeWindowOpen && _canvasGroup.blocksRaycasts)
                    {
                        _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
                        OnOkButton();
                    }
                    break;
                }
                case PlayerActionTypes.Left:
                {
                    if (signal.IsSomeWindowOpen && _canvasGroup.blocksRaycasts)
                    {
                        _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
                        PrevButton();
                    }
                    break;
                }
                case PlayerActionTypes.Right:
                {
                    if (signal.IsSomeWindowOpen && _canvasGroup.blocksRaycasts)
                    {
                        _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
                        NextButton();
                    }
                    break;
                }
            }
        }

        public void Localize()
        {
            _headerText.text = _localizationSystem._($"{_localKitPreffyx}header");
            _relaxText.text = _localizationSystem._($"{_localKitPreffyx}relax");
            _challengeText.text = _localizationSystem._($"{_localKitPreffyx}challenge");
            _hardText.text = _localizationSystem._($"{_localKitPreffyx}hard");
        }

        /// <summary>
        /// Persists the selection, then notifies listeners through the signal before hiding.
        /// </summary>
        public void OnOkButton()
        {
            _saveManager.GetActiveStorage().SetGameDifficulty(_newDifficulty);
            _signalBus.Fire(new GameDifficultyChangedSignal());
            _windowManager.Hide<DifficultySwitchWindow>();
        }

        /// <summary>
        /// Writes the original value back and still fires the change signal, even if nothing
        /// changed.
        /// </summary>
        public void OnCancelButton()
        {
            _saveManager.GetActiveStorage().SetGameDifficulty(_lastDifficulty);
            _signalBus.Fire(new GameDifficultyChangedSignal());
            _windowManager.Hide<DifficultySwitchWindow>();
        }

        public void OnRelaxButton()
        {
            // Moves the selector horizontally to this button and keeps its y. Building the Vector3
            // from two values sets z to 0.
            _select.position = new Vector3(_relaxButton.transform.position.x, _select.position.y);

            // Shrinks the previously enlarged button, then makes this one the tracked and enlarged
            // button.
            _buttonRectTransform.sizeDelta = _defaultButtonSize;
            _buttonRectTransform = _relaxButton.gameObject.GetComponent<RectTransform>();
            _buttonRectTransform.sizeDelta = _pressedButtonSize;

            SetDifficulty(EGameDifficulty.Relax);
        }

        public void OnChallengeButton()
        {
            _select.position = new Vector3(_challengeButton.transform.position.x, _select.position.y);

            _buttonRectTransform.sizeDelta = _defaultButtonSize;
            _buttonRectTransform = _challengeButton.gameObject.GetComponent<RectTransform>();
            _buttonRectTransform.sizeDelta = _pressedButtonSize;

            SetDifficulty(EGameDifficulty.Challenge);
        }

        public void OnHardButton()
        {
            _select.position = new Vector3(_hardButton.transform.position.x, _select.position.y);

            _buttonRectTransform.sizeDelta = _defaultButtonSize;
            _buttonRectTransform = _hardButton.gameObject.GetComponent<RectTransform>();
            _buttonRectTransform.sizeDelta = _pressedButtonSize;

            SetDifficulty(EGameDifficulty.Hard);
        }

        private void SetDifficulty(EGameDifficulty difficulty)
        {
            _newDifficulty = difficulty;
            // The key ends with the enum's name, so Relax reads
            // "ui.window.difficulty.description.Relax".
            _descriptionText.text =
                _localizationSystem._($"{_localKitPreffyx}description.{_newDifficulty}");
        }

        private void NextButton()
        {
            // Finds _newDifficulty's position among the enum's declared values, adds one and wraps
            // past 2 to 0. The positions then map 0 to Challenge, 1 to Hard and 2 to Relax. For
            // example, a value at position 1 gives 2, which selects Relax.
            var nextIndex = Array.IndexOf(Enum.GetValues(_newDifficulty.GetType()), _newDifficulty) + 1;

            if (nextIndex > 2)
                nextIndex = 0;

            switch (nextIndex) {
                case 0:
                    OnChallengeButton();
                    break;
                case 1:
                    OnHardButton();
                    break;
                case 2:
                    OnRelaxButton();
                    break;
            }
        }

        private void PrevButton()
        {
            // Like NextButton but steps back one position and wraps below 0 to 2. For example, a
            // value at position 0 gives -1, which becomes 2 and selects Relax.
            var nextIndex = Array.IndexOf(Enum.GetValues(_newDifficulty.GetType()), _newDifficulty) - 1;

            if (nextIndex < 0)
                nextIndex = 2;

            switch (nextIndex) {
                case 0:
                    OnChallengeButton();
                    break;
                case 1:
                    OnHardButton();
                    break;
                case 2:
                    OnRelaxButton();
                    break;
            }
        }
    }
}
