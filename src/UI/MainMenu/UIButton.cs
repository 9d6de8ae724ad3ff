/*
 * Base for main-menu buttons. It collects shared services, passes gamepad key signals to the
 * virtual OnInputDown and mouse clicks to the virtual OnButtonClick, and plays the click sound on
 * each click. Subclasses override these hooks and Inititalize, which runs at the end of Construct
 * once every injected field is set.
 */
using System;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.VersionManager;
using Game.UI.Buttons;
using Game.UI.Windows;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Zenject;
using Game.Systems.LocalizationSystem;

namespace Game.UI.MainMenu
{
    public class UIButton : MonoBehaviour
    {
        [SerializeField]
        protected Button _button;

        protected GameManager             _gameManager;
        protected ISaveManager            _saveManager;
        protected SignalBus               _signalBus;
        protected WindowManager           _windowManager;
        protected GamepadIcon             _gamepadIcon;
        protected LocalizationSystem      _localizationSystem;
        protected VersionManagerInstaller.GameVersion _version;

        [Inject]
        public void Construct(
            WindowManager windowManager,
            SignalBus signalBus,
            GamepadIcon gamepadIconProvider,
            ISaveManager saveManager,
            VersionManagerInstaller.GameVersion version,
            GameManager gameManager,
            LocalizationSystem localizationSystem)
        {
            _version = version;
            _localizationSystem = localizationSystem;
            _gameManager = gameManager;
            _saveManager = saveManager;
            _windowManager = windowManager;
            _signalBus = signalBus;
            _gamepadIcon = gamepadIconProvider;
            _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
            // Inititalize is called after all fields are assigned, so overrides can use
            // _gamepadIcon, _windowManager and the other services.
            Inititalize();
        }

        public virtual void OnInputDown(InputKeyDownSignal signal)
        {
        }

        public void Awake()
        {
            // Falls back to a Button on the same object when none is assigned in the inspector.
            // With neither, no listeners are added.
            if (_button == null)
            {
                _button = GetComponent<Button>();
            }

            _button?.onClick.AddListener(OnButtonClick);
            // The sound lambda reads _signalBus only when the button is clicked, not when the
            // listener is added.
            _button?.onClick.AddListener(() => { _signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick }); });
        }

        public virtual void Inititalize()
        {
            
        }

        public virtual void OnButtonClick()
        {
        }

        protected void OnDestroy()
        {
            // Removes every click listener, including any added by other code, then drops the
            // input subscription made in Construct.
            _button?.onClick.RemoveAllListeners();
            _signalBus.Unsubscribe<InputKeyDownSignal>(OnInputDown);
        }
    }
}
