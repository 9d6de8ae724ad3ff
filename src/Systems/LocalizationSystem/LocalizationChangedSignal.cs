/*
 * Empty marker fired after the active localization asset changes.
 */
namespace Game.Systems.LocalizationSystem
{
    public class LocalizationChangedSignal
    {
    }
}
