/*
 * Makes the cabinet canvas render through the interface camera and fires
 * CabinetItemPositionUpdateSignal in Awake.
 */
using Game.Managers.CameraManager;
using static Game.UI.Cabinet.CabinetSignals;
using UnityEngine;
using Zenject;

namespace Game.UI.GameCanvas
{
    public class UiCabinetCanvas : MonoBehaviour
    {
        public void Awake()
        {
            // This uses the injected signal bus, so Construct must already have run when Awake is
            // called.
            _signalBus.Fire<CabinetItemPositionUpdateSignal>();
        }

        [Inject]
        public void Construct(InterfaceCamera interfaceCamera, SignalBus signalBus)
        {
            _camera = interfaceCamera;
            _canvas = GetComponent<Canvas>();
            _signalBus = signalBus;
            _canvas.worldCamera = _camera.GetView().GetUnityView();
        }

        private InterfaceCamera _camera;
        private Canvas _canvas;
        private SignalBus _signalBus;

        public void OnDestroy()
        {
        }
    }
}
