/*
 * Runs the level-complete window. Show takes a WinWindowParams, fills the score, time and resource
 * texts, reveals the earned stars and puzzle piece with DOTween punch animations, and fades the
 * window in. Zenject calls Construct first to store services, add the CanvasGroup, register with
 * WindowManager and hook the three buttons and gamepad input; Initialize then deactivates the
 * object. The buttons and their gamepad actions share the same handlers, and OnPlayClick picks the
 * next game state from the level number and the game settings. Hide completes the reveal sequence
 * and fades the window out.
 */
using System;
using System.Linq;
using DG.Tweening;
using Game.Entities.Enums;
using Game.Helpers;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.ComicsManager;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.AnalyticsSystem;
using Game.Systems.LocalizationSystem;
using Game.UI.Buttons;
using Game.UI.GlobalCanvas;
using Game.UI.Interfaces;
using Game.UI.Windows.Interfaces;
using Game.UI.Windows.LeaderBoardWindow;
using Game.UI.Windows.RestartWindow;
using Game.UI.Windows.WinWindow.Components;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.WinWindow
{
    public class WinWindow : MonoBehaviour, IWindow, IInitializable
    {
        private string _localKitPreffix = "ui.window.win.";
        private bool _allowMovingForward;
        private CanvasGroup _canvasGroup;
        private ComicsManager _comicsManager;

        [SerializeField] private Text _currentTimeText;
        private GameManager _gameManager;
        private GamepadIcon _gamepadIcon;

        /// <summary>
        /// GameObjects of the _goals slots, collected once in Construct.
        /// </summary>
        private GameObject[] _goalContainers;
        [SerializeField] private WinGoalSlot[] _goals;
        [SerializeField] private Button _liderBoardButton;
        private LocalizationSystem _localizationSystem;

        [SerializeField] private Text _passedText;
        [SerializeField] private Button _playButton;
        [SerializeField] private Transform _puzzle;
        [SerializeField] private GameObject _puzzleGroup;
        [SerializeField] private Button _replayButton;

        [SerializeField] private Text _resorcesHeaderText;
        [SerializeField] private Text _resourcesText;
        private ISaveManager _saveManager;

        [SerializeField] private Text _scoreHeaderText;
        [SerializeField] private Text _scoreText;
        /// <summary>
        /// Reveal sequence built by Show; Hide jumps it to its end.
        /// </summary>
        private Sequence _sequence;

        [SerializeField] private Transform[] _shadowStar;

        private SignalBus _signalBus;
        [SerializeField] private SkeletonGraphic _skeletonGraphic;
        [SerializeField] private Transform[] _star;
        [SerializeField] private Text _timeLeftHeaderText;
        [SerializeField] private Text _timeLeftText;
        private WindowManager _windowManager;
        private WinWindowParams _winWindowParams;

        public void Initialize()
        {
            gameObject.SetActive(false);
        }

        public void Show(params object[] args)
        {
            // args must hold a WinWindowParams at index 0; an empty array or another type throws
            // before anything is shown.
            _winWindowParams = (WinWindowParams)args[0];
            _allowMovingForward = false;

            // Every star and the puzzle start hidden, so showing the window again replays the
            // reveal from scratch.
            _star.ForEach(x => x.gameObject.SetActive(false));
            _puzzle.gameObject.SetActive(false);

            // Total score is level score plus resources: 120 and 30 show "150".
            _scoreText.text = (_winWindowParams.LevelScore + _winWindowParams.Resources).ToString();
            _timeLeftText.text = _winWindowParams.LevelScore.ToString();
            _resourcesText.text = _winWindowParams.Resources.ToString();
            // The completion time goes through FormatTime, so it appears as minutes and seconds
            // inside the localized template.
            _currentTimeText.text =
                _localizationSystem._("ui.window.final.current_time", FormatTime(_winWindowParams.CompliteTime));
            _timeLeftHeaderText.text = _localizationSystem._("ui.window.final.time_left");
            _resorcesHeaderText.text = _localizationSystem._("ui.window.final.resource");
            _scoreHeaderText.text = _localizationSystem._("ui.window.final.score");
            _passedText.text = _localizationSystem._("ui.window.final.win");

            // Each punch lasts this many seconds and the stars play one after another, so three
            // stars take about 3 seconds.
            var delay = 1;
            // An EStar value not listed here builds no sequence and leaves _sequence as it was.
            switch (_winWindowParams.Star)
            {
                case EStar.OneStar:
                    // One star reveals only the element at index 2; two stars use indexes 0 and 1.
                    // The zero-length DOScale sets full scale right before each punch.
                    _sequence = DOTween.Sequence()
                        .AppendCallback(() => { _star[2].gameObject.SetActive(true); })
                        .Append(_star[2].DOScale(Vector3.one, 0))
                        .Append(_star[2].DOPunchScale(Vector3.one, delay, 3, 1f));
                    break;
                case EStar.TwoStars:
                    _sequence = DOTween.Sequence()
                        .AppendCallback(() => { _star[0].gameObject.SetActive(true); })
                        .Append(_star[0].DOScale(Vector3.one, 0))
                        .Append(_star[0].DOPunchScale(Vector3.one, delay, 3, 1f))
                        .AppendCallback(() => { _star[1].gameObject.SetActive(true); })
                        .Append(_star[1].DOScale(Vector3.one, 0))
                        .Append(_star[1].DOPunchScale(Vector3.one, delay, 3, 1f));
                    break;
                case EStar.ThreeStars:
                    _sequence = DOTween.Sequence()
                        .AppendCallback(() => { _star[0].gameObject.SetActive(true); })
                        .Append(_star[0].DOScale(Vector3.one, 0))
                        .Append(_star[0].DOPunchScale(Vector3.one, delay, 3, 1f))
                        .AppendCallback(() => { _star[1].gameObject.SetActive(true); })
                        .Append(_star[1].DOScale(Vector3.one, 0))
                        .Append(_star[1].DOPunchScale(Vector3.one, delay, 3, 1f))
                        .AppendCallback(() => { _star[2].gameObject.SetActive(true); })
                        .Append(_star[2].DOScale(Vector3.one, 0))
                        .Append(_star[2].DOPunchScale(Vector3.one, delay, 3, 1f));
                    break;
            }

            // The puzzle gets its own sequence that plays alongside the stars; _sequence then
            // refers to this one, which is the one Hide completes.
            if (_winWindowParams.Puzzle)
                _sequence = DOTween.Sequence()
                    .AppendCallback(() => { _puzzle.gameObject.SetActive(true); })
                    .Append(_puzzle.DOScale(Vector3.one, 0))
                    .Append(_puzzle.DOPunchScale(Vector3.one, delay, 3, 1f));

            // && binds tighter than ||: with FirstBonusLevel 30 and LastBonusLevel 35 the puzzle
            // group hides for levels 31 to 36, and also for CeBonusLevel + 1.
            if (_winWindowParams.CurrentLevel > _gameManager.GetGameSettings().FirstBonusLevel &&
                _winWindowParams.CurrentLevel <= _gameManager.GetGameSettings().LastBonusLevel + 1 ||
                _winWindowParams.CurrentLevel == _gameManager.GetGameSettings().CeBonusLevel + 1)
            {
                _puzzleGroup.SetActive(false);
            }
            else
            {
                _puzzleGroup.SetActive(true);
            }
            
            gameObject.SetActive(true);
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;

            // The skeleton starts hidden and is switched on by the delayed call below.
            _skeletonGraphic.gameObject.SetActive(false);
            // Puts the gamepad icon of each matching action on its button; skipped when no
            // provider was injected.
            _gamepadIcon?.GetGamepadIconImage(_playButton, PlayerActionTypes.Accept);
            _gamepadIcon?.GetGamepadIconImage(_replayButton, PlayerActionTypes.Square);
            _gamepadIcon?.GetGamepadIconImage(_liderBoardButton, PlayerActionTypes.Reject);
            
            // Killing any running fade first stops a half-done Hide from later deactivating the
            // window we are showing.
            _canvasGroup.DOKill();
            transform.DOComplete();
            // Two-second fade, so IsShowing stays false for most of it.
            _canvasGroup.DOFade(1, 2f);
            
            // The last argument makes the delay count real time, so it fires even at a time scale
            // of zero; the skeleton is then activated and faded to full over 3 seconds.
            DOVirtual.DelayedCall(.5f, () =>
            {
                _skeletonGraphic.gameObject.SetActive(true);
            }, true).OnComplete(() => _skeletonGraphic.DOFade(1f, 3f));

            // Tells input handling that a window is open.
            _signalBus.Fire(new InputWindowsSignal
            {
                IsWindowOpen = true
            });
        }

        public void Hide()
        {
            // Jumps the reveal to its final state so the stars are settled before the fade-out.
            DOTween.Complete(_sequence);
            _canvasGroup.DOComplete();
            // Interactivity and the active state are cleared only when the 0.2-second fade ends.
            _canvasGroup.DOFade(0, .2f).OnComplete(() =>
            {
                _canvasGroup.interactable = false;
                _canvasGroup.blocksRaycasts = false;

                gameObject.SetActive(false);
            });
        }

        public bool IsShowing()
        {
            // Requires alpha above 0.9 as well, so it is false until the fade-in is nearly done
            // and turns false early in a fade-out.
            return _canvasGroup.interactable && _canvasGroup.alpha > .9f;
        }

        public void AllowMovingForward(bool flag)
        {
            _allowMovingForward = flag;
        }

        [Inject]
        public void Construct(WindowManager windowManager,
            GameManager gameManager,
            ISaveManager saveManager,
            IUIIconLocator iconLocator,
            LocalizationSystem localizationSystem,
            SignalBus signalBus,
            ComicsManager comicsManager,
            GamepadIcon gamepadIconProvider)
        {
            _comicsManager = comicsManager;
            _saveManager = saveManager;
            _gameManager = gameManager;
            _windowManager = windowManager;
            _localizationSystem = localizationSystem;
            _signalBus = signalBus;

            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            _canvasGroup.alpha = 0f;
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
            _gamepadIcon = gamepadIconProvider;

            _windowManager.RegisterWindow(this);

            // Copies each goal slot's GameObject into _goalContainers.
            var temp = new System.Collections.Generic.List<GameObject>();
            _goals.ForEach(x => temp.Add(x.gameObject));
            _goalContainers = temp.ToArray();
            temp.Clear();
            
            // Each button gets its handler plus a click sound; the gamepad path in OnInputDown
            // calls the same handlers without the sound.
            _playButton.onClick.AddListener(OnPlayClick);
            _playButton.onClick.AddListener(() =>
            {
                _signalBus.Fire(new UIAudioPlaySignal
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
            });
            _liderBoardButton.onClick.AddListener(OnLeaderClick);
            _liderBoardButton.onClick.AddListener(() =>
            {
                _signalBus.Fire(new UIAudioPlaySignal
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
            });
            _replayButton.onClick.AddListener(OnReplayClick);
            _replayButton.onClick.AddListener(() =>
            {
                _signalBus.Fire(new UIAudioPlaySignal
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
            });

            _signalBus?.Subscribe<LocalizationChangedSignal>(Localize);
            // Input signals arrive for as long as the object exists, so OnInputDown checks
            // activeSelf itself.
            _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);

            Localize();
        }

        private void OnInputDown(InputKeyDownSignal signal)
        {
            switch (signal.ActionType)
            {
                case PlayerActionTypes.Accept:
                    // Acts only when this object is active and WindowManager lists exactly one
                    // open window, so presses are ignored while another window is open as well.
                    if (gameObject.activeSelf && _windowManager.OpenedWindows.Count == 1)
                        OnPlayClick();
                    break;
                case PlayerActionTypes.Square:
                    if (gameObject.activeSelf && _windowManager.OpenedWindows.Count == 1)
                        OnReplayClick();
                    break;
                // The Reject action opens the leaderboard, matching the icon Show draws on that
                // button.
                case PlayerActionTypes.Reject:
                    if (gameObject.activeSelf && _windowManager.OpenedWindows.Count == 1)
                        OnLeaderClick();
                    break;
            }
        }
        
        private void Localize()
        {

        }

        private void OnPlayClick()
        {
            // These four settings decide where play continues after this level.
            int chapterLength = _gameManager.GetGameSettings().ChapterLength;
            int firstBonusLevel = _gameManager.GetGameSettings().FirstBonusLevel;
            int lastBonusLevel = _gameManager.GetGameSettings().LastBonusLevel;
            int maxLevel = _gameManager.GetGameSettings().MaxLevel;

            // This branch always returns, since its inner tests cover every level: with MaxLevel
            // 40, level 41 enters and picks comics 6 if LastBonusLevel is 35, or comics 4 if it is
            // 50.
            if(_winWindowParams.CurrentLevel - 1 == maxLevel || _winWindowParams.CurrentLevel == firstBonusLevel)
            {
                if(_winWindowParams.CurrentLevel > lastBonusLevel)
                {
                    // In both comics paths the window hides before the state changes, while the
                    // paths below hide after it.
                    _windowManager.Hide(this);
                    _saveManager.GetActiveStorage().SetCurrentComics(6);
                    _gameManager.ChangeState(GameState.Comics);
                    return;
                }
                else if(_winWindowParams.CurrentLevel <= lastBonusLevel)
                {
                    _windowManager.Hide(this);
                    _saveManager.GetActiveStorage().SetCurrentComics(4);
                    _gameManager.ChangeState(GameState.Comics);
                    return;
                }
            }

            // Chapter end: with current chapter 2 and ChapterLength 10, level 30 returns to the
            // map when it is below FirstBonusLevel.
            if(_winWindowParams.CurrentLevel == _saveManager.GetActiveStorage().GetCurrentChapter() * chapterLength + chapterLength && _winWindowParams.CurrentLevel < firstBonusLevel)
            {
                _gameManager.ChangeState(GameState.Map);
            }
            else if(_winWindowParams.CurrentLevel >= firstBonusLevel && _winWindowParams.CurrentLevel <= lastBonusLevel+1 ||_winWindowParams.CurrentLevel > maxLevel)
            {
                _gameManager.ChangeState(GameState.Map);
            }
            else
            {
                _gameManager.ChangeState(GameState.LevelLoading);
            }

            _windowManager.Hide(this);
        }

        private void OnReplayClick()
        {
            // Opens RestartWindow with CurrentLevel - 1 and does not hide this window.
            _windowManager.Show<RestartWindow.RestartWindow>(_winWindowParams.CurrentLevel - 1);
        }

        private void OnLeaderClick()
        {
            // The leaderboard gets CurrentLevel unchanged, unlike the restart window.
            _windowManager.Show<LeaderBoardWindow.LeaderBoardWindow>(new LeaderBoardWindowParams
            {
                Level = _winWindowParams.CurrentLevel
            });
        }

        private void OnDestroy()
        {
            // Clears all button listeners and both signal subscriptions so nothing calls into the
            // destroyed window.
            _playButton.onClick.RemoveAllListeners();
            _replayButton.onClick.RemoveAllListeners();
            _liderBoardButton.onClick.RemoveAllListeners();
            _signalBus.Unsubscribe<InputKeyDownSignal>(OnInputDown);
            _signalBus?.Unsubscribe<LocalizationChangedSignal>(Localize);
        }

        public string FormatTime(double seconds)
        {
            // Only the Minutes and Seconds parts are used, so hours are dropped and fractions cut
            // off: 75.9 gives "01:15", and 3700 gives "01:40".
            var t = TimeSpan.FromSeconds(seconds);

            return $"{t.Minutes:D2}:{t.Seconds:D2}";
        }
    }
}
