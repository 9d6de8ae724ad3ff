/*
 * Why a level was left: to the menu or by closing the app.
 */
namespace Game.Systems.AnalyticsSystem
{
    public enum ELevelQuitReason
    {
        QuitToMenu,
        CloseApp
    }
}
