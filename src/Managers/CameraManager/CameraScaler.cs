/*
 * Sets the orthographic size of both cameras from the screen aspect ratio at start. LateTick
 * repeats this whenever the screen width or height changes.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.CameraManager
{
    public class CameraScaler : IInitializable, ILateTickable
    {
        private readonly InterfaceCamera _interfaceCamera;
        private readonly MainCamera _mainCamera;

        private int _screenHeight;
        private int _screenWidth;

        private readonly float _16_9 = 16f / 9f;
        private readonly float _4_3 = 4f / 3f;

        public CameraScaler(InterfaceCamera interfaceCamera, MainCamera mainCamera)
        {
            _interfaceCamera = interfaceCamera;
            _mainCamera = mainCamera;
        }

        public void Initialize()
        {
            var cameraAspect = (float) Screen.width / Screen.height;

            var mainCameraRange = 7.7f;
            // Interface size is clamped between 7.7 (aspect 16:9 or wider) and 9 (4:3 or
            // narrower). For example, aspect 1.5 gives (1.778 - 1.5) / 0.444 = 0.625, which lerps
            // to 7.7 + 1.3 * 0.625 = 8.51.
            var interfaceCameraRange = Mathf.Lerp(7.7f, 9f, Mathf.Clamp01((_16_9 - cameraAspect) / (_16_9 - _4_3)));

            // Main size stays at 7.7 for screens wider than 16:9. Otherwise it runs linearly from
            // 7.7 at 16:9 to 8.8 at 4:3 without clamping, so aspect 1.0 gives 8.8 + 1.1 * 0.75 =
            // 9.63.
            if (cameraAspect <= _16_9)
            {
                mainCameraRange = 8.8f - (8.8f - 7.7f) * (cameraAspect - _4_3) / (_16_9 - _4_3);
            }

            _mainCamera.GetView().orthographicSize = mainCameraRange;
            _interfaceCamera.GetView().GetUnityView().orthographicSize = interfaceCameraRange;

            // Stores the size used so LateTick can detect the next change.
            _screenHeight = Screen.height;
            _screenWidth = Screen.width;
        }

        public void LateTick()
        {
            if (_screenHeight != Screen.height || _screenWidth != Screen.width)
            {
                Initialize();
            }
        }
    }
}
