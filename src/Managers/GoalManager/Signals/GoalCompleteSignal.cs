using Game.Managers.GoalManager.Interfaces;

namespace Game.Managers.GoalManager.Signals
{
    /// <summary>
    /// Fired by GoalManager once for each goal that completes.
    /// </summary>
    public class GoalCompleteSignal
    {
        public IGoal IGoal;
    }
}
