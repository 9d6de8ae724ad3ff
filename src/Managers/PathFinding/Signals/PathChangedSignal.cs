/*
 * Data-less signal type that PathGraph fires whenever a waypoint's attached objects change.
 */
namespace Game.Managers.PathFinding.Signals
{
    public class PathChangedSignal
    {
    }
}
