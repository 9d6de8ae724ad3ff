/*
 * Drives the main-menu chapter button. When the saved current chapter is locked, the button is
 * disabled and its label greyed out. On a click or the gamepad Accept action, it either plays the
 * intro comics on a first run or picks a starting level and switches to the map. Unlock state
 * depends on completed levels minus completed bonus levels, so Construct counts those bonus levels
 * once into _completedBonusLevelsCount, which IsChapterUnlocked and OnChapterButton both subtract.
 * Chapter-updated and dev-mode signals re-run ChangeButtonAvailability, and Dispose removes the
 * four subscriptions made in Construct.
 */
using Game.Helpers.DevModeManager;
using Game.Helpers.Signals;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.LevelCompletedManager;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.LocalizationSystem;
using Game.UI.Windows;
using Sirenix.OdinInspector;
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.UI.Buttons
{
    /// <summary>
    /// Chapter Button
    /// </summary>
    public class UIChapterButton : MonoBehaviour, IDisposable
    {
        private DevModeManager _devModeManager;
        private GameManager _gameManager;
        private LevelCompletedManager _levelCompletedManager;
        private LocalizationSystem _localizationSystem;
        private String _profileName;
        private ISaveManager _saveManager;
        private SignalBus _signalBus;
        private WindowManager _windowManager;
        private Button _chapterButton;
        private Text _chapterText;
        /// <summary>
        /// Completed levels in the bonus range, counted once in Construct and not refreshed
        /// afterwards; it is subtracted so bonus levels do not count toward chapter unlocks.
        /// </summary>
        private int _completedBonusLevelsCount;

        public void Dispose()
        {
            _signalBus.Unsubscribe<InputKeyDownSignal>(OnInputDown);
            _signalBus.Unsubscribe<LocalizationChangedSignal>(OnLocalize);
            _signalBus.Unsubscribe<ChapterUpdatedSignal>(OnChapterUpdated);
            _signalBus.Unsubscribe<DevModeChangedSignal>(OnDevModeChanged);
        }

        /// <summary>
        /// The button and text are bound by the Zenject ids shown; the gamepad icon provider may be
        /// null, hence the null-conditional call below.
        /// </summary>
        [Inject]
        public void Construct([Inject(Id = "ChapterButton")] Button chapterButton,
            [Inject(Id = "ChapterText")] Text chapterText,
            LevelCompletedManager levelCompletedManager, WindowManager windowManager,
            LocalizationSystem localizationSystem, SignalBus signalBus, ISaveManager saveManager, GameManager gameManager, DevModeManager devModeManager, GamepadIcon gamepadIconProvider)
        {
            _devModeManager = devModeManager;
            _gameManager = gameManager;
            _signalBus = signalBus;
            _saveManager = saveManager;
            _localizationSystem = localizationSystem;
            _chapterText = chapterText;
            _windowManager = windowManager;
            _levelCompletedManager = levelCompletedManager;
            _chapterButton = chapterButton;
            
            _chapterButton.onClick.AddListener(OnChapterButton);
            // Added after OnChapterButton, so within one click the chapter logic runs before the
            // click sound is fired.
            _chapterButton.onClick.AddListener(() =>
            {
                _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
            });

            _profileName = _saveManager.GetActiveStorageReference().DisplayName;
            gamepadIconProvider?.GetGamepadIconImage(_chapterButton, PlayerActionTypes.Accept);
            _signalBus.Subscribe<LocalizationChangedSignal>(OnLocalize);
            _signalBus.Subscribe<ChapterUpdatedSignal>(OnChapterUpdated);
            _signalBus.Subscribe<DevModeChangedSignal>(OnDevModeChanged);
            OnLocalize();
            
            _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
            
            string displayName;
            displayName = _saveManager.GetActiveStorageReference().DisplayName;

            // The loop bound is LastBonusLevel + 1 exclusive, so both ends are included: with
            // FirstBonusLevel 40 and LastBonusLevel 44, levels 40 through 44 are checked, five in
            // all.
            for (int i = _gameManager.GetGameSettings().FirstBonusLevel;
                i < _gameManager.GetGameSettings().LastBonusLevel + 1;
                i++)
            {
                if (levelCompletedManager.CheckCompliteLevel(displayName, i))
                {
                    _completedBonusLevelsCount++;
                }
            }

            // When the stored current chapter is 4, the bonus count is reset to zero, so completed
            // bonus levels then count in full in the unlock and level checks.
            if (_saveManager.GetActiveStorage().GetCurrentChapter() == 4)
            {
                _completedBonusLevelsCount = 0;
            }

            var currentChapter = _saveManager.GetActiveStorage().GetCurrentChapter();
            ChangeButtonAvailability(currentChapter);
        }

        void OnDevModeChanged(DevModeChangedSignal signal)
        {
            var currentChapter = _saveManager.GetActiveStorage().GetCurrentChapter();
            ChangeButtonAvailability(currentChapter);
        }

        void OnChapterUpdated(ChapterUpdatedSignal signal)
        {
            ChangeButtonAvailability(signal.Chapter);
        }

        void ChangeButtonAvailability(int chapter)
        {
            // When locked, the button stops taking clicks and the label tweens over 0.1 seconds to
            // grey at alpha 0.6; when unlocked, the button is re-enabled and the label tweens back
            // to white.
            if (!IsChapterUnlocked(chapter))
            {
                _chapterButton.interactable = false;
                _chapterText.DOColor(new Color(0.5f, 0.5f, 0.5f, 0.6f), 0.1f);
                return;
            }

            _chapterButton.interactable = true;
            _chapterText.DOColor(Color.white, 0.1f);
        }

        bool IsChapterUnlocked(int chapter)
        {
            // Chapter n needs ChapterLength * n non-bonus completions: with ChapterLength 10,
            // chapter 2 unlocks at 20 and chapter 0 needs none. Dev mode skips the check entirely.
            int levelCompleted = _levelCompletedManager.GetLevelCompletedCount(_saveManager.GetActiveStorageReference().DisplayName) - _completedBonusLevelsCount;

            if (!_devModeManager.DevModeFlag && levelCompleted < _gameManager.GetGameSettings().ChapterLength * chapter)
            {
                return false;
            }

            return true;
        }
        
        
        /// <summary>
        /// On input down
        /// </summary>
        /// <param name="signal"> Signal model containing the enum PlayerActionTypes and some booleans, used to track input actions by key codes </param>
        public void OnInputDown(InputKeyDownSignal signal)
        {
            // Accept acts like a click only while no window is open; OnChapterButton still checks
            // the lock, so on a locked chapter this only plays the sound.
            if (signal.ActionType == PlayerActionTypes.Accept && !signal.IsSomeWindowOpen)
            {
                _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
                OnChapterButton();
            }
        }

        private void OnLocalize()
        {
            _chapterText.text = _localizationSystem._("ui.mainmenu.chapterbutton");
        }

        private void OnChapterButton()
        {
            int currentChapter = _saveManager.GetActiveStorage().GetCurrentChapter();
            // The first run is recognised only when the common storage has no first-event flag and
            // the chapter is 0. Both the common and the active profile storage are marked so the
            // comics play once, and the method returns before any level is chosen.
            if (!_saveManager.GetCommonStorage().GetFirstEvent() && currentChapter == 0)
            {
                _saveManager.GetCommonStorage().SetFirstEvent();
                _saveManager.GetActiveStorage().SetFirstEvent();
                _gameManager.ChangeState(GameState.Comics);
                _saveManager.GetActiveStorage().SetCurrentChapter(0);
                return;
            }
            
            int levelCompleted = _levelCompletedManager.GetLevelCompletedCount(_saveManager.GetActiveStorageReference().DisplayName) - _completedBonusLevelsCount;

            // Same test as the button state, so input arriving through OnInputDown cannot enter a
            // locked chapter.
            if (!IsChapterUnlocked(currentChapter))
            {
                return;
            }

            int firstBonusLevel = _gameManager.GetGameSettings().FirstBonusLevel;
            int lastBonusLevel = _gameManager.GetGameSettings().LastBonusLevel;
            int maxLevel = _gameManager.GetGameSettings().MaxLevel;

            // The first of three cases for choosing the level applies when MaxLevel exceeds
            // LastBonusLevel and the chapter equals (MaxLevel - 5) / ChapterLength in integer
            // division. It sets chapter * ChapterLength plus the bonus range length: chapter 4,
            // length 10 and bonus levels 40..44 give 4 * 10 + 5 = 45.
            if (maxLevel > lastBonusLevel &&
                currentChapter == (maxLevel - 5) / _gameManager.GetGameSettings().ChapterLength)
            {
                int lenght = lastBonusLevel - firstBonusLevel + 1;
                _saveManager.GetActiveStorage().SetCurrentLevel(currentChapter *
                                                                _gameManager.GetGameSettings().ChapterLength +
                                                                lenght);
            }
            else if (levelCompleted <= _gameManager.GetGameSettings().ChapterLength * (currentChapter + 1) - 1 &&
                     levelCompleted > _gameManager.GetGameSettings().ChapterLength * currentChapter - 1)
            {
                int nextLvl = levelCompleted;
                _saveManager.GetActiveStorage().SetCurrentLevel(nextLvl);
            }
            else if (levelCompleted > _gameManager.GetGameSettings().ChapterLength * (currentChapter + 1) - 1 ||
                     levelCompleted < _gameManager.GetGameSettings().ChapterLength * currentChapter - 1)
            {
                int nextLvl = _gameManager.GetGameSettings().ChapterLength * currentChapter;
                _saveManager.GetActiveStorage().SetCurrentLevel(nextLvl);
            }

            // Reached on every path that did not return, including the case where no level was set
            // above.
            _gameManager.ChangeState(GameState.Map);
        }
    }
}
