/*
 * Zenject factory that makes an IGoal from two strings, a count and targets.
 */
using Game.Managers.GoalManager.Interfaces;
using Zenject;

namespace Game.Managers.GoalManager.Goals
{
    public class GoalEventFactory : PlaceholderFactory<string, string, int, IGoalTarget[], IGoal> { }
}
