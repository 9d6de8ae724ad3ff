using Game.Entities.Enums;
using Game.Managers.GoalManager.Interfaces;
using Zenject;

namespace Game.Managers.GoalManager.Goals
{
    /// <summary>
    /// Creates an IGoal at runtime from its targets, a count, a resource type and its icon.
    /// </summary>
    public class GoalCountFactory : PlaceholderFactory<IGoalTarget[], int, EResourceType, string, IGoal> { }
}
