/*
 * Static snapshot of an event goal for display. It stores the event name, icon, total and targets
 * but listens to no signals.
 */
using Game.Managers.GoalManager.Interfaces;

namespace Game.Managers.GoalManager.Goals
{
    public class GoalEventMenu : IGoal
    {
        /// <summary>
        /// Set to the total and never lowered, so IsComplete is true only when the total itself is
        /// zero.
        /// </summary>
        private readonly int _currentEventCount;
        private readonly int _eventCount;
        private readonly IGoalTarget[] _goalTargets;
        private readonly string _icon;
        private readonly string _goalEvent;

        public GoalEventMenu(string goalEvent, string icon, int eventCount, IGoalTarget[] goalTargets)
        {
            _icon = icon;
            _goalEvent = goalEvent;
            _eventCount = eventCount;
            _goalTargets = goalTargets;
            _currentEventCount = eventCount;
        }

        public int GetTotalCount()
        {
            return _eventCount;
        }

        public int GetCurrentCount()
        {
            return _currentEventCount;
        }

        /// <summary>
        /// Unlike the count and task goals, the id here is the event name, not the icon.
        /// </summary>
        public string GetId()
        {
            return _goalEvent;
        }

        public bool IsComplete()
        {
            return _currentEventCount == 0;
        }

        /// <summary>
        /// No target ever matches; both target queries return false.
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
    }
}
