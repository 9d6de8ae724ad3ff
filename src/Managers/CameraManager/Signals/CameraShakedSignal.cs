/*
 * Shake request read by MainCamera: duration in seconds and strength of the vertical shake.
 */
namespace Game.Managers.CameraManager.Signals
{
    public class CameraShakedSignal
    {
        public float Time;
        public float Force;
    }
}
