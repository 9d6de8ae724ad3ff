/*
 * An empty signal type that FreeSpaceManager subscribes to for space errors.
 */
namespace Game.Managers.FreeSpaceManager
{
    public class SpaceErrorSignal
    {
    }
}
