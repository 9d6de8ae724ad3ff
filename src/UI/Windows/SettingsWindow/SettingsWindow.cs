/*
 * Shows a modal settings window whose controls change audio, screen and gamepad settings live, and
 * which can either keep those changes or roll them back. Construct must run first: it injects the
 * dependencies, adds a hidden CanvasGroup, registers with WindowManager and wires each control so
 * that every change is written straight to the settings objects. Show snapshots the current values
 * into a Settings object and pushes them into the controls. Cancel copies that snapshot back,
 * while Save only hides, so whatever the controls already wrote is kept. Input signals let a
 * gamepad trigger the same two actions while the window is active.
 */
using System;
using DG.Tweening;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.InputManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.AnalyticsSystem;
using Game.Systems.AudioSettings;
using Game.Systems.ControlSettings;
using Game.Systems.LocalizationSystem;
using Game.Systems.ScreenSettings;
using Game.UI.Buttons;
using Game.UI.Windows.Interfaces;
using Zenject;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using AudioSettings = Game.Systems.AudioSettings.AudioSettings;

namespace Game.UI.Windows.SettingsWindow
{
	public class SettingsWindow : MonoBehaviour, IWindow, IInitializable
	{
		private AudioSettings _audioSettings;
		[SerializeField] private Button _cancelButton;
		/// <summary>
		/// Hides the object at start-up; visibility afterwards is driven by the CanvasGroup in Show
		/// and Hide.
		/// </summary>
		public void Initialize()
		{
			gameObject.SetActive(false);
		}

		private CanvasGroup _canvasGroup;
		[SerializeField] private GameObject _choose;
		[SerializeField] private RectTransform _content;
		[SerializeField] private GameObject _gamepad;
		[SerializeField] private Text _gamepadText;
		[SerializeField] private Toggle _gamepadToggle;
		[SerializeField] private GameObject _cursor;
		[SerializeField] private Text _cursorText;
		[SerializeField] private Toggle _cursorToggle;
		[SerializeField] private GameObject _fullscreen;
		[SerializeField] private Text _fullscreenText;
		[SerializeField] private Toggle _fullscreenToggle;
		private IGameAnalyticsGroup _gameAnalyticsGroup;
		private bool _isGamepadConnected;
		private GamepadInputManager _gamepadInputManager;

		private GamepadIcon _gamepadIcon;

		[SerializeField] private Text _headerText;

		/// <summary>
		/// Prefix of every localization key used by Localize, for example
		/// "ui.window.settings.music".
		/// </summary>
		private readonly string _localKitPreffix = "ui.window.settings.";

		/// <summary>
		/// Snapshot taken in Show, which OnCancelClick restores; it is null until Show has run
		/// once.
		/// </summary>
		private Settings _lastSettings;

		private LocalizationSystem _localizationSystem;

		[SerializeField] private Slider _musicSlider;

		[SerializeField] private Text _musicText;

		[SerializeField] private Button _saveButton;
		private ScreenSettings _screenSettings;
		private ControllSettings _controllSettings;

		[SerializeField] private Slider _sfxSlider;

		[SerializeField] private Text _sfxText;

		private SignalBus _signalBus;

		[SerializeField] private Text _soundOnText;

		[SerializeField] private Toggle _soundOnToggle;

		/// <summary>
		/// Realtime timestamp taken in Show, used by Hide to report whole seconds spent on the
		/// screen.
		/// </summary>
		private float _spentTime;

		private WindowManager _windowManager;

		public void Show(params object[] args)
		{
			// Realtime is used rather than scaled time, so a paused game (timeScale 0) still
			// measures time spent here.
			_spentTime = Time.realtimeSinceStartup;

			_gameAnalyticsGroup.ScreenVisit(EScreenType.Settings);
			// Jumping any running tween to its end first lets a pending Hide fade finish its
			// OnComplete and deactivate the object before it is re-enabled below; otherwise a late
			// deactivation would hide the freshly shown window.
			_canvasGroup.DOComplete();
			transform.DOComplete();
			gameObject.SetActive(true);
			_canvasGroup.interactable = true;
			_canvasGroup.blocksRaycasts = true;
			_canvasGroup.DOFade(1f, 0.4f);
			// Sound is on only if both music and effects are enabled, and the cursor flag is
			// stored inverted, so System cursor equals not CustomCursor.
			_lastSettings = new Settings
			{
				MusicVolume = _audioSettings.MusicVolume,
				SoundVolume = _audioSettings.SoundVolume,
				Fullscreen = _screenSettings.Fullscreen,
				SoundEnable = _audioSettings.MusicEnabled && _audioSettings.SoundEnabled,
				SystemCursor = !_screenSettings.CustomCursor,
				Gamepad = _controllSettings.Gamepad
			};
			// Setting isOn or value fires the listeners from Construct when the value changes,
			// which write the same value back to the settings.
			_fullscreenToggle.isOn = _lastSettings.Fullscreen;
			_cursorToggle.isOn = _lastSettings.SystemCursor;
			_soundOnToggle.isOn = _lastSettings.SoundEnable;
			// Settings store volume as 0–100 while the sliders use 0–1, so a volume of 75 shows as
			// 0.75.
			_musicSlider.value = _lastSettings.MusicVolume / 100;
			_sfxSlider.value = _lastSettings.SoundVolume / 100;
			_gamepadToggle.isOn = _lastSettings.Gamepad;
			
			// Gives keyboard and gamepad navigation a starting control.
			EventSystem.current.SetSelectedGameObject(_musicSlider.gameObject);
			
			_gamepadIcon?.GetGamepadIconImage(_cancelButton,  PlayerActionTypes.Reject);
			_gamepadIcon?.GetGamepadIconImage(_saveButton,  PlayerActionTypes.Square);
			_signalBus.Fire(new InputWindowsSignal{IsWindowOpen = true});
		}

