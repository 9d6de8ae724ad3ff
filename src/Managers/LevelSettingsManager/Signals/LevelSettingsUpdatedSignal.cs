/*
 * Requests a level settings reload; Level carries a level number for receivers.
 */
namespace Game.Managers.LevelSettingsManager.Signals
{
    public class LevelSettingsUpdatedSignal
    {
        public int Level;
    }
}
