/*
 * Empty class with no members; its type alone carries the meaning.
 */
namespace Game.Managers.RemoteSettingsManager
{
    public class RemoteSettingsLoadedSignal
    {
    }
}
