namespace Game.Managers.GoalManager.Signals
{
    /// <summary>
    /// Marker signal: goal targets were hidden or shown again by a map trigger, so anything placed
    /// at their positions must be placed again.
    /// </summary>
    public class GoalBehindMapSignal
    {
    }
}
