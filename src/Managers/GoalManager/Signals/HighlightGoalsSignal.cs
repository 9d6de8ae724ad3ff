namespace Game.Managers.GoalManager.Signals
{
    /// <summary>
    /// Marker signal: draw the player's attention to the goals, both the goal slots and the goal
    /// targets on the map.
    /// </summary>
    public class HighlightGoalsSignal
    {
    }
}
