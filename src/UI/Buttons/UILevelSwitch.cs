/*
 * Lets Left and Right input step the saved current level by one and then adjusts the result around
 * chapter ends, puzzle scenes and bonus levels. It writes the chosen level, and sometimes a comic
 * index, into the active save storage and fires LevelSettingsUpdatedSignal so other menu widgets
 * refresh. Construct caches the profile name and dev mode flag once, subscribes, then asks for the
 * gamepad state. When a gamepad is reported attached, the completed bonus levels are counted so
 * OnKeyDown can leave them out of the profile's completed-level total. Every branch rereads the
 * chapter from storage through GetCharters.
 */
using Game.Helpers.DevModeManager;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.LevelCompletedManager;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.PuzzleManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.SceneManager;
using UnityEngine;
using Zenject;

namespace Game.UI.Buttons {
	public class UILevelSwitch : MonoBehaviour {
		/// <summary>
		/// Number of completed bonus levels, filled in by OnGamepadAttached. It stays 0 until that
		/// handler runs, so until then nothing is subtracted in OnKeyDown.
		/// </summary>
		int _completedBonusLevelsCount;
		bool _devModeFlag;

		Game.Managers.GameManager.GameManager _gameManager;
		LevelCompletedManager _levelCompletedManager;
		/// <summary>
		/// Read once in Construct; every later completion and puzzle lookup uses this cached name.
		/// </summary>
		string _profileName;
		PuzzleManager _puzzleManager;
		ISaveManager _saveManager;
		Game.Managers.SceneManager.SceneManager _sceneManager;
		SignalBus _signalBus;
		bool isGamepadAttached;

		[Inject]
		public void Construct(ISaveManager saveManager, Game.Managers.GameManager.GameManager gameManager, SignalBus signalBus, LevelCompletedManager levelCompletedManager, DevModeManager devModeManager, Game.Managers.SceneManager.SceneManager sceneManager, PuzzleManager puzzleManager) {
			_puzzleManager = puzzleManager;
			_signalBus = signalBus;
			_gameManager = gameManager;
			_saveManager = saveManager;
			_profileName = _saveManager.GetActiveStorageReference().DisplayName;
			_levelCompletedManager = levelCompletedManager;
			_sceneManager = sceneManager;
			_devModeFlag = devModeManager.DevModeFlag;

			// Subscriptions come first so a GamepadIsAtachedSignal sent in reply to the
			// CheckGamepadSignal fired below can reach OnGamepadAttached.
			_signalBus.Subscribe<InputKeyDownSignal>(OnKeyDown);
			signalBus.Subscribe<GamepadIsAtachedSignal>(OnGamepadAttached);
			signalBus.Subscribe<GamepadDisconnectSignal>(OnGamepadDisconnected);
			signalBus.Fire<CheckGamepadSignal>();
		}

		void OnGamepadAttached() {
			isGamepadAttached = true;
			_completedBonusLevelsCount = 0;
			// The range runs from FirstBonusLevel to LastBonusLevel inclusive, hence the +1 on the
			// upper bound.
			for (var i = _gameManager.GetGameSettings().FirstBonusLevel; i < _gameManager.GetGameSettings().LastBonusLevel + 1; i++) {
				if (_levelCompletedManager.CheckCompliteLevel(_profileName, i)) {
					_completedBonusLevelsCount++;
				}
			}

			// In chapter 4 the count is reset to 0, so completedLevels in OnKeyDown there is the
			// full completed total.
			if (_saveManager.GetActiveStorage().GetCurrentChapter() == 4) {
				_completedBonusLevelsCount = 0;
			}

			// A non-negative current level clears the comic selection to -1.
			if (_saveManager.GetActiveStorage().GetCurrentLevel() >= 0) {
				_saveManager.GetActiveStorage().SetCurrentComics(-1);
			}

		}
		void OnGamepadDisconnected() {
			isGamepadAttached = false;
		}

		void OnKeyDown(InputKeyDownSignal signal) {

			// Every other action is ignored before any storage is read or any sound is played.
			if (signal.ActionType != PlayerActionTypes.Left && signal.ActionType != PlayerActionTypes.Right) {
				return;
			}

			var currentLevel = _saveManager.GetActiveStorage().GetCurrentLevel();
			// Only this value limits normal forward steps (see the last branch). Example: 30
			// completed with 3 of them bonus levels gives 27.
			var completedLevels = _levelCompletedManager.GetLevelCompletedCount(_profileName) - _completedBonusLevelsCount;
			var currentChapter = _saveManager.GetActiveStorage().GetCurrentChapter();

			// The click sound plays for both directions even when a window is open, because only
			// the step itself is gated below.
			_signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick });

			switch (signal.ActionType) {
				case PlayerActionTypes.Left:
					// With a window open the level is not stepped, but the branches below still
					// run on the unchanged level and can rewrite storage.
					if (!signal.IsSomeWindowOpen) {
						currentLevel--;
					}
					break;
				case PlayerActionTypes.Right:
					if (!signal.IsSomeWindowOpen) {
						currentLevel++;
					}
					break;
			}

