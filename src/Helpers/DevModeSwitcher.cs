/*
 * Binds a UI toggle to one dev-mode setting chosen by _buttonType. Injection seeds the toggle from
 * DevModeManager, attaches the change listener and hides the switcher when the manager says it
 * should not be shown. The hints toggle writes straight to the manager, while the dev-mode toggle
 * only fires DevModeChangedSignal for listeners such as DevModeComponent. While the switcher is
 * active, Update copies the manager's flags back into the toggle every frame.
 */
using Game.Helpers.DevModeManager;
using Game.Helpers.Signals;
using UnityEngine.UI;
using Zenject;
using UnityEngine;

namespace Game.Helpers
{
    public class DevModeSwitcher : MonoBehaviour
    {
        private SignalBus _signalBus;
        private Game.Helpers.DevModeManager.DevModeManager _devModeManager;
        [SerializeField] private DevModeButtons _buttonType;
        [SerializeField] private Toggle _toggle;
        
        [Inject]
        public void Construct(SignalBus signalBus, DevModeManager.DevModeManager devModeManager)
        {
            _devModeManager = devModeManager;
            _signalBus = signalBus;

            // The toggle is seeded before the listener is attached, so this assignment does not
            // trigger OnValueChanged.
            switch (_buttonType)
            {
                case DevModeButtons.HintsAndTutors:
                    _toggle.isOn = _devModeManager.DisableTutorsAndHintsFlag;
                    break;
                case DevModeButtons.DevMode:
                    _toggle.isOn = _devModeManager.DevModeFlag;
                    break;
            }
            
            _toggle.onValueChanged.AddListener(OnValueChanged);
            
            if (!_devModeManager.IsShowDevModeSwitcher())
                gameObject.SetActive(false);
        }

        private void Awake()
        {
            // Broadcasts the toggle state on Awake, for the dev-mode button only.
            if (_buttonType == DevModeButtons.DevMode)
                _signalBus?.Fire<DevModeChangedSignal>(new DevModeChangedSignal
                {
                    Flag = _toggle.isOn
                });
        }

        public void OnValueChanged(bool flag)
        {
            switch (_buttonType)
            {
                case DevModeButtons.HintsAndTutors:
                    _devModeManager.DisableTutorsAndHintsFlag = flag;
                    break;
                case DevModeButtons.DevMode:
                    // The dev-mode flag is not written to the manager here; only the signal
                    // carries the new value.
                    _signalBus?.Fire<DevModeChangedSignal>(new DevModeChangedSignal
                    {
                        Flag = flag
                    });
                    break;
            }
        }

        private void OnDestroy()
        {
            _toggle.onValueChanged.RemoveListener(OnValueChanged);
        }

        private void Update()
        {
            // Keeps the toggle in step with flags changed elsewhere; setting isOn to a different
            // value invokes onValueChanged, so OnValueChanged runs again for that change.
            if (_devModeManager.IsShowDevModeSwitcher())
            {
                switch (_buttonType)
                {
                    case DevModeButtons.HintsAndTutors:
                        _toggle.isOn = _devModeManager.DisableTutorsAndHintsFlag;
                        break;
                    case DevModeButtons.DevMode:
                        _toggle.isOn = _devModeManager.DevModeFlag;
                        break;
                }
            }
        }
    }
}
