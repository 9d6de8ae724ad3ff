/*
 * Read-only count goal that reports a fixed total and an icon, with no progress tracking.
 */
using Game.Managers.GoalManager.Interfaces;
using Game.Entities.Enums;

namespace Game.Managers.GoalManager.Goals
{
    public class GoalCountMenu : IGoal
    {
        private readonly int _count;
        private readonly IGoalTarget[] _goalTargets;
        private readonly string _icon;
        private readonly EResourceType _resourceType;

        /// <summary>
        /// Set to zero and never changed, so GetCurrentCount is always 0 and IsComplete is true
        /// only when the total is zero or less.
        /// </summary>
        private readonly int _currentCount;

        public GoalCountMenu(IGoalTarget[] goalTargets, int count, EResourceType resourceType, string icon)
        {
            _count = count;
            _currentCount = 0;
            _resourceType = resourceType;
            _icon = icon;
            _goalTargets = goalTargets;
        }

        public int GetTotalCount()
        {
            return _count;
        }

        public int GetCurrentCount()
        {
            return _currentCount;
        }

        public bool IsComplete()
        {
            return _currentCount >= _count;
        }

        /// <summary>
        /// No target ever matches; both target queries always return false.
        /// </summary>
        public bool IsCompleteTarget(IGoalTarget target)
        {
            return false;
        }

        public bool HasTarget(IGoalTarget target)
        {
            return false;
        }

        public IGoalTarget[] GetGoalTargets()
        {
            return _goalTargets;
        }

        public string GetGoalIcon()
        {
            return _icon;
        }

        /// <summary>
        /// The icon string also serves as the goal's id.
        /// </summary>
        public string GetId()
        {
            return _icon;
        }
    }
}
