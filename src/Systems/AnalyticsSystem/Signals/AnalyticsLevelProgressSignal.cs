/*
 * Carries a level number that AnalyticsPropertiesHandler stores as LevelProgress and then syncs.
 */
namespace Game.Systems.AnalyticsSystem.Signals
{
    public class AnalyticsLevelProgressSignal
    {
        public int Level;
    }
}
