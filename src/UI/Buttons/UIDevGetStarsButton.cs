/*
 * A dev-mode button that grants five stars and saves at once, shown only while dev mode is on and
 * hidden or shown again as DevModeChangedSignal reports changes.
 */
using Game.Helpers.DevModeManager;
using Game.Helpers.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.StarManager;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Buttons
{
    public class UIDevGetStarsButton : MonoBehaviour
    {
        private StarManager _starManager;
        private SignalBus _signalBus;
        private DevModeManager _devModeManager;
        private ISaveManager _saveManager;
        public Button Button;

        [Inject]
        public void Construct(
            ISaveManager saveManager,
            StarManager starManager,
            SignalBus signalBus,
            DevModeManager devModeManager)
        {
            _starManager = starManager;
            _devModeManager = devModeManager;
            _signalBus = signalBus;
            _saveManager = saveManager;
            // The click adds stars without playing a sound, unlike the buttons that also attach
            // the UIAudioPlaySignal listener.
            Button.onClick.AddListener(OnButtonClick);
            _signalBus?.Subscribe<DevModeChangedSignal>(OnDevModeChanged);
            gameObject.SetActive(_devModeManager.DevModeFlag);
        }

        private void OnButtonClick()
        {
            // Saving straight after the increase writes the new star total to storage even if the
            // game closes before the next regular save.
            _starManager.Increase(5);
            _saveManager.Save();
        }

        /// <summary>
        /// Follows the dev flag carried by the signal; a handler call that reaches a destroyed
        /// object throws MissingReferenceException, which is ignored.
        /// </summary>
        public void OnDevModeChanged(DevModeChangedSignal signal) {
            try {
                gameObject.SetActive(signal.Flag);
            }
            catch (MissingReferenceException) {
            }
        }

        /// <summary>
        /// Removes the click listener and the dev-mode subscription added in Construct.
        /// </summary>
        public void OnDestroy() {
            Button.onClick.RemoveListener(OnButtonClick);
            _signalBus?.Unsubscribe<DevModeChangedSignal>(OnDevModeChanged);
        }
    }
}
