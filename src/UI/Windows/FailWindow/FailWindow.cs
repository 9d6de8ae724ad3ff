/*
 * Result window for a failed level, filled from the FailWindowParams passed to Show: score,
 * resources, completion time and whether the puzzle object is shown. From it the player can replay
 * through the restart window, return to the map or open the leaderboard, by button or by gamepad
 * Accept, Square and Reject. Construct registers the window with the window manager, and Show and
 * Hide report the open state over InputWindowsSignal. Labels are localized at construction and
 * again on each language change.
 */
using System;
using DG.Tweening;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.LocalizationSystem;
using Game.UI.Buttons;
using Game.UI.GlobalCanvas;
using Game.UI.Windows.Components;
using Game.UI.Windows.Interfaces;
using Game.UI.Windows.RestartWindow;
using Game.UI.Windows.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.FailWindow
{
    public class FailWindow : MonoBehaviour, IWindow, IInitializable
    {
        private CanvasGroup _canvasGroup;
        private GameManager _gameManager;

        [SerializeField] private Button _replayButton;
        [SerializeField] private Button _mapButton;
        [SerializeField] private Button _leaderBoardButton;
        [SerializeField] private Text _scoreText;
        [SerializeField] private Text _resourcesText;
        [SerializeField] private Text _timeLeftText;
        [SerializeField] private Text _currentTimeText;
        [SerializeField] private Text _passedText;
        [SerializeField] private Text _timeLeftHeaderText;
        [SerializeField] private Text _resorcesHeaderText;
        [SerializeField] private Text _scoreHeaderText;
        [SerializeField] private Transform _puzzle;

        private GamepadIcon _gamepadIcon;
        private ISaveManager _saveManager;
        private WindowManager _windowManager;
        private LocalizationSystem _localizationSystem;
        private SignalBus _signalBus;
        private FailWindowParams _param;

        private string _localKitPreffix = "ui.window.fail.";

        public void Show(params object[] args)
        {
            // Expects a FailWindowParams as the first argument; the time-left field is set to the
            // literal 0 on this screen.
            _param = (FailWindowParams)args[0];
            _scoreText.text = _param.LevelScore.ToString();
            _timeLeftText.text = "0";
            _resourcesText.text = _param.Resources.ToString();
            _puzzle.gameObject.SetActive(_param.Puzzle);

            _currentTimeText.text = _localizationSystem._("ui.window.final.current_time", FormatTime(_param.CompliteTime));
            _gamepadIcon?.GetGamepadIconImage(_replayButton, PlayerActionTypes.Accept);
            _gamepadIcon?.GetGamepadIconImage(_mapButton, PlayerActionTypes.Square);
            _gamepadIcon?.GetGamepadIconImage(_leaderBoardButton, PlayerActionTypes.Reject);
            // Completes any running fade so a pending fade-out cannot deactivate the window after
            // it is shown again.
            _canvasGroup.DOComplete();
            transform.DOComplete();
            gameObject.SetActive(true);
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
            _canvasGroup.DOFade(1, 0.2f);
            _signalBus.Fire(new OpenWindowSignal());
            _signalBus.Fire(new InputWindowsSignal() {IsWindowOpen = true});
        }

        /// <summary>
        /// The closed-state signal fires at once, while the object stays active and interactable
        /// until the 0.2 s fade finishes.
        /// </summary>
        public void Hide()
        {
            _canvasGroup.DOComplete();
            _canvasGroup.DOFade(0, 0.2f).OnComplete(() =>
            {
                _canvasGroup.interactable = false;
                _canvasGroup.blocksRaycasts = false;
                gameObject.SetActive(false);
            });
            _signalBus.Fire(new InputWindowsSignal() {IsWindowOpen = false});
        }

        /// <summary>
        /// True from Show until Hide's fade completes.
        /// </summary>
        public bool IsShowing()
        {
            return _canvasGroup.interactable;
        }

        /// <summary>
        /// Stores the services and adds the CanvasGroup used for fading and input blocking,
        /// starting hidden. It registers with the window manager, attaches each button's action and
        /// then its click sound, subscribes to language and input signals, and localizes once.
        /// </summary>
        [Inject]
        public void Construct(WindowManager windowManager,
            GameManager gameManager,
            LocalizationSystem localizationSystem,
            ISaveManager saveManager,
            SignalBus signalBus,
            GamepadIcon gamepadIcon)
        {
            _gameManager = gameManager;
            _gamepadIcon = gamepadIcon;
            _saveManager = saveManager;
            _windowManager = windowManager;
            _localizationSystem = localizationSystem;
            _signalBus = signalBus;

            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            _canvasGroup.alpha = 0;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
            _windowManager.RegisterWindow(this);
            _replayButton.onClick.AddListener(OnReplayClick);
            _replayButton.onClick.AddListener(() => { _signalBus.Fire(new UIAudioPlaySignal() {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick}); });
            _mapButton.onClick.AddListener(OnMapClick);
            _mapButton.onClick.AddListener(() => { _signalBus.Fire(new UIAudioPlaySignal() {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick}); });
            _leaderBoardButton.onClick.AddListener(OnLeaderBoardClick);
            _leaderBoardButton.onClick.AddListener(() => { _signalBus.Fire(new UIAudioPlaySignal() {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick}); });
            _signalBus?.Subscribe<LocalizationChangedSignal>(Localize);
            _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
            Localize();
        }

        /// <summary>
        /// Each shortcut works only while this window is active and is the single entry in the
        /// window manager's open list, so presses are ignored here when another window is also
        /// open. Unlike the buttons, these paths play no click sound.
        /// </summary>
        private void OnInputDown(InputKeyDownSignal signal)
        {
            switch (signal.ActionType)
            {
                case PlayerActionTypes.Accept:
                    if (gameObject.activeSelf && _windowManager.OpenedWindows.Count == 1)
                    {
                        OnReplayClick();
                    }

                    break;

                case PlayerActionTypes.Square:
                    if (gameObject.activeSelf && _windowManager.OpenedWindows.Count == 1)
                    {
                        OnMapClick();
                    }

                    break;

                // The Reject action opens the leaderboard, matching the icon on that button.
                case PlayerActionTypes.Reject:
                    if (gameObject.activeSelf && _windowManager.OpenedWindows.Count == 1)
                    {
                        OnLeaderBoardClick();
                    }

                    break;
            }
        }

        /// <summary>
        /// Only the static headers are set here; the current-time line is built in Show, so it
        /// picks up a new language on the next Show.
        /// </summary>
        private void Localize()
        {
            _timeLeftHeaderText.text = _localizationSystem._("ui.window.final.time_left");
            _resorcesHeaderText.text = _localizationSystem._("ui.window.final.resource");
            _scoreHeaderText.text = _localizationSystem._("ui.window.final.score");
            _passedText.text = _localizationSystem._("ui.window.final.fail");
        }

        /// <summary>
        /// Leaves this window open and opens the restart window over it, passing -1 as its
        /// argument.
        /// </summary>
        private void OnReplayClick()
        {
            _windowManager.Show<RestartWindow.RestartWindow>(-1);
        }

        /// <summary>
        /// Hides this window before switching the game to the map state.
        /// </summary>
        private void OnMapClick()
        {
            _windowManager.Hide(this);
            _gameManager.ChangeState(GameState.Map);
        }

        private void OnLeaderBoardClick()
        {
            _windowManager.Show<LeaderBoardWindow.LeaderBoardWindow>();
        }

        private void OnDestroy()
        {
            _replayButton.onClick.RemoveAllListeners();
            _leaderBoardButton.onClick.RemoveAllListeners();
            _mapButton.onClick.RemoveAllListeners();
            _signalBus?.Unsubscribe<LocalizationChangedSignal>(Localize);
        }

        /// <summary>
        /// Called by Zenject after injection, so the window starts inactive.
        /// </summary>
        public void Initialize()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Formats only the minutes and seconds components of the span, so whole hours are dropped:
        /// 75 s gives 01:15 and 3725 s gives 02:05.
        /// </summary>
        public string FormatTime(double seconds)
        {
            TimeSpan t = TimeSpan.FromSeconds(seconds);
            return string.Format("{0:D2}:{1:D2}",
                t.Minutes,
                t.Seconds);
        }
    }
}
