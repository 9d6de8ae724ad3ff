/*
 * Shows or hides its GameObject by dev mode: it reads the manager's flag on Start, then follows
 * every DevModeChangedSignal until OnDestroy unsubscribes.
 */
using Game.Helpers.Signals;
using Zenject;
using UnityEngine;

namespace Game.Helpers
{
    public class DevModeComponent : MonoBehaviour
    {
        private SignalBus _signalBus;
        private Game.Helpers.DevModeManager.DevModeManager _devModeManager;
        
        [Inject]
        public void Construct(SignalBus signalBus, DevModeManager.DevModeManager devModeManager)
        {
            _devModeManager = devModeManager;
            _signalBus = signalBus;
            _signalBus?.Subscribe<DevModeChangedSignal>(OnDevModeChanged);
        }

        public void Start()
        {
            gameObject.SetActive(_devModeManager.DevModeFlag);
        }

        public void OnDevModeChanged(DevModeChangedSignal signal)
        {
            try
            {
                // A MissingReferenceException is swallowed, covering a signal that arrives once
                // this object is destroyed but before OnDestroy has unsubscribed.
                gameObject.SetActive(signal.Flag);
            }
            catch (UnityEngine.MissingReferenceException)
            {
            }
        }

        public void OnDestroy()
        {
            _signalBus?.Unsubscribe<DevModeChangedSignal>(OnDevModeChanged);
        }
    }
}
