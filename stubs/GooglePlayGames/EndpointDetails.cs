// Stand-in for GooglePlayGames.BasicApi.Nearby.EndpointDetails (Google Play Games plugin): named by the vendored IDiscoveryListener only.
namespace GooglePlayGames.BasicApi.Nearby
{
    // Nothing in the game implements IDiscoveryListener, so no member is used.
    public struct EndpointDetails
    {
    }
}
