/*
 * Drives the in-game pause menu, a window faded in and out through a CanvasGroup. Its five
 * injected buttons open the exit, settings and restart windows, skip all goals, or close the
 * pause. Construct registers it with WindowManager, and Initialize then deactivates the object
 * until Show is called. Mouse clicks reach the handlers through button listeners. Keyboard and
 * gamepad shortcuts arrive as InputKeyDownSignal on the SignalBus and call the same handlers, so
 * both input paths share one behaviour.
 */
using DG.Tweening;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.GoalManager.Signals;
using Game.Managers.InputManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.LocalizationSystem;
using Game.UI.Buttons;
using Game.UI.Windows.ExitWindow;
using Game.UI.Windows.Interfaces;
using Game.UI.Windows.RestartWindow;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.PauseWindow
{
	public class PauseWindow : MonoBehaviour, IWindow, IInitializable
	{
		#region Reference fields

		/// <summary>
		/// Added in Construct rather than serialized; its interactable flag doubles as the
		/// visibility state that IsShowing reads.
		/// </summary>
		private CanvasGroup _canvasGroup;
		private Button _exitButton;
		private Button _settingsButton;
		private Button _pauseButton;
		private Button _restartButton;
		private Button _skipButton;
		[SerializeField]
		private Text _pauseText;
		
		private SignalBus _signalBus;
		private WindowManager _windowManager;
		private GameManager _gameManager;
		private LocalizationSystem _localizationSystem;
		private GamepadIcon _gamepadIcon;
		private ISaveManager _saveManager;

		#endregion

		/// <summary>
		/// Any running tween is completed first, so a half-finished fade-out cannot fire its
		/// OnComplete and deactivate the window right after it was reopened. The args are ignored.
		/// </summary>
		public void Show(params object[] args)
		{
			DOTween.Complete(_canvasGroup);
			gameObject.SetActive(true);
			_canvasGroup.interactable = true;
			_canvasGroup.blocksRaycasts = true;
			
			_pauseText.text = _localizationSystem._("ui.window.pause.pause");

			_canvasGroup.DOFade(1, 0.2f);

			// Each call is skipped when no GamepadIcon was injected; the action passed sets which
			// shortcut icon is shown on that button.
			_gamepadIcon?.GetGamepadIconImage(_settingsButton, PlayerActionTypes.RightTrigger);
			_gamepadIcon?.GetGamepadIconImage(_pauseButton, PlayerActionTypes.Accept);
			_gamepadIcon?.GetGamepadIconImage(_restartButton, PlayerActionTypes.Triangle);
			_gamepadIcon?.GetGamepadIconImage(_exitButton, PlayerActionTypes.LeftTrigger);
			_gamepadIcon?.GetGamepadIconImage(_skipButton, PlayerActionTypes.Square);
			// Tells listeners that a window is open; Hide sends no matching signal.
			_signalBus.Fire(new InputWindowsSignal()
			{
				IsWindowOpen = true
			});
		}
		
		/// <summary>
		/// Interactable stays true until the 0.2 s fade ends, so IsShowing still reports true
		/// during the fade-out.
		/// </summary>
		public void Hide()
		{
			DOTween.Complete(_canvasGroup);
			_canvasGroup.DOFade(0, 0.2f).OnComplete(() =>
			{
				_canvasGroup.interactable = false;
				_canvasGroup.blocksRaycasts = false;
				gameObject.SetActive(false);
			});
		}

		public bool IsShowing()
		{
			return _canvasGroup.interactable;
		}

		[Inject]
		public void Construct(
			WindowManager windowManager,
			[Inject(Id = "PauseButton")]
			Button pauseButton,
			[Inject(Id = "RestartButton")]
			Button restartButton,
			[Inject(Id = "SettingsButton")]
			Button settingsButton,
			[Inject(Id = "ExitButton")]
			Button exitButton,
			[Inject(Id = "SkipButton")]
			Button skipButton,
			SignalBus signalBus,
			LocalizationSystem localizationSystem,
			GameManager gameManager,
			GamepadIcon gamepadIcon,
			ISaveManager saveManager)
			
		{
			_saveManager = saveManager;
			_signalBus = signalBus;
			
			_pauseButton = pauseButton;
			// Each button gets its handler first and the click sound second, and onClick invokes
			// them in that order.
			_pauseButton.onClick.AddListener(OnPauseButton);
			_pauseButton.onClick.AddListener(() =>
			{
				signalBus.Fire(new UIAudioPlaySignal
				{
					AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick,
				});
			});
			
			_gamepadIcon = gamepadIcon;
			_settingsButton = settingsButton;
			_settingsButton.onClick.AddListener(OnSettingsButton);
			_settingsButton.onClick.AddListener(() =>
			{
				signalBus.Fire(new UIAudioPlaySignal
				{
					AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick,
				});
			});

			_restartButton = restartButton;
			_restartButton.onClick.AddListener(OnRestartButton);
			_restartButton.onClick.AddListener(() =>
			{
				signalBus.Fire(new UIAudioPlaySignal
				{
					AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick,
				});
			});
			
			_exitButton = exitButton;
			_exitButton.onClick.AddListener(OnExitButton);
			_exitButton.onClick.AddListener(() =>
			{
				signalBus.Fire(new UIAudioPlaySignal
				{
					AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick,
				});
			});

			_skipButton = skipButton;
			_skipButton.onClick.AddListener(OnSkipButton);
			_skipButton.onClick.AddListener(() =>
			{
				signalBus.Fire(new UIAudioPlaySignal
				{
					AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick,
				});
			});
			
			_localizationSystem = localizationSystem;
			_windowManager = windowManager;
			_gameManager = gameManager;
			// Starts at alpha 0, not interactable and not blocking raycasts, so the window is
			// invisible and ignores clicks until the first Show.
			_canvasGroup = gameObject.AddComponent<CanvasGroup>();
			_canvasGroup.alpha = 0;
			_canvasGroup.interactable = false;
			_canvasGroup.blocksRaycasts = false;
			_windowManager.RegisterWindow(this);
			_signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
		}

		private void OnInputDown(InputKeyDownSignal signal)
		{
			switch (signal.ActionType)
			{
				case PlayerActionTypes.Start:
					// Shortcuts act only while this window is active and is the only open window.
					// For example, once the settings window is opened from here the count is 2, so
					// further presses do nothing until it closes.
					if (gameObject.activeSelf && _windowManager.OpenedWindows.Count == 1)
					{
						OnPauseButton();
					}
					break;
				// Restart and Pause presses are consumed with no action; restart is reached
				// through Triangle below.
				case PlayerActionTypes.Restart:
					break;
				case PlayerActionTypes.Settings:
					if (gameObject.activeSelf && _windowManager.OpenedWindows.Count == 1)
					{
						OnSettingsButton();
					}
					break;
				case PlayerActionTypes.Pause:
					break;
				case PlayerActionTypes.Exit:
					if (gameObject.activeSelf && _windowManager.OpenedWindows.Count == 1)
					{
						OnExitButton();
					}
					break;
				case PlayerActionTypes.LevelSkip:
					if (gameObject.activeSelf && _windowManager.OpenedWindows.Count == 1)
					{
						OnSkipButton();
					}
					break;
				case PlayerActionTypes.Triangle:
					if (gameObject.activeSelf && _windowManager.OpenedWindows.Count == 1)
					{
						OnRestartButton();
					}
					break;
			}
		}
		
		/// <summary>
		/// Removing every listener also drops the click-sound lambdas, which capture the SignalBus.
		/// </summary>
		private void OnDestroy()
		{
			_pauseButton?.onClick.RemoveAllListeners();
			_settingsButton?.onClick.RemoveAllListeners();
			_restartButton?.onClick.RemoveAllListeners();
			_exitButton?.onClick.RemoveAllListeners();
			_skipButton?.onClick.RemoveAllListeners();

			_signalBus.Unsubscribe<InputKeyDownSignal>(OnInputDown);
		}
		
		private void OnExitButton()
		{
			_windowManager.Show<ExitSimpleWindow>();
		}

		private void OnSettingsButton()
		{
			_windowManager.Show<SettingsWindow.SettingsWindow>();
		}

		private void OnRestartButton()
		{
			_windowManager.Show<RestartWindow.RestartWindow>(-1);
		}

		private void OnSkipButton()
		{
			// Fires the skip signal first, then asks WindowManager to hide the pause window by its
			// type.
			_signalBus?.Fire(new AllGoalsSkipSignal());
			_windowManager.Hide<PauseWindow>();
		}

		private void OnPauseButton()
		{
			_windowManager.Hide(this);
		}		
		
		/// <summary>
		/// Zenject runs this after the [Inject] Construct method, so the window is already
		/// registered when its object is deactivated.
		/// </summary>
		public void Initialize()
		{
			gameObject.SetActive(false);
		}
	}
}
