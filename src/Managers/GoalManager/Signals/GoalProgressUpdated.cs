using Game.Managers.GoalManager.Interfaces;

namespace Game.Managers.GoalManager.Signals
{
    /// <summary>
    /// Fired by a goal each time its count changes; the goal may now be complete.
    /// </summary>
    public class GoalProgressUpdated
    {
        public IGoal IGoal;
    }
}
