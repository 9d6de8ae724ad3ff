/*
 * A paged leaderboard. Page 0 ranks overall score and page p > 0 shows level index p - 1. Each
 * page merges scores from the saved profiles with sample entries from FakeData and shows at most
 * five rows. Paging comes from the buttons or the gamepad bumpers and wraps at both ends. The
 * bounds depend on the game settings and the build type. For pages above 0, level settings are
 * requested from the provider, and the table is drawn in its callback. Show and Hide fade the
 * window and fire InputWindowsSignal so input handling knows a window is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.LevelCompletedManager;
using Game.Managers.LevelSettingsManager;
using Game.Managers.SaveManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.VersionManager;
using Game.UI.Buttons;
using Game.UI.Windows.Interfaces;
using Game.Systems.LocalizationSystem;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.LeaderBoardWindow
{
    public class LeaderBoardWindow : MonoBehaviour, IWindow, IInitializable
    {
        [SerializeField] private Button _cancelButton;
        [SerializeField] private Button _roolLeftButton;
        [SerializeField] private Button _rootRightButton;
        [SerializeField] private Text[] _profileColumn;
        [SerializeField] private Text[] _scoreColumn;
        [SerializeField] private Text[] _timeColumn;
        [SerializeField] private Text _description;
        [SerializeField] private Text _headerLeaderBoard;
        [SerializeField] private Text _headerProfile;
        [SerializeField] private Text _headerScore;
        [SerializeField] private Text _headerTime;
        [SerializeField] private CanvasGroup _textCanvasGroup;
        private FakeData _fakeData;
        private GameManager _gameManager;
        private GamepadIcon _gamepadIcon;
        private GameManager.GameSettings _gameSettings;
        private LevelCompletedManager _levelCompletedManager;
        private LocalizationSystem _localizationSystem;
        private CanvasGroup _canvasGroup;
        private WindowManager _windowManager;
        private ISaveManager _saveManager;
        private int _pageCounter;
        private SignalBus _signalBus;
        private VersionManagerInstaller.GameVersion _version;
        private ILevelSettingsProvider _levelSettingsProvider;
        private LevelSettings _levelSettings;

        /// <summary>
        /// Runs Hide once at startup, so the window starts fading toward hidden and may fire the
        /// closed-window signal. The headers are localized only here, at startup.
        /// </summary>
        void IInitializable.Initialize()
        {
            gameObject.SetActive(false);
            Hide();
            _headerLeaderBoard.text = _localizationSystem._("ui.leaderboard.header");
            _headerProfile.text = _localizationSystem._("ui.mainmenu.profiles");
            _headerScore.text = _localizationSystem._("ui.leaderboard.score");
            _description.text = _localizationSystem._("ui.leaderboard.general_rating");
        }

        public void Hide()
        {
            DOTween.Complete(_canvasGroup);
            DOTween.Complete(_textCanvasGroup);
            _canvasGroup.interactable = false;
            _canvasGroup.blocksRaycasts = false;
            _textCanvasGroup.DOFade(0, 0.15f);
            _canvasGroup.DOFade(0, 0.3f).OnComplete(() => { gameObject.SetActive(false); });
            // The closed-window signal is skipped when the last saved game state is Gameplay.
            if (_saveManager.GetActiveStorage().GetLastGameState() != GameState.Gameplay)
               _signalBus.Fire(new InputWindowsSignal {IsWindowOpen = false});
        }

        public void Show(params object[] args)
        {
            // Any argument that is not a LeaderBoardWindowParams, or no argument at all, opens
            // page 0. Otherwise Level is used directly as the page number.
            var param = args.Length == 0 ? null : args[0] as LeaderBoardWindowParams;
            if (param != null)
                _pageCounter = param.Level;
            else
                _pageCounter = 0;

            _gamepadIcon?.GetGamepadIconImage(_cancelButton, PlayerActionTypes.Reject);
            _gamepadIcon?.GetGamepadIconImage(_roolLeftButton, PlayerActionTypes.LeftBumper);
            _gamepadIcon?.GetGamepadIconImage(_rootRightButton, PlayerActionTypes.RightBumper);
            DOTween.Complete(_textCanvasGroup);
            DOTween.Complete(_canvasGroup);
            DOTween.Complete(transform);
            gameObject.SetActive(true);
            _canvasGroup.interactable = true;
            _textCanvasGroup.DOFade(1, 0.3f);
            // Raycasts are enabled only after the 0.3 s fade-in. The gamepad Reject check needs
            // blocksRaycasts, so cancelling during the fade-in is ignored.
            _canvasGroup.DOFade(1, 0.3f).OnComplete(() => { _canvasGroup.blocksRaycasts = true; });
            PageController(_pageCounter);
            _signalBus.Fire(new InputWindowsSignal {IsWindowOpen = true});
        }


        public bool IsShowing()
        {
            return _canvasGroup.interactable;
        }

        [Inject]
        public void Construct(WindowManager windowManager, ISaveManager saveManager,
            LocalizationSystem localizationSystem, GameManager gameManager,
            ILevelSettingsProvider levelSettingsProvider, LevelCompletedManager levelCompletedManager,
            SignalBus signalBus, GamepadIcon gamepadIconProvider, VersionManagerInstaller.GameVersion version)
        {
            _version = version;
            _signalBus = signalBus;
            _levelSettingsProvider = levelSettingsProvider;
            _gamepadIcon = gamepadIconProvider;
            _cancelButton.onClick.AddListener(OnCancelClick);
            _roolLeftButton.onClick.AddListener(RoolLeftClick);
            _rootRightButton.onClick.AddListener(RoolRightClick);
            _roolLeftButton.onClick.AddListener(() =>
            {
                _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
            });
            _rootRightButton.onClick.AddListener(() =>
            {
                _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
            });
            _cancelButton.onClick.AddListener(() =>
            {
                _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
            });
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            _windowManager = windowManager;
            _windowManager.RegisterWindow(this);
            _saveManager = saveManager;
            _localizationSystem = localizationSystem;
            _gameManager = gameManager;
            _levelCompletedManager = levelCompletedManager;
            _fakeData = new FakeData(_localizationSystem, levelSettingsProvider);
            _gameSettings = _gameManager.GetGameSettings();
            // Gamepad input arrives through this signal for the whole life of the window.
            _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
        }

        public void OnInputDown(InputKeyDownSignal signal)
        {
            switch (signal.ActionType)
            {
                case PlayerActionTypes.LeftBumper:
                    // Bumper paging acts only while the signal reports an open window and this
                    // object is active.
                    if (!signal.IsSomeWindowOpen || !gameObject.activeSelf)
                        break;
                    _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
                    RoolLeftClick();
                    break;
                case PlayerActionTypes.RightBumper:
                    if (!signal.IsSomeWindowOpen || !gameObject.activeSelf)
                        break;
                    _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
                    RoolRightClick();
                    break;
                case PlayerActionTypes.Reject:
                    // Cancel also waits for blocksRaycasts, which is set at the end of the
                    // fade-in.
                    if (!signal.IsSomeWindowOpen || !gameObject.activeSelf || !_canvasGroup.blocksRaycasts)
                        break;
                    _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
                    OnCancelClick();
                    break;
            }
        }

        private void OnCancelClick()
        {
            _windowManager.Hide(this);
        }

        /// <summary>
        /// Moves one page back. Below page 0 it wraps to the last page for the build type:
        /// CeBonusLevel + 1 for builds other than release_level_C, otherwise LastBonusLevel + 1.
        /// </summary>
        public void RoolLeftClick()
        {
            if (_pageCounter > 0)
            {
                _pageCounter--;
                PageController(_pageCounter);
            }
            else if (_version.BuildType != VersionManagerInstaller.GameBuildType.release_level_C)
            {
                PageController(_pageCounter = _gameManager.GetGameSettings().CeBonusLevel + 1);
            }
            else PageController(_pageCounter = _gameManager.GetGameSettings().LastBonusLevel + 1);
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||. The page advances while it is below LastBonusLevel +
        /// 1, or, on builds other than release_level_C, while it is at most MaxLevel + 1, so those
        /// builds reach page MaxLevel + 2. For example, on release_level_C with LastBonusLevel 9,
        /// pages 0 to 10 go forward and page 10 wraps to 0.
        /// </summary>
        public void RoolRightClick()
        {
            if (_pageCounter < _gameManager.GetGameSettings().LastBonusLevel + 1 ||
                _version.BuildType != VersionManagerInstaller.GameBuildType.release_level_C &&
                _pageCounter <= _gameManager.GetGameSettings().MaxLevel + 1)
            {
                _pageCounter++;
                PageController(_pageCounter);
            }
            else PageController(_pageCounter = 0);
        }

        /// <summary>
        /// Page 0 draws at once. Other pages draw only when the provider invokes the callback with
        /// the settings for level pageNumber - 1. Page 0 passes FakeData whatever level settings
        /// were loaded last.
        /// </summary>
        private void PageController(int pageNumber)
        {
            if (pageNumber == 0)
            {
                UpdatePage(pageNumber);
                return;
            }

            _levelSettingsProvider.GetLevelSettings(pageNumber - 1, delegate(LevelSettings levelSettings)
            {
                _levelSettings = levelSettings;
                UpdatePage(pageNumber);
            });
        }

        /// <summary>
        /// The table is cleared before being refilled. The description and time header are driven
        /// by _pageCounter, not by the pageNumber argument.
        /// </summary>
        private void UpdatePage(int pageNumber)
        {
            ClearTable();
            TimeHeader(_pageCounter);

            var column = new Dictionary<string, int>();
            // Profile scores fill the dictionary first, so they take priority over samples with
            // the same name.
            column = pageNumber == 0 ? GetAllScoreTables() : GetScoreByLevelTables(pageNumber - 1);

            // Sample entries are added after the profile entries. A sample whose name equals a
            // profile's display name is skipped.
            foreach (var rating in _fakeData.GetFakeScoreTable(pageNumber, _levelSettings))
                if (!column.ContainsKey(rating.Key))
                    column.Add(rating.Key, rating.Value);

            // Keeps the five highest scores.
            var generalRaiting = GetGeneralRaiting(5, column);
            // Pages 1 and 2 skip the sorting and take the first five entries in dictionary
            // enumeration order.
            if (pageNumber == 1 || pageNumber == 2) generalRaiting = column.Take(5);
            ShowTable(generalRaiting, pageNumber);
        }

        /// <summary>
        /// Sorts ascending by score and then reverses, giving descending order. For example, {A:30,
        /// B:50, C:10} becomes B, A, C. List.Sort is not stable, so the order of tied scores is not
        /// fixed.
        /// </summary>
        protected IEnumerable<KeyValuePair<string, int>> GetGeneralRaiting(int columnCount,
            Dictionary<string, int> column)
        {
            var allColumn = column.ToList();
            allColumn.Sort((pair1, pair2) => pair1.Value.CompareTo(pair2.Value));
            allColumn.Reverse();
            return allColumn.Take(columnCount);
        }

        /// <summary>
        /// Returns 0 when the profile is unknown or has no record for that level.
        /// </summary>
        private int GetLevelScoreByProfiles(string profileName, int level)
        {
            var score = 0;
            var profileInfo = _levelCompletedManager.GetProfileInfo(profileName);
            if (profileInfo != null)
                if (profileInfo.ProfileData.ContainsKey(level))
                    score = profileInfo.ProfileData[level].Score;
            return score;
        }

        /// <summary>
        /// Sums each profile's scores across levels and keys the result by its display name.
        /// Profiles with a total of 0 or less are left out. Two references with the same display
        /// name and positive totals make Dictionary.Add throw.
        /// </summary>
        private Dictionary<string, int> GetAllScoreTables()
        {
            var dicColumn = new Dictionary<string, int>();
            var references = _saveManager.GetAvailableStorageReferences();
            foreach (var storageReference in references)
            {
                var totalScore = 0;
                var profileName = storageReference.DisplayName;
                if (_levelCompletedManager.GetProfileInfo(profileName) != null)
                    totalScore = _levelCompletedManager.GetAllProfileScore(profileName);
                if (totalScore > 0)
                    dicColumn.Add(profileName, totalScore);
            }
            return dicColumn;
        }

        private Dictionary<string, int> GetScoreByLevelTables(int level)
        {
            var dicColumn = new Dictionary<string, int>();
            var references = _saveManager.GetAvailableStorageReferences();
            foreach (var storageReference in references)
            {
                var profileName = storageReference.DisplayName;
                // Only profiles with a positive score on this level get a row. The score is looked
                // up a second time for the Add.
                if (GetLevelScoreByProfiles(profileName, level) > 0)
                    dicColumn.Add(profileName, GetLevelScoreByProfiles(profileName, level));
            }
            return dicColumn;
        }

        private float GetLevelTimeByProfiles(string profileName, int level)
        {
            var time = 0f;
            var profileInfo = _levelCompletedManager.GetProfileInfo(profileName);
            if (profileInfo != null)
                if (profileInfo.ProfileData.ContainsKey(level))
                    time = profileInfo.ProfileData[level].Time;
            return time;
        }

        /// <summary>
        /// Only the minutes and seconds parts are shown. For example, 3725 s is 1:02:05 and
        /// displays as "02:05". Fractions of a second are dropped.
        /// </summary>
        public string FormatTime(double seconds)
        {
            var t = TimeSpan.FromSeconds(seconds);
            return $"{t.Minutes:D2}:{t.Seconds:D2}";
        }

        /// <summary>
        /// The time header appears only from page 3 up, the same pages where ShowTable fills times.
        /// For page p &gt; 0, L = p - 1 is the level index, and the branch is chosen by comparing L
        /// or p with the bonus bounds from the game settings. Chapter length comes from the
        /// settings cached in Construct.
        /// </summary>
        public void TimeHeader(int key)
        {
            _headerTime.text = key >= 3 ? _localizationSystem._("ui.mainmenu.time") : "";
            if (key <= 0)
            {
                _description.text = _localizationSystem._("ui.leaderboard.general_rating");
                return;
            }

            // Regular levels before the bonus range show as chapter.level, both one-based. For
            // example, with ChapterLength 10, page 13 gives L = 12, which shows as "2.3".
            if (_pageCounter - 1 < _gameManager.GetGameSettings().FirstBonusLevel)
            {
                var chapter = (_pageCounter - 1) / _gameSettings.ChapterLength;
                var levelNumber = (_pageCounter - 1) % _gameSettings.ChapterLength;
                _description.text = _localizationSystem._("ui.leaderboard.level",
                    string.Format("{0}.{1}", chapter + 1, levelNumber + 1));
            }
            else if (_pageCounter - 1 > _gameManager.GetGameSettings().LastBonusLevel &&
                     _pageCounter - 1 <= _gameManager.GetGameSettings().MaxLevel)
            {
                // Levels after the last bonus level are numbered from p - 5. For example, with
                // ChapterLength 10, page 25 gives 20, which shows as "3.1".
                var chapter = (_pageCounter - 5) / _gameSettings.ChapterLength;
                var levelNumber = (_pageCounter - 5) % _gameSettings.ChapterLength;
                _description.text = _localizationSystem._("ui.leaderboard.level",
                    string.Format("{0}.{1}", chapter + 1, levelNumber + 1));
            }
            else if (_pageCounter >= _gameManager.GetGameSettings().CeBonusLevel)
            {
                // At or beyond CeBonusLevel, the bonus number is (p - 5) / ChapterLength using
                // integer division.
                var levelNumber = (_pageCounter - 5) / _gameSettings.ChapterLength;
                _description.text = _localizationSystem._("ui.leaderboard.level", "");
                _description.text += _localizationSystem._("ui.window.level.lvl.bonus",
                    string.Format("{0}", levelNumber));
            }
            else
            {
                // The remaining bonus pages number the level as ((p - 1) % ChapterLength) % 10 +
                // 1.
                var levelNumber = (_pageCounter - 1) % _gameSettings.ChapterLength;
                _description.text = _localizationSystem._("ui.leaderboard.level", "");
                _description.text += _localizationSystem._("ui.window.level.lvl.bonus",
                    string.Format("{0}", levelNumber % 10 + 1));
            }
        }

        /// <summary>
        /// Writes one row per entry, starting at row 0. Callers pass at most five entries, and
        /// ClearTable expects at least five cells in each column.
        /// </summary>
        private void ShowTable(IEnumerable<KeyValuePair<string, int>> table, int pageNumber)
        {
            var i = 0;
            foreach (var item in table)
            {
                //Profile name
                var name = item.Key;
                // Scores above 9999 are shown in thousands with three decimals. For example, 12345
                // becomes "12.345", and a comma separator from the current culture is turned into
                // a dot.
                _profileColumn[i].text = name;
                //Profile score
                _scoreColumn[i].text = item.Value > 9999
                    ? ((float) item.Value / 1000).ToString("N3").Replace(",", ".")
                    : item.Value.ToString();
                _fakeData.InitFakeUserList();
                // Time is filled only from page 3 up. Sample names get a time from FakeData for
                // their row index, and profiles get their stored time for level pageNumber - 1.
                if (pageNumber > 2)
                {
                    if (_fakeData.FakeUserList.Contains(name))
                        _timeColumn[i].text =
                            FormatTime(_fakeData.GetTimeForFakeAccount(pageNumber - 1, i, _levelSettings));
                    else
                        _timeColumn[i].text = FormatTime(GetLevelTimeByProfiles(name, pageNumber - 1));
                }

                i++;
            }
        }

        /// <summary>
        /// Empties rows 0 to 4 in all three columns, so stale entries from the previous page
        /// disappear when the new table is shorter.
        /// </summary>
        private void ClearTable()
        {
            for (var i = 0; i <= 4; i++)
            {
                _profileColumn[i].text = "";
                _scoreColumn[i].text = "";
                _timeColumn[i].text = "";
            }
        }
    }
}
