/*
 * Dev-only button that launches a random level. It shows only while dev mode is on and the saved
 * current level has reached MaxLevel, and it rechecks this on dev-mode changes and on
 * LevelSettingsUpdatedSignal. A press picks a level and does nothing if no pack lists that level's
 * scene. If the player has no lives it opens the no-lives window; otherwise the pack state decides
 * between a briefing, coming-soon, download or error window. The label is reread from localization
 * on every language change.
 */
using System;
using Game.Helpers.Signals;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.LevelCompletedManager;
using Game.Managers.LevelSettingsManager;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.LifesManager;
using Game.Managers.NetworkManager;
using Game.Managers.PackManager;
using Game.Managers.PackManager.Interfaces;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.AnalyticsSystem;
using Game.Systems.LocalizationSystem;
using Game.UI.Buttons.Signals;
using Game.UI.Windows;
using Game.UI.Windows.BriefingWindow;
using Game.UI.Windows.BuyLifeWindow;
using Game.UI.Windows.ComingSoonWindow;
using Game.UI.Windows.GenericErrorWindow;
using Game.UI.Windows.LoadingPackWindow;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Random = UnityEngine.Random;

namespace Game.UI.Buttons
{
	public class UIRandomLevelButton : MonoBehaviour
	{
		[SerializeField]
		private Text _text;

		[SerializeField]
		private Button _playButton;

		private SignalBus _signalBus;
		private ISaveManager _saveManager;
		private WindowManager _windowManager;
		private PackManager _packManager;
		private IGameAnalyticsGroup _gameAnalyticsGroup;
		
		private GameManager _gameManager;
		private NetworkManager _networkManager;
		private LevelCompletedManager _levelCompletedManager;
		private LocalizationSystem _localizationSystem;
		private Managers.FreeSpaceManager.FreeSpaceManager _freeSpaceManager;
		private LifesManager _lifesManager;
		private bool _isDev;

		private readonly string _localkit = "ui.mainmenu.randomlevel";

		[Inject]
		public void Construct(SignalBus signalBus, ISaveManager saveManager, GameManager gameManager,
			WindowManager windowManager, PackManager packManager, IGameAnalyticsGroup gameAnalyticsGroup,
			NetworkManager networkManager, LevelCompletedManager levelCompletedManager,
			LocalizationSystem localizationSystem, Managers.FreeSpaceManager.FreeSpaceManager freeSpaceManager,
			Helpers.DevModeManager.DevModeManager devModeManager, LifesManager lifesManager)
		{
			_lifesManager = lifesManager;
			_signalBus = signalBus;
			_saveManager = saveManager;
			_windowManager = windowManager;
			_packManager = packManager;
			_gameAnalyticsGroup = gameAnalyticsGroup;
			_gameManager = gameManager;
			_networkManager = networkManager;
			_levelCompletedManager = levelCompletedManager;
			_localizationSystem = localizationSystem;
			_freeSpaceManager = freeSpaceManager;

			_playButton.onClick.AddListener(OnPlayButton);

			_playButton?.onClick.AddListener(() =>
			{
				_signalBus.Fire(new UIAudioPlaySignal
					{AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
			});

			_signalBus?.Subscribe<LocalizationChangedSignal>(OnLocalize);
			_signalBus?.Subscribe<DevModeChangedSignal>(OnDevModeChanged);
			_signalBus?.Subscribe<LevelSettingsUpdatedSignal>(OnLevelSettingsUpdated);
			
			_isDev = devModeManager.DevModeFlag;
			OnLocalize();
			Initialize();
		}

		private void OnLevelSettingsUpdated(LevelSettingsUpdatedSignal signal)
		{
			Initialize();
		}

		private void Initialize()
		{
			var lastLevel = _saveManager.GetActiveStorage().GetCurrentLevel();
			// Example: with MaxLevel 100, the button shows in dev mode only when the current level
			// is 100 or higher.
			gameObject.SetActive(_isDev && !(lastLevel < _gameManager.GetGameSettings().MaxLevel));
		}
		
		private void OnDevModeChanged(DevModeChangedSignal signal)
		{
			_isDev = signal.Flag;
			Initialize();
		}
		
		private void OnPlayButton()
		{
			// The integer overload of Random.Range excludes its upper bound, so adding 1 gives a
			// level from 1 to MaxLevel inclusive.
			var randomLevel = Random.Range(0, _gameManager.GetGameSettings().MaxLevel) + 1;
			var state = _packManager.ContainsScene($"level_{randomLevel}");
			if (!state)
			{
				return;
			}

			if (!_lifesManager.IsLifes)
			{
				// The random level and its type are saved before the no-lives window opens, so the
				// choice is recorded even though play does not start here.
				_saveManager.GetActiveStorage().SetTypeLevel(ELevelType.Random);
				_saveManager.GetActiveStorage().SetRandomLevel(randomLevel);
				_windowManager.Show<NotLifeWindow>();
				return;
			}

			switch (_packManager.TryLoadLevelPack(randomLevel))
			{
				case ECheckingPackState.None:
					_windowManager.Show<ComingSoonWindow>();
					break;

				case ECheckingPackState.Complete:
					_saveManager.GetActiveStorage().SetTypeLevel(ELevelType.Random);
					_saveManager.GetActiveStorage().SetRandomLevel(randomLevel);
					_windowManager.Show<BriefingWindow>();
					// The pack is already present, so the level is saved for the briefing and
					// EnablePlayButtonSignal is fired with Flag false.
					_signalBus.Fire(new EnablePlayButtonSignal {Flag = false});
					break;

				case ECheckingPackState.Load:
					// A pack that still has to be loaded needs both a network connection and free
					// space as reported by the free-space manager. If either is missing, its error
					// window opens and nothing is loaded.
					if (!_networkManager.IsNetworkAviability())
					{
						_windowManager.Show<Windows.NetworkErrorWindow.NetworkErrorWindow>();
						break;
					}

					if (!_freeSpaceManager.IsAviabilityFreeSpace())
					{
						_windowManager.Show<GenericErrorWindow>("ui.window.spaceerror.ok" ,"ui.window.spaceerror.header");
						break;
					}
					
					// Unlike the Complete case, the random level is not saved before the loading
					// window opens.
					_windowManager.Show<LoadingPackWindow>();
					break;
			}
		}

		private void OnLocalize()
		{
			_text.text = _localizationSystem._(_localkit);
		}
	}
}