		public void Hide()
		{	
			_canvasGroup.DOComplete();
			// The fade ends by disabling input and deactivating the object, so IsShowing stays
			// true until the fade finishes.
			_canvasGroup.DOFade(0f, 0.4f).OnComplete(() =>
			{
				// Guards against reporting time when the object is already inactive. For example,
				// opened at 10.2 s and closed at 13.9 s reports 4.
				if (gameObject.activeSelf)
				{
					_gameAnalyticsGroup.ScreenSpentTime(EScreenType.Settings,
						Mathf.RoundToInt(Time.realtimeSinceStartup - _spentTime));
				}

				_canvasGroup.interactable = false;
				_canvasGroup.blocksRaycasts = false;
				gameObject.SetActive(false);
			});
		}

		/// <summary>
		/// Interactable is true from Show until Hide's fade completes, which makes it the
		/// visibility flag.
		/// </summary>
		public bool IsShowing()
		{
			return _canvasGroup.interactable;
		}

		[Inject]
		public void Construct(WindowManager windowManager
			, LocalizationSystem localizationSystem
			, SignalBus signalBus
			, AudioSettings audioSettings
			, IGameAnalyticsGroup gameAnalyticsGroup
			, AnalyticsGlobalContext globalContext
			, ScreenSettings screenSettings
			, ISaveManager saveManager
			, GamepadIcon gamepadIconProvider
			, ControllSettings controllSettings
			, GamepadInputManager gamepadInputManager)
		{
			_gamepadInputManager = gamepadInputManager;
			_gameAnalyticsGroup = gameAnalyticsGroup;
			_audioSettings = audioSettings;
			_windowManager = windowManager;
			_localizationSystem = localizationSystem;
			_signalBus = signalBus;
			_screenSettings = screenSettings;
			_controllSettings = controllSettings;
			// The CanvasGroup is created here rather than serialized, so Show, Hide and IsShowing
			// all depend on Construct having run.
			_canvasGroup = gameObject.AddComponent<CanvasGroup>();
			_canvasGroup.alpha = 0f;
			_canvasGroup.interactable = false;
			_canvasGroup.blocksRaycasts = false;
			_gamepadIcon = gamepadIconProvider;
			_windowManager.RegisterWindow(this);
			// Each button has two listeners, its action and a click sound.
			_cancelButton.onClick.AddListener(OnCancelClick);
			_cancelButton.onClick.AddListener(() =>
			{
				_signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
			});
			_saveButton.onClick.AddListener(OnOkClick); 
			_saveButton.onClick.AddListener(() =>
			{
				_signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
			});
			_signalBus.Subscribe<GamepadIsAtachedSignal>(OnGamepadConnected);
			_signalBus.Subscribe<GamepadDisconnectSignal>(OnGamepadDisconnected);
			
			_fullscreenToggle.onValueChanged.AddListener(flag =>
			{
				_screenSettings.Fullscreen = flag;
				_signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
			});
			_cursorToggle.onValueChanged.AddListener(flag =>
			{
				_screenSettings.CustomCursor = !flag;
				_signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
			});
			_gamepadToggle.onValueChanged.AddListener(flag =>
			{
				// With a gamepad connected the choice is applied. Without one, switching on is
				// refused: the setting and toggle are forced off and an error window opens.
				// Switching off without a gamepad changes nothing.
				if (_gamepadInputManager.IsGamepadConnected())
				{
					_controllSettings.Gamepad = flag;
					_signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
				}
				else if (flag == true)
				{
					_controllSettings.Gamepad = false;
					_gamepadToggle.isOn = false;
					_windowManager.Show<ErrorWindow>("header.gamepad_not_connected", "gamepad_not_connected");
				}
				
			});
			_soundOnToggle.onValueChanged.AddListener(flag =>
			{
				_audioSettings.MusicEnabled = flag;
				_audioSettings.SoundEnabled = flag;
				_signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
			});
			// Slider 0.5 becomes volume 50, so volumes change live while the slider moves.
			_musicSlider.onValueChanged.AddListener(value =>
			{
				_audioSettings.MusicVolume = value * 100f;
			});
			_sfxSlider.onValueChanged.AddListener(value => { _audioSettings.SoundVolume = value * 100f; });
			_signalBus?.Subscribe<LocalizationChangedSignal>(Localize);
			// Fills the labels immediately and again whenever the language changes.
			Localize();
			_signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
		}

