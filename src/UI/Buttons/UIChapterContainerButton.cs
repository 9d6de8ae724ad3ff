/*
 * Handles a chapter entry button that is taken from its own GameObject. A click either starts the
 * intro comics on the first run or picks the level to open in the saved current chapter and
 * switches to the map. Construct counts completed bonus levels once, so they can be subtracted
 * from the completed total both in the lock check and in choosing the level. This button does not
 * change its own interactable state or listen to signals; on a locked chapter it just ignores the
 * click.
 */
using Game.Helpers.DevModeManager;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.LevelCompletedManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.LocalizationSystem;
using Game.UI.Windows;
using Sirenix.OdinInspector;
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Buttons
{
    /// <summary>
    /// Chapter Container Button
    /// </summary>
    public class UIChapterContainerButton : MonoBehaviour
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
        /// <summary>
        /// Completions in the bonus range counted in Construct, and zeroed when the stored chapter
        /// is 4.
        /// </summary>
        private int _completedBonusLevelsCount;

        /// <summary>
        /// Construct
        /// </summary>
        [Inject]
        public void Construct(LevelCompletedManager levelCompletedManager, WindowManager windowManager,
            LocalizationSystem localizationSystem, SignalBus signalBus, ISaveManager saveManager, GameManager gameManager, DevModeManager devModeManager)
        {
            _devModeManager = devModeManager;
            _gameManager = gameManager;
            _signalBus = signalBus;
            _saveManager = saveManager;
            _localizationSystem = localizationSystem;
            _windowManager = windowManager;
            _levelCompletedManager = levelCompletedManager;
            
            // Needs a Button component on the same GameObject.
            _chapterButton = GetComponent<Button>();
            _chapterButton.onClick.AddListener(OnChapterButton);
            // Listener order means the chapter logic runs first and the click sound second.
            _chapterButton.onClick.AddListener(() =>
            {
                _signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
            });
            
            _profileName = _saveManager.GetActiveStorageReference().DisplayName;
            
            string displayName;
            displayName = _saveManager.GetActiveStorageReference().DisplayName;

            // The bound LastBonusLevel + 1 is exclusive, so both FirstBonusLevel and
            // LastBonusLevel are checked.
            for (int i = _gameManager.GetGameSettings().FirstBonusLevel;
                i < _gameManager.GetGameSettings().LastBonusLevel + 1;
                i++)
            {
                if (_levelCompletedManager.CheckCompliteLevel(displayName, i))
                {
                    _completedBonusLevelsCount++;
                }
            }

            if (_saveManager.GetActiveStorage().GetCurrentChapter() == 4)
            {
                _completedBonusLevelsCount = 0;
            }
        }

        private void OnChapterButton()
        {
            int currentChapter = _saveManager.GetActiveStorage().GetCurrentChapter();

            // First run only: both storages are flagged so the comics play once, and the chapter
            // stays at 0.
            if (!_saveManager.GetCommonStorage().GetFirstEvent() && currentChapter == 0)
            {
                _saveManager.GetCommonStorage().SetFirstEvent();
                _saveManager.GetActiveStorage().SetFirstEvent();
                _gameManager.ChangeState(GameState.Comics);
                _saveManager.GetActiveStorage().SetCurrentChapter(0);
                return;
            }
            
            int levelCompleted = _levelCompletedManager.GetLevelCompletedCount(_saveManager.GetActiveStorageReference().DisplayName) - _completedBonusLevelsCount;

            // A click is ignored when dev mode is off, the chapter is not 0 and non-bonus
            // completions fall below ChapterLength * chapter; with length 10, chapter 3 needs 30.
            // Chapter 0 never blocks here, even if subtracting bonus levels makes the count
            // negative.
            if (!_devModeManager.DevModeFlag && levelCompleted < _gameManager.GetGameSettings().ChapterLength * currentChapter &&
                currentChapter != 0)
            {
                return;
            }

            int firstBonusLevel = _gameManager.GetGameSettings().FirstBonusLevel;
            int lastBonusLevel = _gameManager.GetGameSettings().LastBonusLevel;
            int maxLevel = _gameManager.GetGameSettings().MaxLevel;

            // Special case: the chapter at (MaxLevel - 5) / ChapterLength, when MaxLevel exceeds
            // LastBonusLevel, opens at chapter * ChapterLength plus the bonus range length, e.g. 4
            // * 10 + 5 = 45.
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

            // Reached by every path that did not return earlier.
            _gameManager.ChangeState(GameState.Map);
        }
    }
}
