/*
 * Static display version of a task goal that never receives progress.
 */
using System.Collections.Generic;
using Game.Managers.GoalManager.Interfaces;

namespace Game.Managers.GoalManager.Goals
{
    public class GoalTaskMenu : IGoal
    {
        private readonly IGoalTarget[] _goalTargets;
        private readonly string _icon;
        /// <summary>
        /// Filled with every target and never reduced, so the current count always equals the total
        /// and IsComplete holds only for an empty target array.
        /// </summary>
        private readonly List<IGoalTarget> _currentGoalTargets = new List<IGoalTarget>();

        public GoalTaskMenu(IGoalTarget[] goalTargets, string icon)
        {
            _goalTargets = goalTargets;
            _icon = icon;
            _currentGoalTargets.AddRange(_goalTargets);
        }

        public int GetTotalCount()
        {
            return _goalTargets.Length;
        }

        public int GetCurrentCount()
        {
            return _currentGoalTargets.Count;
        }

        public bool IsComplete()
        {
            return _currentGoalTargets.Count == 0;
        }

        /// <summary>
        /// Neither target query ever matches, so both return false; the icon string also serves as
        /// the id.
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

        public string GetId()
        {
            return _icon;
        }
    }
}
