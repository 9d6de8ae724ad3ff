/*
 * A dev-mode button that fires a DevModeCommandSignal carrying its inspector-chosen Command when
 * clicked, and is visible only while dev mode is on.
 */
using Game.Helpers.DevModeManager;
using Game.Helpers.Signals;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Buttons
{
    public class UIDevCommandButton : MonoBehaviour
    {
        private DevModeManager _devModeManager;

        private SignalBus _signalBus;

        public Button Button;

        public DevModeCommandSignal.ECommand Command;

        [Inject]
        public void Construct(
            ISaveManager saveManager, 
            SignalBus signalBus,
            DevModeManager devModeManager)
        {
            _devModeManager = devModeManager;
            _signalBus = signalBus;
            Button.onClick.AddListener(OnButtonClick);
            _signalBus?.Subscribe<DevModeChangedSignal>(OnDevModeChanged);
            // The initial visibility comes from the current dev flag; later changes arrive through
            // DevModeChangedSignal.
            gameObject.SetActive(_devModeManager.DevModeFlag);
        }

        private void OnButtonClick()
        {
            _signalBus.Fire(new DevModeCommandSignal { Command = Command });
        }

        /// <summary>
        /// If the signal arrives after the GameObject has been destroyed, SetActive throws
        /// MissingReferenceException, which is swallowed so the signal dispatch is not interrupted.
        /// </summary>
        public void OnDevModeChanged(DevModeChangedSignal signal) {
            try {
                gameObject.SetActive(signal.Flag);
            }
            catch (MissingReferenceException) {
            }
        }

        /// <summary>
        /// Undoes both registrations from Construct; the null-conditional matches the one used at
        /// subscribe time.
        /// </summary>
        public void OnDestroy() {
            Button.onClick.RemoveListener(OnButtonClick);
            _signalBus?.Unsubscribe<DevModeChangedSignal>(OnDevModeChanged);
        }
    }
}
