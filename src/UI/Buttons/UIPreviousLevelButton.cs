/*
 * Button that replays the level one below the current one. It shows star indicators for that level
 * and hides itself when there is no previous level. A click runs a fixed chain of checks, each of
 * which can stop it: the max level opens ComingSoonWindow, a pending update with network opens
 * UpdateWindow, a first-interaction analytics event is recorded once per profile, and no lives
 * opens NotLifeWindow. Then, if the scene is in the pack, it records the Previous level type and
 * opens BriefingWindow. Otherwise it asks PackManager to load the next pack and reacts to the
 * outcome.
 */
using DG.Tweening;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.LevelCompletedManager;
using Game.Managers.LevelSettingsManager;
using Game.Managers.LifesManager;
using Game.Systems.LocalizationSystem;
using Game.Helpers.Signals;
using Game.Managers.FreeSpaceManager;
using Game.Managers.NetworkManager;
using Game.Managers.PackManager;
using Game.Managers.PackManager.Interfaces;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.UpdateManager;
using Game.UI.Buttons.Signals;
using Game.UI.Windows;
using Game.UI.Windows.BriefingWindow;
using Game.UI.Windows.BuyLifeWindow;
using Game.UI.Windows.ComingSoonWindow;
using Game.UI.Windows.GenericErrorWindow;
using Game.UI.Windows.LoadingPackWindow;
using Game.UI.Windows.NetworkErrorWindow;
using Game.UI.Windows.UpdateWindow;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Game.Systems.AnalyticsSystem;

namespace Game.UI.Buttons {
	public class UIPreviousLevelButton : MonoBehaviour {
		Text _levelNumber;
		RectTransform _star;
		RectTransform _starBack;
		SignalBus _signalBus;
		Button _playButton;
		ISaveManager _saveManager;
		WindowManager _windowManager;
		PackManager _packManager;
		IGameAnalyticsGroup _gameAnalyticsGroup;
		Game.Managers.GameManager.GameManager _gameManager;
		NetworkManager _networkManager;
		LevelCompletedManager _levelCompletedManager;
		LocalizationSystem _localizationSystem;
		FreeSpaceManager _freeSpaceManager;
		UpdateManager _updateManager;
		LifesManager _lifesManager;
		string _profileName;

		[Inject]
		public void Construct([Inject(Id = "PreviousLevel")] Button playButton, LocalizationSystem localizationSystem, [Inject(Id = "PreviousLevelNumber")] Text levelNumber, [Inject(Id = "PreviousStar")] RectTransform star, [Inject(Id = "PreviousStarBack")] RectTransform starBack, LevelCompletedManager levelCompletedManager, WindowManager windowManager, Game.Managers.GameManager.GameManager gameManager, NetworkManager networkManager, FreeSpaceManager freeSpaceManager, SignalBus signalBus, ISaveManager saveManager, PackManager packManager, IGameAnalyticsGroup analyticsGroup, UpdateManager updateManager, LifesManager lifesManager) {
			_lifesManager = lifesManager;
			_updateManager = updateManager;
			_gameManager = gameManager;
			_gameAnalyticsGroup = analyticsGroup;
			_freeSpaceManager = freeSpaceManager;
			_signalBus = signalBus;
			_star = star;
			_starBack = starBack;
			_saveManager = saveManager;
			_levelNumber = levelNumber;
			_localizationSystem = localizationSystem;
			_windowManager = windowManager;
			_packManager = packManager;
			_networkManager = networkManager;
			_levelCompletedManager = levelCompletedManager;
			_playButton = playButton;

			_playButton.onClick.AddListener(OnPlayButton);
			_playButton?.onClick.AddListener(() => {
				_signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick });
			});
			_signalBus?.Subscribe<EnablePlayButtonSignal>(ToggleButton);
			_signalBus?.Subscribe<DevModeChangedSignal>(OnLocalize);
			_signalBus?.Subscribe<LocalizationChangedSignal>(OnLocalize);

