using Game.Managers.GoalManager.Interfaces;

namespace Game.Managers.GoalManager.Signals
{
    /// <summary>
    /// A goal target reached its goal state. GoalEvent goals count the signals whose String equals
    /// their event name.
    /// </summary>
    public class GoalEventSignal
    {
        public IGoalTarget GoalTarget;
        public string String;
    }
}
