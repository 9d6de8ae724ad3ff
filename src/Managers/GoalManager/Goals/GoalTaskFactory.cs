/*
 * Zenject factory that makes an IGoal from targets and one string.
 */
using Game.Managers.GoalManager.Interfaces;
using Zenject;

namespace Game.Managers.GoalManager.Goals
{
    public class GoalTaskFactory : PlaceholderFactory<IGoalTarget[], string, IGoal> { }
}
