/*
 * Global UI canvas that renders through the interface camera. Construct gives the canvas that
 * camera's Unity camera as its world camera. GetCamera reads the same camera from the interface
 * camera on each call instead of keeping it.
 */
using Game.Managers.CameraManager;
using UnityEngine;
using Zenject;

namespace Game.UI.GlobalCanvas
{
    public class UIGlobalCanvas : MonoBehaviour
    {
        private InterfaceCamera _camera;
        private UnityEngine.Canvas _canvas;

        public void Awake()
        {
        }

        [Inject]
        public void Construct(InterfaceCamera interfaceCamera, UnityEngine.Canvas canvas)
        {
            _camera = interfaceCamera;
            _canvas = canvas;
            _canvas.worldCamera = _camera.GetView().GetUnityView();
        }

        public Camera GetCamera()
        {
            return _camera.GetView().GetUnityView();
        }

        public void OnDestroy()
        {
        }
    }
}
