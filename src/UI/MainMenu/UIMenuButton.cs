/*
 * Returns to the main menu state, either from a click or from the gamepad Reject action when no
 * window is open, and shows the Reject icon on the button. Click listeners are added in Awake,
 * with a fallback to a Button on the same object, while the input subscription is made in
 * Construct. OnDestroy removes both.
 */
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Managers.InputManager;
using Game.UI.Buttons;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.MainMenu
{
    /// <summary>
    /// Manages the behavior of the main menu button.
    /// </summary>
    public class UIMenuButton : MonoBehaviour
    {
        [SerializeField]
        private Button _button;

        private GameManager _gameManager;
        private SignalBus _signalBus;

        [Inject]
        public void Construct(GameManager gameManager, SignalBus signalBus,GamepadIcon gamepadIconProvider)
        {
            _gameManager = gameManager;
            _signalBus = signalBus;
            gamepadIconProvider?.GetGamepadIconImage(_button, PlayerActionTypes.Reject);
            _signalBus.Subscribe<InputKeyDownSignal>(OnInputDown);
        }
        
        public void OnInputDown(InputKeyDownSignal signal)
        {
            if (signal.ActionType == PlayerActionTypes.Reject && !signal.IsSomeWindowOpen)
            {
                // The gamepad path plays the click sound itself because it does not invoke the
                // onClick listeners.
                _signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick });
                OnButtonClick();
            }
        }
        
        private void Awake()
        {
            if (_button == null)
            {
                _button = GetComponent<Button>();
            }
            _button?.onClick.AddListener(OnButtonClick);
            _button?.onClick.AddListener(() => { _signalBus.Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick }); });
        }
        

        public virtual void OnButtonClick()
        {
            _gameManager.ChangeState(GameState.Menu);
            // FirstMenuLaunch is set only after ChangeState has returned.
            _gameManager.FirstMenuLaunch = true;
        }

        protected void OnDestroy()
        {
            _button?.onClick.RemoveAllListeners();
            _signalBus.Unsubscribe<InputKeyDownSignal>(OnInputDown);
        }
    }
}
