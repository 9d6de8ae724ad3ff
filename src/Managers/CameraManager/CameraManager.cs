/*
 * Holds the interface and main camera wrappers, hands them out, and each frame compares the screen
 * size with the last one seen. When it differs, it notifies both cameras. The stored width and
 * height start at zero, so the first Tick with a nonzero screen size notifies both.
 */
using UnityEngine;
using Zenject;

namespace Game.Managers.CameraManager
{
    public class CameraManager : IInitializable, ITickable
    {
        private readonly InterfaceCamera _hudCamera;
        private readonly MainCamera _mainCamera;
        private int _screenHeight;
        private int _screenWidth;

        public CameraManager(InterfaceCamera hudCamera, MainCamera mainCamera)
        {
            _hudCamera = hudCamera;
            _mainCamera = mainCamera;
        }

        public MainCamera GetMainCamera()
        {
            return _mainCamera;
        }

        public InterfaceCamera GetInterfaceCamera()
        {
            return _hudCamera;
        }

        public void Initialize()
        {
        }

        public void Tick()
        {
            if (_screenWidth != Screen.width || _screenHeight != Screen.height)
            {
                _hudCamera.OnScreenSizeChanged();
                _mainCamera.OnScreenSizeChanged();

                // The new size is stored only after notifying, so each resize triggers one
                // notification.
                _screenWidth = Screen.width;
                _screenHeight = Screen.height;
            }
        }
    }
}