			// The profile name must be set before the OnLocalize call below, which uses it for
			// star lookups.
			_profileName = _saveManager.GetActiveStorageReference().DisplayName;
			OnLocalize();
		}

		/// <summary>
		/// Public entry point for outside callers to refresh the label and indicators.
		/// </summary>
		public void Relocalize() {
			OnLocalize();
		}

		void OnLocalize() {

			// If there is no active storage, the null propagates and ?? yields 0. Examples:
			// current level 5 gives 4, current level 0 gives -1 (button hidden), and no storage
			// gives 0 (button shown).
			var levelNumber = _saveManager.GetActiveStorage()?.GetCurrentLevel() - 1 ?? 0;

			if (levelNumber >= 0) {
				ActiveButton();
				// The star back appears only above index 2 and when IsLevelGetStar returns a
				// negative value. The star itself needs only the negative value.
				_starBack.gameObject.SetActive(levelNumber > 2 && _levelCompletedManager.IsLevelGetStar(_profileName, levelNumber) < 0);
				_star.gameObject.SetActive(_levelCompletedManager.IsLevelGetStar(_profileName, levelNumber) < 0);
				// The "%n" marker in the localized text becomes a line break.
				_levelNumber.text = _localizationSystem._("ui.mainmenu.previousbutton").Replace("%n", "\n");
				// The text moves to the left only in the same case that shows the star back.
				_levelNumber.alignment = levelNumber > 2 && _levelCompletedManager.IsLevelGetStar(_profileName, levelNumber) < 0 ? TextAnchor.MiddleLeft : TextAnchor.MiddleCenter;
			} else {
				DeactiveButton();
			}
		}

		void OnPlayButton() {
			var levelNumber = _saveManager.GetActiveStorage().GetCurrentLevel() - 1;

			// The index compared here is the previous level, i.e. current level - 1.
			if (levelNumber == _gameManager.GetGameSettings().MaxLevel) {
				_windowManager.Show<ComingSoonWindow>();
				return;
			}

			if (_updateManager.IsNeedToUpdate() && _networkManager.IsNetworkAviability()) {
				_windowManager.Show<UpdateWindow>();
				return;
			}


			// The first interaction is recorded before the lives check, so it happens even when
			// the press then stops at NotLifeWindow.
			if (!_saveManager.GetActiveStorage().GetFirstEvent()) {
				_gameAnalyticsGroup.FirstInteraction();
				_saveManager.GetActiveStorage().SetFirstEvent();
				_saveManager.Save();
			}

			if (!_lifesManager.IsLifes) {
				_saveManager.GetActiveStorage().SetTypeLevel(ELevelType.Previous);
				_windowManager.Show<NotLifeWindow>();
				return;
			}

			if (_packManager.ContainsScene("level_" + levelNumber)) {
				_saveManager.GetActiveStorage().SetTypeLevel(ELevelType.Previous);
				_windowManager.Show<BriefingWindow>();
				_signalBus.Fire(new EnablePlayButtonSignal() { Flag = false });
				return;
			}

			// Reached only when the previous level's scene is not in the loaded packs.
			switch (_packManager.TryLoadNextLevelPack()) {
				case ECheckingPackState.None:
					_windowManager.Show<ComingSoonWindow>();
					break;
				case ECheckingPackState.Complete:
					// After a completed pack load the scene is checked again. If it is still
					// missing, nothing is shown.
					if (_packManager.IsLoadedCurrentLevelPack() &&
						_packManager.ContainsScene("level_" + levelNumber)) {
						_saveManager.GetActiveStorage().SetTypeLevel(ELevelType.Previous);
						_windowManager.Show<BriefingWindow>();
						_signalBus.Fire(new EnablePlayButtonSignal() { Flag = false });
						return;
					}
					break;
				// Loading needs network first and then free space. Each failure opens its own
				// error window instead of the loading one.
				case ECheckingPackState.Load:
					if (!_networkManager.IsNetworkAviability()) {
						_windowManager.Show<NetworkErrorWindow>();
						break;
					}
					if (!_freeSpaceManager.IsAviabilityFreeSpace()) {
						_windowManager.Show<GenericErrorWindow>("ui.window.spaceerror.ok", "ui.window.spaceerror.header");
						break;
					}
					_windowManager.Show<LoadingPackWindow>();
					break;
			}
		}

		public void ToggleButton(EnablePlayButtonSignal signal) {
			if (signal.Flag) {
				ActiveButton();
			} else {
				DeactiveButton();
			}

			// OnLocalize can show the button again whenever a previous level exists, so the hide
			// is repeated for a false flag. For a true flag, OnLocalize may still hide it when
			// there is no previous level.
			OnLocalize();
			if (!signal.Flag) {
				DeactiveButton();
			}
		}

		public void DeactiveButton() {
			_playButton.gameObject.SetActive(false);
		}

		public void ActiveButton() {
			_playButton.gameObject.SetActive(true);
		}

		void OnDestroy() {
			_signalBus?.Unsubscribe<EnablePlayButtonSignal>(ToggleButton);
			_signalBus?.Unsubscribe<DevModeChangedSignal>(OnLocalize);
			_signalBus?.Unsubscribe<LocalizationChangedSignal>(OnLocalize);
			_playButton.onClick.RemoveAllListeners();
		}
	}
}