		public void OnInputDown(InputKeyDownSignal signal)
		{
			// Restores a selection when none exists, for example after a mouse click clears it, so
			// gamepad navigation keeps working.
			if (EventSystem.current.currentSelectedGameObject == null && gameObject.activeSelf)
			{
				EventSystem.current.SetSelectedGameObject(_musicSlider.gameObject);
			}
			// Every branch also requires some window to be open and this object to be active.
			// Reject acts as Cancel and Square acts as Save, each with a click sound.
			if (signal.ActionType == PlayerActionTypes.Reject && signal.IsSomeWindowOpen && gameObject.activeSelf)
			{
				_signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
				OnCancelClick();
			}

			if (signal.ActionType == PlayerActionTypes.Square && signal.IsSomeWindowOpen&& gameObject.activeSelf)
			{
				_signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
				OnOkClick();
			}

			// Zoom, Up and Down only play the click sound here.
			if (signal.ActionType == PlayerActionTypes.Zoom && signal.IsSomeWindowOpen&& gameObject.activeSelf)
			{
				_signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
			}

			if (signal.ActionType == PlayerActionTypes.Up && signal.IsSomeWindowOpen&& gameObject.activeSelf)
			{
				_signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
			}

			if (signal.ActionType == PlayerActionTypes.Down && signal.IsSomeWindowOpen&& gameObject.activeSelf)
			{
				_signalBus.Fire(new UIAudioPlaySignal {AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick});
			}
		}

		/// <summary>
		/// Hides first, then restores each snapshot value. Because one sound flag covers both
		/// channels, music on with effects off is restored as both off.
		/// </summary>
		private void OnCancelClick()
		{
			_windowManager.Hide(this);
			_audioSettings.MusicVolume = _lastSettings.MusicVolume;
			_audioSettings.SoundVolume = _lastSettings.SoundVolume;
			_screenSettings.Fullscreen = _lastSettings.Fullscreen;
			_audioSettings.MusicEnabled = _lastSettings.SoundEnable;
			_audioSettings.SoundEnabled = _lastSettings.SoundEnable;
			_screenSettings.CustomCursor = !_lastSettings.SystemCursor;
			_controllSettings.Gamepad = _lastSettings.Gamepad;
		}

		private void OnGamepadConnected()
		{
			_isGamepadConnected = true;
		}

		private void OnGamepadDisconnected()
		{
			_isGamepadConnected = false;
		}
		private void OnOkClick()
		{
			_windowManager.Hide(this);
		}

		/// <summary>
		/// Each key is the prefix plus a suffix, such as "ui.window.settings.header".
		/// </summary>
		protected virtual void Localize()
		{
			_headerText.text = _localizationSystem._($"{_localKitPreffix}header");
			_musicText.text = _localizationSystem._($"{_localKitPreffix}music");
			_sfxText.text = _localizationSystem._($"{_localKitPreffix}sfx");
			_soundOnText.text = _localizationSystem._($"{_localKitPreffix}soundon");
			_fullscreenText.text = _localizationSystem._($"{_localKitPreffix}fullscreen");
			_cursorText.text = _localizationSystem._($"{_localKitPreffix}cursor");
			_gamepadText.text = _localizationSystem._($"{_localKitPreffix}gamepad");
		}

		/// <summary>
		/// Removes the button listeners and unsubscribes the four signal handlers that Construct
		/// subscribed.
		/// </summary>
		private void OnDestroy()
		{
			_cancelButton.onClick.RemoveAllListeners();
			_saveButton.onClick.RemoveAllListeners();
			_signalBus?.Unsubscribe<LocalizationChangedSignal>(Localize);
			_signalBus.Unsubscribe<InputKeyDownSignal>(OnInputDown);
			_signalBus.Unsubscribe<GamepadIsAtachedSignal>(OnGamepadConnected);
			_signalBus.Unsubscribe<GamepadDisconnectSignal>(OnGamepadDisconnected);
		}

		/// <summary>
		/// Values captured when the window opens. Volumes use the 0–100 scale, and SystemCursor is
		/// the inverse of CustomCursor.
		/// </summary>
		internal class Settings
		{
			public bool Fullscreen;
			public float MusicVolume;
			public bool SoundEnable;
			public float SoundVolume;
			public bool SystemCursor;
			public bool Gamepad;
		}
	}
}
