/*
 * Points an injected Canvas at the interface camera: when Zenject calls Construct, the canvas's
 * worldCamera is set to that camera's Unity view. Awake and OnDestroy are empty.
 */
using Game.Managers.CameraManager;
using UnityEngine;
using Zenject;

namespace Game.UI.SubCanvas
{
    public class UISubCanvas : MonoBehaviour
    {
        private InterfaceCamera _camera;
        
        private Canvas _canvas;

        public void Awake()
        {
        }

        [Inject]
        public void Construct(InterfaceCamera interfaceCamera, Canvas canvas)
        {
            _camera = interfaceCamera;
            _canvas = canvas;
            
            // The view is read once at injection, so a later change of the camera's view does not
            // reach this canvas.
            _canvas.worldCamera = _camera.GetView().GetUnityView();
        }

        public void OnDestroy()
        {
        }
    }
}
