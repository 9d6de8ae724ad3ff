/*
 * Forward and backward buttons that step the active profile through puzzle chapters, using either
 * clicks or the shoulder buttons. A click wraps the chapter index around the chapter count, saves
 * it and switches the game to the Puzzle state. It then sets the current level to the first level
 * of the new chapter and fires LevelSettingsUpdatedSignal. Visibility is decided once in Construct
 * from the saved chapter, the dev-mode flag and how many levels the profile has completed.
 */
using System;
using Game.Helpers.DevModeManager;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.LevelCompletedManager;
using Game.Managers.SaveManager.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Buttons
{
	public class UIPuzzleChangeButton : MonoBehaviour, IDisposable
	{
		#region Parameters and fields
		
		public enum eMode
		{
			Forward,
			Backward
		}
   
		public Button Button;
		public eMode Mode;

		private bool _devModeFlag;
		private GameManager _gameManager;
		private LevelCompletedManager _levelCompletedManager;
		private string _profileName;
		private ISaveManager _saveManager;
		private SignalBus _signalBus;
		
		#endregion

		#region ClassLifeCycles

		public void Dispose()
		{
			_signalBus.Unsubscribe<InputKeyDownSignal>(OnInputDown);
		}
		
		[Inject]
		public void Construct(
			ISaveManager saveManager, 
			GameManager gameManager, 
			SignalBus signalBus, 
			DevModeManager devModeManager,
			LevelCompletedManager levelCompletedManager, 
			GamepadIcon gamepadIcon)
		{
			_signalBus = signalBus;
			_gameManager = gameManager;
			_saveManager = saveManager;
			// The dev-mode flag is copied once, so later dev-mode changes do not reach this
			// button.
			_devModeFlag = devModeManager.DevModeFlag;
			_levelCompletedManager = levelCompletedManager;
			_profileName = _saveManager.GetActiveStorageReference().DisplayName;
			
			Button.onClick.AddListener(OnButtonClick);

			switch (Mode)
			{
				case eMode.Forward:
					// Registers this button's icon so it shows the glyph of the bumper that
					// triggers it.
					gamepadIcon?.GetGamepadIconImage(Button, PlayerActionTypes.RightBumper);                   
					break;
				case eMode.Backward:
					gamepadIcon?.GetGamepadIconImage(Button, PlayerActionTypes.LeftBumper);
					break;
			}
			
			// UI clicks play the click sound through this listener. Bumper presses call
			// OnButtonClick directly, so they fire the sound themselves.
			Button?.onClick.AddListener(() =>
			{
				_signalBus.Fire(new UIAudioPlaySignal
					{AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
			});

			HideButton();
			_signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
		}

		#endregion

		#region ProtectedAndPrivate

		private void OnInputDown(InputKeyDownSignal signal)
		{
			switch (signal.ActionType)
			{
				case PlayerActionTypes.LeftBumper:
					// The bumper is ignored while the button is inactive or any window is open, so
					// it cannot change the chapter behind a dialog.
					if (Mode == eMode.Backward && gameObject.activeSelf && !signal.IsSomeWindowOpen)
					{
						OnButtonClick();
						_signalBus.Fire(new UIAudioPlaySignal
							{AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
					}
					break;
				case PlayerActionTypes.RightBumper:
					if (Mode == eMode.Forward && gameObject.activeSelf && !signal.IsSomeWindowOpen)
					{
						OnButtonClick();
						_signalBus.Fire(new UIAudioPlaySignal
							{AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
					}
					break;
			}
		}

		private void OnButtonClick()
		{
			var currentChapter = _saveManager.GetActiveStorage().GetCurrentChapter();
			if (Mode == eMode.Forward)
			{
				currentChapter++;
			}
			else
			{
				currentChapter--;
			}

			// Wraps in both directions, e.g. with ChapterCount 5, Forward from chapter 4 gives 0
			// and Backward from 0 gives 4.
			if (currentChapter >= GetChapterCount())
			{
				currentChapter = 0;
			}
			else if (currentChapter < 0)
			{
				currentChapter = GetChapterCount() - 1;
			}
			
			_saveManager.GetActiveStorage().SetCurrentChapter(currentChapter);
			
			var currentLevel = _saveManager.GetActiveStorage().GetCurrentLevel();

			NextMap(currentChapter);
			
			// GetChapters rereads the chapter just saved, so the result is that chapter's first
			// level; with ChapterLength 10, chapter 4 gives level 40.
			var nextLevel = _gameManager.GetGameSettings().ChapterLength * GetChapters();
			_saveManager.GetActiveStorage().SetCurrentLevel(nextLevel);

			_signalBus.Fire(new Managers.LevelSettingsManager.Signals.LevelSettingsUpdatedSignal {Level = nextLevel});
		}

		private int GetChapters()
		{
			return _saveManager.GetActiveStorage().GetCurrentChapter();
		}

		private void NextMap(int chapter)
		{
			// An out-of-range chapter only clamps the level to the last or first level and leaves
			// the game state unchanged.
			if (chapter >= _gameManager.GetGameSettings().ChapterCount)
			{
				_saveManager.GetActiveStorage()
					.SetCurrentLevel(_gameManager.GetGameSettings().ChapterCount * _gameManager.GetGameSettings().ChapterLength - 1);
				return;
			}

			if (chapter < 0)
			{
				_saveManager.GetActiveStorage().SetCurrentLevel(0);
				return;
			}

			_saveManager.GetActiveStorage().SetCurrentChapter(chapter);
			// The new state is started right away through its state entity.
			_gameManager.ChangeState(GameState.Puzzle);
			_gameManager.GetCurrentStateEntity().Start();
		}

		private void HideButton()
		{
			var currentChapter = _saveManager.GetActiveStorage().GetCurrentChapter();
			var lastCompletedLevel = _levelCompletedManager.GetLevelCompletedCount(_profileName);

			gameObject.SetActive(true);
			if (_devModeFlag)
			{
				if (currentChapter <= 0 && Mode == eMode.Backward)
				{
					gameObject.SetActive(false);
				}

				if (currentChapter == GetChapterCount() - 1 && Mode == eMode.Forward)
				{
					gameObject.SetActive(false);
				}
			}
			else
			{
				if (currentChapter <= 0 && Mode == eMode.Backward)
				{
					gameObject.SetActive(false);
				}

				// Outside dev mode, Forward also stays hidden until the profile has completed past
				// the current chapter. With ChapterLength 10 and chapter 1 the limit is 19, so a
				// completed count of 19 hides it and 20 shows it.
				if (currentChapter == GetChapterCount() - 1 ||
				    lastCompletedLevel <= _gameManager.GetGameSettings().ChapterLength * (GetChapters() + 1) - 1)
				{
					switch (Mode)
					{
						case eMode.Backward:
							break;
						default:
							gameObject.SetActive(false);
							break;
					}
				}
			}
		}

		private int GetChapterCount()
		{
			return _gameManager.GetGameSettings().ChapterCount;
		}

		#region MonoBehaviour

		/// <summary>
		/// Only the click listener is removed here; the signal subscription is released in Dispose.
		/// </summary>
		public void OnDestroy()
		{
			Button.onClick.RemoveListener(OnButtonClick);
		}

		#endregion

		#endregion
	}
}
