// Stand-in for GooglePlayGames.BasicApi.ResponseStatus (Google Play Games plugin): named by the vendored IVideoClient only.
namespace GooglePlayGames.BasicApi
{
    // Nothing in the game implements or calls IVideoClient, so no value is ever used.
    public enum ResponseStatus
    {
    }
}
