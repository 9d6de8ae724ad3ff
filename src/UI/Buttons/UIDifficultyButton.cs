/*
 * Opens the difficulty switch window from a click or the right trigger, and shows a sprite for the
 * save's current difficulty. The button and image are injected by their Hard-coded binding ids
 * instead of serialized fields. SwitchIcon runs once in Construct and again on every
 * GameDifficultyChangedSignal, so the sprite follows changes made in that window.
 */
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.InputManager;
using Game.Managers.SaveManager.Interfaces;
using Game.UI.Windows;
using Game.UI.Windows.DifficultySwitchWindow;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Buttons
{
    public class UIDifficultyButton : MonoBehaviour
    {
        private Button _button;
        private Image _image;
        private WindowManager _windowManager;

        private SignalBus _signalBus;
        private ISaveManager _saveManager;

        public Sprite Hard;
        public Sprite Challenge;
        public Sprite Relax;

        [Inject]
        public void Construct(
            [Inject(Id = "DifficultyButton")]
            Button button,
            [Inject(Id = "DifficultyImage")]
            Image image,
            WindowManager windowManager,
            SignalBus signalBus,
            ISaveManager saveManager,
            GamepadIcon gamepadIconProvider
        ) {
            _signalBus = signalBus;
            _saveManager = saveManager;
            _windowManager = windowManager;
            _image = image;
            _button = button;
            
            // Gives the button the right-trigger icon, matching the trigger handled in
            // OnInputDown; the call is skipped when no icon provider is injected.
            gamepadIconProvider?.GetGamepadIconImage(_button, PlayerActionTypes.RightTrigger);
            
            _button.onClick.AddListener(OnClickButton);
            _button.onClick.AddListener(()=>{
                _signalBus.Fire(new UIAudioPlaySignal()
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
            });
            SwitchIcon();
            // SwitchIcon takes no parameters, so the sprite is refreshed from storage rather than
            // from the signal's contents.
            _signalBus.Subscribe<GameDifficultyChangedSignal>(SwitchIcon);
            _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
        }

        /// <summary>
        /// The trigger path fires the click sound itself, because it calls OnClickButton directly
        /// instead of going through onClick; it is ignored while any window is open.
        /// </summary>
        public void OnInputDown(InputKeyDownSignal signal) {
            if (signal.ActionType == PlayerActionTypes.RightTrigger && !signal.IsSomeWindowOpen) {
                _signalBus.Fire(new UIAudioPlaySignal()
                {
                    AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick
                });
                OnClickButton();
            }
        }

        private void OnClickButton()
        {
            // IsHiddenClose false is passed so the window is opened with its close option visible.
            _windowManager.Show<DifficultySwitchWindow>(new DifficultySwitchWindowParams
            {
                IsHiddenClose = false
            });
        }

        private void SwitchIcon()
        {
            // A difficulty with no matching case leaves the current sprite unchanged.
            switch (_saveManager.GetActiveStorage().GetGameDifficulty()) {
                case EGameDifficulty.Challenge:
                    _image.sprite = Challenge;
                    break;

                case EGameDifficulty.Hard:
                    _image.sprite = Hard;
                    break;

                case EGameDifficulty.Relax:
                    _image.sprite = Relax;
                    break;
            }
        }

        /// <summary>
        /// Drops both signal subscriptions so neither handler runs after the object is gone.
        /// </summary>
        private void OnDestroy() {
            _signalBus.Unsubscribe<GameDifficultyChangedSignal>(SwitchIcon);
            _signalBus.Unsubscribe<InputKeyDownSignal>(OnInputDown);
        }
    }
}
