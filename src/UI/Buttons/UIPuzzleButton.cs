/*
 * Switches the game to the Puzzle state, either from a click on this GameObject's Button or from
 * RightTrigger input while no window is open. The input path fires the click sound itself because
 * it bypasses onClick, so both routes sound the same.
 */
using System;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.LevelSettingsManager;
using Game.Managers.SaveManager.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Buttons {
	public class UIPuzzleButton : MonoBehaviour, IDisposable {

		GameManager _gameManager;
		Game.Managers.LevelCompletedManager.LevelCompletedManager _levelCompletedManager;
		public Button _puzzleButton;
		ISaveManager _saveManager;
		SignalBus _signalBus;

		public void Dispose() {
			_signalBus.Unsubscribe<InputKeyDownSignal>(OnInputDown);
		}

		[Inject]
		public void Construct(GameManager gameManager, ISaveManager saveManager, SignalBus signalBus, GamepadIcon gamepadIconProvider) {
			_gameManager = gameManager;
			_saveManager = saveManager;
			_signalBus = signalBus;
			// The public field is overwritten with the Button on this same GameObject, so the
			// component needs one there.
			_puzzleButton = GetComponent<Button>();
			_puzzleButton.onClick.AddListener(OnClickPuzzleButton);
			_puzzleButton.onClick.AddListener(() => {
				_signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick });
			});
			// Shows the RightTrigger icon on the button. The provider may be absent.
			gamepadIconProvider?.GetGamepadIconImage(_puzzleButton, PlayerActionTypes.RightTrigger);
			_signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
		}

		public void OnInputDown(InputKeyDownSignal signal) {
			// Input is ignored while any window is open, which keeps the trigger from changing
			// state behind a dialog.
			if (signal.ActionType == PlayerActionTypes.RightTrigger && !signal.IsSomeWindowOpen) {
				_signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick });
				OnClickPuzzleButton();
			}
		}

		void OnClickPuzzleButton() {
			var currentChapter = _saveManager.GetActiveStorage().GetCurrentChapter();
			_saveManager.GetActiveStorage().SetCurrentChapter(currentChapter);
			_gameManager.ChangeState(GameState.Puzzle);
		}
	}
}
