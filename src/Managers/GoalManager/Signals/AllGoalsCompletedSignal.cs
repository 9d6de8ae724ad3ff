namespace Game.Managers.GoalManager.Signals
{
    /// <summary>
    /// Marker signal: the last unfinished goal of the level completed. AllGoalsCompletedHandler
    /// turns it into the win.
    /// </summary>
    public class AllGoalsCompletedSignal
    {
    }
}
