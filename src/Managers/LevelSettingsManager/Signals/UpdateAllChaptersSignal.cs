/*
 * Empty marker signal; receivers react only to its being fired.
 */
namespace Game.Managers.LevelSettingsManager.Signals
{
    public class UpdateAllChaptersSignal
    {
    }
}
