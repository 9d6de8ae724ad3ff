/*
 * Opens the cabinet from the main menu, either from a button click or from the gamepad Triangle
 * action while no window is open. Construct wires the click listeners, puts the Triangle icon on
 * the button, applies localized text and subscribes to language changes and key input. OnDestroy
 * undoes each of these. Both paths play the click sound and then call OnCabinetButton.
 */
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.LocalizationSystem;
using Game.UI.Buttons;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.MainMenu
{
    /// <summary>
    /// Manages the behavior of the Cabinet button in the main menu.
    /// </summary>
    public class UICabinetButton : MonoBehaviour
    {
        private GameManager _gameManager;
        private LocalizationSystem _localizationSystem;

        private ISaveManager _saveManager;

        private SignalBus _signalBus;

        // Buttons
        [SerializeField]
        private Button _сabinetButton;

        // Text fields
        [SerializeField]
        private Text _сabinetText;

        [Inject]
        public void Construct(LocalizationSystem localizationSystem, GameManager gameManager,
            ISaveManager saveManager, SignalBus signalBus, GamepadIcon gamepadIconProvider)
        {
            _saveManager = saveManager;
            _gameManager = gameManager;
            _signalBus = signalBus;
            _localizationSystem = localizationSystem;

            // Add listener to the Cabinet button
            _сabinetButton.onClick.AddListener(OnCabinetButton);
            // Listeners are added here rather than in Awake, so the button must already be
            // assigned in the inspector when injection runs.
            _сabinetButton?.onClick.AddListener(() => { _signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick }); });
            _signalBus?.Subscribe<LocalizationChangedSignal>(OnLocalize);
            gamepadIconProvider?.GetGamepadIconImage(_сabinetButton, PlayerActionTypes.Triangle);
            OnLocalize();
            _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
        }

        public void OnInputDown(InputKeyDownSignal signal)
        {
            if (signal.ActionType == PlayerActionTypes.Triangle && !signal.IsSomeWindowOpen)
            {
                // The sound is fired here because a gamepad press does not go through the button's
                // onClick listeners.
                _signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick });
                OnCabinetButton();
            }
        }

        /// <summary>
        /// Updates the text on new selected language.
        /// </summary>
        private void OnLocalize()
        {
            _сabinetText.text = _localizationSystem._("ui.mainmenu.cabinetbutton");
        }

        /// <summary>
        /// Handle clicking the Cabinet button. Opens the Cabinet.
        /// </summary>
        private void OnCabinetButton()
        {
            // Reads the active storage's current chapter and writes the same value back, then
            // switches the game state to Cabinet.
            int currentChapter = _saveManager.GetActiveStorage().GetCurrentChapter();
            _saveManager.GetActiveStorage().SetCurrentChapter(currentChapter);
            _gameManager.ChangeState(GameState.Cabinet);
        }

        private void OnDestroy()
        {
            _signalBus.Unsubscribe<LocalizationChangedSignal>(OnLocalize);
            // TryUnsubscribe tolerates a missing input subscription, unlike the plain Unsubscribe
            // used for localization.
            _signalBus.TryUnsubscribe<InputKeyDownSignal>(OnInputDown);
            _сabinetButton.onClick.RemoveAllListeners();
        }
    }
}
