/*
 * Video capture queries and overlay control. Capabilities, capture state and availability for a
 * mode come back through callbacks paired with a ResponseStatus, while IsCaptureSupported answers
 * at once. The unregister call takes no listener argument.
 */
using System;

namespace GooglePlayGames.BasicApi.Video
{
    public interface IVideoClient
    {
        void GetCaptureCapabilities(Action<ResponseStatus, VideoCapabilities> callback);
        void ShowCaptureOverlay();
        void GetCaptureState(Action<ResponseStatus, VideoCaptureState> callback);
        void IsCaptureAvailable(VideoCaptureMode captureMode, Action<ResponseStatus, bool> callback);
        bool IsCaptureSupported();
        void RegisterCaptureOverlayStateChangedListener(CaptureOverlayStateListener listener);
        void UnregisterCaptureOverlayStateChangedListener();
    }
}
