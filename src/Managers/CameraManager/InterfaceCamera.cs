/*
 * Thin wrapper that hands out the CameraView built from the interface camera prefab, which
 * CameraScaler resizes.
 */
using Zenject;

namespace Game.Managers.CameraManager
{
    public class InterfaceCamera : IInitializable
    {
        private readonly CameraView _cameraView;

        public InterfaceCamera(CameraView cameraView)
        {
            _cameraView = cameraView;
        }

        public void Initialize()
        {
        }

        public CameraView GetView()
        {
            return _cameraView;
        }

        internal void OnScreenSizeChanged()
        {
        }
    }
}