			// The comic index is cleared first, and only the branches that want a comic set it
			// again. If no branch matches, the stepped level is dropped: storage keeps the old
			// level with the comic cleared.
			_saveManager.GetActiveStorage().SetCurrentComics(-1);
			// Chapter 4 landing exactly on LastBonusLevel stores comic 5 (chapter + 1) and that
			// level.
			if (GetCharters() == 4 && currentLevel == _gameManager.GetGameSettings().LastBonusLevel) {
				_saveManager.GetActiveStorage().SetCurrentComics(GetCharters() + 1);
				_saveManager.GetActiveStorage().SetCurrentLevel(_gameManager.GetGameSettings().LastBonusLevel);
				_signalBus.Fire(new LevelSettingsUpdatedSignal { Level = _gameManager.GetGameSettings().LastBonusLevel });
			} else if ((GetCharters() == 4 && currentLevel >= _gameManager.GetGameSettings().CeBonusLevel + 1) ||
				(GetCharters() == 3 && currentLevel > _gameManager.GetGameSettings().LastBonusLevel)) {
				// Stepping past the end: in chapter 4 at or beyond CeBonusLevel + 1, or in chapter
				// 3 beyond LastBonusLevel. The level snaps to a fixed scene, with comic 6 or comic
				// 4 respectively.
				var scene = currentLevel;

				if (GetCharters() == 4) {
					_saveManager.GetActiveStorage().SetCurrentComics(GetCharters() + 2);
					scene = _gameManager.GetGameSettings().CeBonusLevel + 1;
				} else {
					_saveManager.GetActiveStorage().SetCurrentComics(GetCharters() + 1);
					scene = _gameManager.GetGameSettings().LastBonusLevel + 1;
				}

				_saveManager.GetActiveStorage().SetCurrentLevel(scene);
				_signalBus.Fire(new LevelSettingsUpdatedSignal { Level = scene });
				return;
			} else if (GetCharters() == 4 && currentLevel == _gameManager.GetGameSettings().CeBonusLevel + 1) {
				var bonusLevelScene = _gameManager.GetGameSettings().CeBonusLevel;
				_saveManager.GetActiveStorage().SetCurrentLevel(bonusLevelScene);
				_signalBus.Fire(new LevelSettingsUpdatedSignal { Level = bonusLevelScene });
				return;
			} else if (currentLevel >= _gameManager.GetGameSettings().ChapterLength * GetCharters() - 1 && !(GetCharters() == 4 && currentLevel == _gameManager.GetGameSettings().LastBonusLevel - 1)) {
				// Reached at or past ChapterLength * chapter - 1, except one below LastBonusLevel
				// in chapter 4. Example with ChapterLength 20 and chapter 2: level 39 is stored as
				// is with comic 2, while 40 and above go to the else part.
				if (currentLevel < _gameManager.GetGameSettings().ChapterLength * GetCharters()) {
					_saveManager.GetActiveStorage().SetCurrentComics(GetCharters());
					_saveManager.GetActiveStorage().SetCurrentLevel(currentLevel);
					_signalBus.Fire(new LevelSettingsUpdatedSignal { Level = currentLevel });
				} else {

					// With the same numbers and FirstBonusLevel 100, the puzzle scene is 102 and
					// the chapter's last level is 20 * 3 - 1 = 59.
					var puzzleLevelScene = GetCharters() + _gameManager.GetGameSettings().FirstBonusLevel;
					var lastChapterLevel = _gameManager.GetGameSettings().ChapterLength * (GetCharters() + 1) - 1;

					// Stepping left from the puzzle scene (landing one below it) returns to the
					// chapter's last level.
					if (currentLevel == puzzleLevelScene - 1) {
						_saveManager.GetActiveStorage().SetCurrentLevel(lastChapterLevel);
						_signalBus.Fire(new LevelSettingsUpdatedSignal { Level = lastChapterLevel });
					} else if (_puzzleManager.IsPuzzleCompleted(_profileName, currentChapter) && (currentLevel >= _gameManager.GetGameSettings().ChapterLength * (GetCharters() + 1) || currentLevel > puzzleLevelScene) && currentLevel <= _gameManager.GetGameSettings().LastBonusLevel + 1 || (_devModeFlag && currentLevel > lastChapterLevel && currentLevel < _gameManager.GetGameSettings().LastBonusLevel + 1)) {
						_saveManager.GetActiveStorage().SetCurrentLevel(puzzleLevelScene);
						_signalBus.Fire(new LevelSettingsUpdatedSignal { Level = puzzleLevelScene });
					} else if (currentLevel == _gameManager.GetGameSettings().ChapterLength * (GetCharters() + 1) && currentLevel < _gameManager.GetGameSettings().LastBonusLevel) {
						_saveManager.GetActiveStorage().SetCurrentLevel(lastChapterLevel);
						_signalBus.Fire(new LevelSettingsUpdatedSignal { Level = lastChapterLevel });
					} else if (currentLevel <= completedLevels || _devModeFlag) {
						_saveManager.GetActiveStorage().SetCurrentLevel(currentLevel);
						_signalBus.Fire(new LevelSettingsUpdatedSignal { Level = currentLevel });
					}
				}

			}
		}

		/// <summary>
		/// Reads storage on every call, so all checks in one key press see the same chapter only
		/// because nothing in OnKeyDown changes it.
		/// </summary>
		int GetCharters() {
			return _saveManager.GetActiveStorage().GetCurrentChapter();
		}

		void OnDestroy() {
			// Only the key-down handler is detached here.
			_signalBus.Unsubscribe<InputKeyDownSignal>(OnKeyDown);
		}
	}
}
