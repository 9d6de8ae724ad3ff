/*
 * Points the game canvas at the interface camera: Construct sets the injected Canvas's worldCamera
 * to the camera's Unity view. The installer resolves that Canvas from this object's own Canvas
 * component.
 */
using Game.Managers.CameraManager;
using UnityEngine;
using Zenject;

namespace Game.UI.GameCanvas
{
    public class UIGameCanvas : MonoBehaviour
    {
        public void Awake()
        {
        }

        [Inject]
        public void Construct(InterfaceCamera interfaceCamera, Canvas canvas)
        {
            _camera = interfaceCamera;
            _canvas = canvas;
            _canvas.worldCamera = _camera.GetView().GetUnityView();
        }

        private InterfaceCamera _camera;
        private Canvas _canvas;

        public void OnDestroy()
        {
        }
    }
}
