/*
 * Main-menu play button and its localized label. A click with no lives left records the Current
 * level type and opens NotLifeWindow. Otherwise StartLevel either routes a profile's first press
 * into the comics state or, when the loaded pack holds the scene, starts loading the current
 * level. Firing EnablePlayButtonSignal with false also reaches this component's own ToggleButton,
 * which hides both the button and the label.
 */
using DG.Tweening;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.LevelSettingsManager;
using Game.Managers.LifesManager;
using Game.Systems.LocalizationSystem;
using Game.Helpers.DevModeManager;
using Game.Helpers.Signals;
using Game.Managers.FreeSpaceManager;
using Game.Managers.LevelCompletedManager;
using Game.Managers.NetworkManager;
using Game.Managers.PackManager;
using Game.Managers.PackManager.Interfaces;
using Game.Managers.SaveManager.Interfaces;
using Game.UI.Windows;
using Game.UI.Windows.BuyLifeWindow;
using Game.UI.Windows.ComingSoonWindow;
using Game.UI.Windows.GenericErrorWindow;
using Game.UI.Windows.LoadingPackWindow;
using Game.UI.Windows.NetworkErrorWindow;
using Game.UI.Windows.SettingsWindow;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TMPro;
using System;
using Object = UnityEngine.Object;
using Game.UI.Buttons.Signals;
using Game.Systems.AnalyticsSystem;

namespace Game.UI.Buttons {
	public class UIPlayButton : MonoBehaviour {

		Text _levelText;
		SignalBus _signalBus;
		LocalizationSystem _localizationSystem;
		Button _playButton;
		ISaveManager _saveManager;
		PackManager _packManager;
		IGameAnalyticsGroup _gameAnalyticsGroup;
		Game.Managers.GameManager.GameManager _gameManager;
		WindowManager _windowManager;
		DevModeManager _devModeManager;
		LifesManager _lifesManager;

		[Inject]
		public void Construct([Inject(Id = "PlayButton")] Button playButton, [Inject(Id = "LevelText")] Text levelText, LocalizationSystem localizationSystem, SignalBus signalBus, ISaveManager saveManager, PackManager packManager, IGameAnalyticsGroup analyticsGroup, Game.Managers.GameManager.GameManager gameManager, DevModeManager devModeManager, GamepadIcon gamepadIconProvider, WindowManager windowManager, LifesManager lifesManager) {
			_lifesManager = lifesManager;
			_devModeManager = devModeManager;
			_windowManager = windowManager;
			_gameAnalyticsGroup = analyticsGroup;
			_gameManager = gameManager;
			_signalBus = signalBus;
			_saveManager = saveManager;
			_localizationSystem = localizationSystem;
			_levelText = levelText;
			_packManager = packManager;
			_playButton = playButton;
			_playButton.onClick.AddListener(OnPlayButton);
			// Attaches the gamepad icon for the Accept action. The provider may be absent, hence
			// the null-conditional call.
			gamepadIconProvider?.GetGamepadIconImage(_playButton, PlayerActionTypes.Accept);
			_playButton?.onClick.AddListener(() => {
				_signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick });
			});
			_signalBus?.Subscribe<EnablePlayButtonSignal>(ToggleButton);
			_signalBus?.Subscribe<LocalizationChangedSignal>(OnLocalize);
			// Dev-mode changes reuse OnLocalize, which simply resets the same label text.
			_signalBus?.Subscribe<DevModeChangedSignal>(OnLocalize);
			OnLocalize();
		}

		void OnLocalize() {
			_levelText.text = _localizationSystem._("ui.mainmenu.map_play_button");
		}

		void OnPlayButton() {
			if (!_lifesManager.IsLifes) {
				// Records the level type before the no-lives window opens, so that window is left
				// with the Current type stored.
				_saveManager.GetActiveStorage().SetTypeLevel(ELevelType.Current);
				_windowManager.Show<NotLifeWindow>();
				return;
			}
			StartLevel();
		}

		void StartLevel() {
			var levelNumber = _saveManager.GetActiveStorage().GetCurrentLevel();

			// Comics path: the common storage's first-event flag is set, this profile's flag is
			// not, and a comic is selected (not -1). After the profile flag is set here, later
			// presses skip this block.
			if (_saveManager.GetCommonStorage().GetFirstEvent() && !_saveManager.GetActiveStorage().GetFirstEvent() &&
				_saveManager.GetActiveStorage().GetCurrentComics() != -1) {
				_gameAnalyticsGroup.FirstInteraction();
				_saveManager.GetActiveStorage().SetFirstEvent();

				_gameManager.ChangeState(GameState.Comics);

				// Saves right away so the profile's first-event flag persists before the state
				// change takes effect.
				_saveManager.Save();
				return;
			}

			// Scene names are "level_" plus the number, e.g. level 12 looks up "level_12". If the
			// pack lacks the scene, the press does nothing.
			if (_packManager.ContainsScene("level_" + levelNumber)) {
				_saveManager.GetActiveStorage().SetTypeLevel(ELevelType.Current);
				// Hides the play button and the previous-level button while the level loads.
				_signalBus.Fire(new EnablePlayButtonSignal() { Flag = false });
				_gameManager.ChangeState(GameState.LevelLoading);
				return;
			}
		}

		public void ToggleButton(EnablePlayButtonSignal signal) {
			if (signal.Flag) {
				ActiveButton();
			} else {
				DeactiveButton();
			}
		}

		public void DeactiveButton() {
			_playButton.gameObject.SetActive(false);
			_levelText.gameObject.SetActive(false);
		}

		public void ActiveButton() {
			_playButton.gameObject.SetActive(true);
			_levelText.gameObject.SetActive(true);
		}

		void OnDestroy() {
			_signalBus?.Unsubscribe<EnablePlayButtonSignal>(ToggleButton);
			_signalBus?.Unsubscribe<LocalizationChangedSignal>(OnLocalize);
			_signalBus?.Unsubscribe<DevModeChangedSignal>(OnLocalize);
			// Removes the click-sound lambda as well, since it cannot be detached by reference.
			_playButton.onClick.RemoveAllListeners();
		}
	}
}
