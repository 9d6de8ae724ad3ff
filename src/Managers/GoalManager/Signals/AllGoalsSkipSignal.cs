namespace Game.Managers.GoalManager.Signals
{
    /// <summary>
    /// Marker signal: the player chose to skip the level. AllGoalsSkipHandler passes the level
    /// without a reward.
    /// </summary>
    public class AllGoalsSkipSignal
    {
    }
}
