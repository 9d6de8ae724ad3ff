/*
 * Toggle for the level recording tutorial, kept only in non-release builds. Each press, by click
 * or by the left bumper during gameplay, flips the guide state between On and Off. It then fires
 * the matching show or close signal, plays a click sound and shows only the button of _buttons
 * that matches the new state. In release builds the object deactivates and destroys itself during
 * injection, and no listeners are attached.
 */
using System.Collections.Generic;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.TutorialRecordManager;
using static Game.Managers.VersionManager.VersionManagerInstaller;
using Game.Systems.LocalizationSystem;
using Game.UI.Buttons;
using Game.UI.Windows;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class LevelRecButton : MonoBehaviour, IBounds, IInitializable
{
	private GuideButtonState _currentGuideButtonState;

	[SerializeField]
	private Button _currentButton;

	[SerializeField]
	private List<GuideButton> _buttons;

	protected GameVersion _version;

	protected GamepadIcon _gamepadIcon;

	protected SignalBus _signalBus;

	protected GameManager _gameManager;

	[Inject]
	public void Construct(WindowManager windowManager, SignalBus signalBus, GamepadIcon gamepadIconProvider, ISaveManager saveManager, GameVersion version, GameManager gameManager, LocalizationSystem localizationSystem)
	{
		_signalBus = signalBus;
		_gameManager = gameManager;
		_version = version;
		_gamepadIcon = gamepadIconProvider;
		// Initialize runs first, so release builds are already marked for destruction when the
		// early return skips every subscription.
		Initialize();
		if (_version.BuildType == GameBuildType.Release)
		{
			return;
		}
		_signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
		SetCurrentButton();
		_buttons.ForEach(delegate(GuideButton x)
		{
			x.Button.onClick.AddListener(OnButtonClick);
		});
	}

	/// <summary>
	/// Hides every entry, then shows the first one whose State equals the current state and stores
	/// it as _currentButton.
	/// </summary>
	private void SetCurrentButton()
	{
		_buttons.ForEach(delegate(GuideButton x)
		{
			x.Button.gameObject.SetActive(value: false);
		});
		_currentButton = _buttons.Find((GuideButton x) => x.State == _currentGuideButtonState).Button;
		_currentButton.gameObject.SetActive(value: true);
	}

	public void Initialize()
	{
		if (_version.BuildType == GameBuildType.Release)
		{
			base.gameObject.SetActive(value: false);
			// SetActive hides the object at once, while Destroy takes effect only after the
			// current frame's update.
			Object.Destroy(base.gameObject);
		}
		else
		{
			_gamepadIcon?.GetGamepadIconImage(base.gameObject.transform, PlayerActionTypes.LeftBumper);
		}
	}

	public void OnInputDown(InputKeyDownSignal signal)
	{
		if (signal.ActionType == PlayerActionTypes.LeftBumper && _gameManager.GetCurrentState() == GameState.Gameplay)
		{
			OnButtonClick();
		}
	}

	public void OnButtonClick()
	{
		_signalBus.Fire(new InputDownSignal
		{
			GameObject = base.gameObject
		});
		_signalBus.Fire(new UIAudioPlaySignal
		{
			AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
		});
		if (_currentGuideButtonState == GuideButtonState.On)
		{
			_currentGuideButtonState = GuideButtonState.Off;
			_signalBus.Fire<TutorialLevelRecCloseSignal>();
		}
		else
		{
			_currentGuideButtonState = GuideButtonState.On;
			_signalBus.Fire<TutorialLevelRecShowSignal>();
		}
		SetCurrentButton();
	}

	private void OnDestroy()
	{
		// TryUnsubscribe and the null check cover release builds, where no subscription was made.
		_signalBus?.TryUnsubscribe<InputKeyDownSignal>(OnInputDown);
	}

	public Button GetButton()
	{
		return _currentButton;
	}

	public Bounds GetBounds()
	{
		// The bounds are a 1.2-unit cube centred 1.1 units below the button's position.
		return new Bounds(base.transform.position + new Vector3(0f, -1.1f, 0f), Vector3.one * 1.2f);
	}
}
