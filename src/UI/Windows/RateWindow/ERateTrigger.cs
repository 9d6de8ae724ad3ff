/*
 * Source that opened the rate window. Unknown is 0 and so is the default.
 */
namespace Game.UI.Windows.RateWindow
{
    public enum ERateTrigger
    {
        Unknown,
        StarChest,
        LevelChest,
        AdChest,
        Settings,
        SuperAdChest,
    }
}
