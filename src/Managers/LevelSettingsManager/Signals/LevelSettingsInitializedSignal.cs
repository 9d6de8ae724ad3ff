/*
 * Empty signal fired each time level settings finish loading and overrides are applied.
 */
namespace Game.Managers.LevelSettingsManager.Signals
{
    public class LevelSettingsInitializedSignal
    {
    }
}
