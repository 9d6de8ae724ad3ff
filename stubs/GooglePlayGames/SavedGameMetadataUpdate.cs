// Stand-in for GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate (Google Play Games plugin): named by the vendored ISavedGameClient/IConflictResolver only.
namespace GooglePlayGames.BasicApi.SavedGame
{
    // Nothing in the game implements or calls ISavedGameClient or IConflictResolver, so no member is used.
    public struct SavedGameMetadataUpdate
    {
    }
}
