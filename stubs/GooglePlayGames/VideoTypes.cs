// Stand-in for GooglePlayGames.BasicApi.Video.VideoCapabilities and VideoCaptureState (Google Play Games plugin): named by the vendored IVideoClient only.
namespace GooglePlayGames.BasicApi.Video
{
    // Nothing in the game implements or calls IVideoClient, so no member is used.
    public class VideoCapabilities
    {
    }

    public class VideoCaptureState
    {
    }
}
