using Game.Managers.GoalManager.Interfaces;

namespace Game.Managers.GoalManager.Signals
{
    /// <summary>
    /// Fired by GoalManager for each goal it registers.
    /// </summary>
    public class GoalCreatedSignal
    {
        public IGoal IGoal;
    }
}
