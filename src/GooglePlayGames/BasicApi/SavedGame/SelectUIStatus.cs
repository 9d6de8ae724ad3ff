/*
 * Positive values are user outcomes (a save selected or the UI closed) and negative values are
 * errors; 0 names no member.
 */
namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SelectUIStatus
    {
        UserClosedUI = 2,
        SavedGameSelected = 1,
        InternalError = -1,
        TimeoutError = -2,
        AuthenticationError = -3,
        BadInputError = -4,
    }
}
