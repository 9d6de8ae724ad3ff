/*
 * Receives the capture overlay's new VideoCaptureOverlayState when that state changes.
 */
namespace GooglePlayGames.BasicApi.Video
{
    public interface CaptureOverlayStateListener
    {
        void OnCaptureOverlayStateChanged(VideoCaptureOverlayState overlayState);
    }
}
