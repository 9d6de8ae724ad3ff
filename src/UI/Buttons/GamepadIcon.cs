/*
 * Keeps a registry of button icon images that show gamepad glyphs, and keeps those images in step
 * with the connected controller. Buttons register through GetGamepadIconImage, which finds the
 * icon image and passes it to SetGamepadIcon. SetGamepadIcon loads a sprite for the image and
 * stores it. Attach and disconnect signals set IsGamepadAttached, then show or hide every
 * registered image and reload sprites for the current controller family on attach. The registry is
 * emptied on CheckGamepadSignal and on any game state change other than Gameplay or PreGameplay,
 * so buttons must register again after that.
 */
using System;
using System.Collections.Generic;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.InputManager;
using Game.UI.Interfaces;
using InControl;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Buttons
{
	[CreateAssetMenu(fileName = "GamepadIconInstaller", menuName = "Installers/GamepadIconInstaller")]
	public class GamepadIconInstaller : ScriptableObjectInstaller<GamepadIconInstaller>
	{
		public override void InstallBindings()
		{
			// Bound as a non-lazy single instance, so one shared GamepadIcon is created at install
			// time and its signal subscriptions are active before any button asks for it.
			Container.BindInterfacesAndSelfTo<GamepadIcon>().AsSingle().NonLazy();
		}
	}
	
	public class GamepadIconData
	{
		public Image Image;
		public PlayerActionTypes ActionType;
	}
	
	public class GamepadIcon
	{
		private Image _gamepadIcon;
		private List<GamepadIconData> _gamepadIcons;
		private IUIIconLocator _uiIconLocator;
		
		public bool IsGamepadAttached = false;
		/// <summary>
		/// Suffix appended to an action name to build the sprite key. It stays null until the first
		/// attach signal, so keys built before then are the bare action name.
		/// </summary>
		private string _currentDeviceStyle;

		[Inject]
		public void Construct(IUIIconLocator uiIconLocator, SignalBus signalBus)
		{
			_uiIconLocator = uiIconLocator;
			_gamepadIcons = new List<GamepadIconData>();
			signalBus.Subscribe<GamepadIsAtachedSignal>(OnGamepadAttached);
			signalBus.Subscribe<GamepadDisconnectSignal>(OnGamepadDisconnected);
			signalBus.Subscribe<GameStateChangedSignal>(OnGamestateChanged);
			signalBus.Subscribe<CheckGamepadSignal>(OnGamepadCheck);
		}

		private void OnGamestateChanged(GameStateChangedSignal signal)
		{
			// Icons registered for the running level are kept across Gameplay and PreGameplay;
			// every other state drops them.
			if (signal.NewGameState == GameState.Gameplay || signal.NewGameState == GameState.PreGameplay)
			{
				return;
			}
			
			_gamepadIcons.Clear();
		}

		private void OnGamepadCheck()
		{
			_gamepadIcons.Clear();
		}

		public void OnGamepadAttached(GamepadIsAtachedSignal signal)
		{
			IsGamepadAttached = true;
			switch (signal.DeviceType)
			{
				case InputDeviceStyle.Xbox360:
				case InputDeviceStyle.XboxOne:
				case InputDeviceStyle.XboxSeries:
				// Unknown devices fall back to the Xbox glyph set, while any style not listed in a
				// case throws.
				case InputDeviceStyle.Unknown:
					_currentDeviceStyle = "_XBOX";
					break;
				case InputDeviceStyle.PlayStation3:
				case InputDeviceStyle.PlayStation4:
				case InputDeviceStyle.PlayStation5:
					_currentDeviceStyle = "_PS";
					break;
				case InputDeviceStyle.Switch:
				case InputDeviceStyle.Switch8BitStyle:
				case InputDeviceStyle.SwitchPro:
				case InputDeviceStyle.SwitchJoyConLeft:
				case InputDeviceStyle.SwitchJoyConPair:
				case InputDeviceStyle.SwitchJoyConRight:
				case InputDeviceStyle.SwitchSNES:
					_currentDeviceStyle = "_NINTENDO";
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			OnGamepadStateChange();
		}

		public void OnGamepadDisconnected()
		{
			IsGamepadAttached = false;
			OnGamepadStateChange();
		}

		private  void OnGamepadStateChange()
		{
			if (!IsGamepadAttached)
			{
				foreach (var icon in _gamepadIcons)
				{
					if (icon != null)
					{
						// This only hides the image; the entry stays in the list so a later attach
						// can show it again.
						icon.Image.enabled = false;
					}
				}
			}
			else
			{
				foreach (var icon in _gamepadIcons)
				{

					if (icon != null)
					{
						icon.Image.enabled = true;
						UpdateGamepadIcon(icon);
					}
				}
			}
		}

		public void GetGamepadIconImage(Button button, PlayerActionTypes actionType)
		{
			// Looks for a child named "ButtonIcon" and takes the first Image on it or below it. A
			// null button or a missing child leaves nothing registered.
			_gamepadIcon = button?.gameObject.transform.Find("ButtonIcon")?.GetComponentInChildren<Image>();
			if (_gamepadIcon != null)
			{
				var newData = new GamepadIconData
				{
					ActionType = actionType,
					Image = _gamepadIcon
				};

				SetGamepadIcon(newData);
			}
		}

		public void GetGamepadIconImage(Transform button, PlayerActionTypes actionType)
		{
			_gamepadIcon = button?.Find("ButtonIcon")?.GetComponentInChildren<Image>();
			if (_gamepadIcon != null)
			{
				var newData = new GamepadIconData
				{
					ActionType = actionType,
					Image = _gamepadIcon
				};

				SetGamepadIcon(newData);
			}
		}

		public void SetGamepadIcon(GamepadIconData newIcon)
		{
			// The key joins the action and the device suffix, e.g. RightBumper on a PlayStation 4
			// pad gives "RightBumper_PS". The sprite is assigned whenever the locator calls back.
			_uiIconLocator.GetGamepadIconAsync($"{newIcon.ActionType}{_currentDeviceStyle}",
				x => { newIcon.Image.sprite = x; });
			
			_gamepadIcons.Add(newIcon);
			// _gamepadIcon is the image just stored by GetGamepadIconImage, so a newly registered
			// icon starts hidden while no gamepad is attached.
			_gamepadIcon.enabled = IsGamepadAttached;
		}

		public void UpdateGamepadIcon(GamepadIconData icon)
		{
			_uiIconLocator.GetGamepadIconAsync($"{icon.ActionType}{_currentDeviceStyle}",
				x => { icon.Image.sprite = x; });
		}
	}
}
