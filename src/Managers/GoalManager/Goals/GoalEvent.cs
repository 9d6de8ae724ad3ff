/*
 * Counts down named game events toward a goal. It subscribes to GoalEventSignal on construction
 * and registers with the DisposableManager, so the subscription is removed when that manager
 * disposes it. Each matching signal lowers the remaining count by one and fires
 * GoalProgressUpdated.
 */
using System;
using Game.Managers.GoalManager.Interfaces;
using Game.Managers.GoalManager.Signals;
using Zenject;

namespace Game.Managers.GoalManager.Goals
{
    public class GoalEvent : IDisposable, IGoal
    {
        public class Factory : PlaceholderFactory<string, int, IGoalTarget[], GoalEvent> { }

        private readonly int _eventCount;
        private readonly string _goalEvent;
        private readonly SignalBus _signalBus;
        private readonly IGoalTarget[] _goalTargets;
        private readonly string _icon;

        /// <summary>
        /// Counts events still remaining, not events completed. It starts at the total and falls to
        /// zero, so GetCurrentCount reports what is left.
        /// </summary>
        private int _currentEventCount;

        public GoalEvent(SignalBus signalBus, string goalEvent, string icon, int eventCount, IGoalTarget[] goalTargets, DisposableManager disposableManager)
        {
            _signalBus = signalBus;
            _goalEvent = goalEvent;
            _icon = icon;
            _eventCount = eventCount;
            _goalTargets = goalTargets;
            _currentEventCount = eventCount;

            _signalBus?.Subscribe<GoalEventSignal>(OnGoalEvent);
            disposableManager.Add(this);
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<GoalEventSignal>(OnGoalEvent);
        }

        public int GetTotalCount()
        {
            return _eventCount;
        }

        public int GetCurrentCount()
        {
            return _currentEventCount;
        }

        public string GetId()
        {
            return _goalEvent;
        }

        public bool IsComplete()
        {
            return _currentEventCount == 0;
        }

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
        /// Example: with a total of 3, three signals whose String equals the goal name bring the
        /// count to 2, then 1, then 0, completing the goal. Any further signals are ignored and
        /// fire no update.
        /// </summary>
        private void OnGoalEvent(GoalEventSignal signal)
        {
            if (_currentEventCount > 0)
            {
                if (signal.String == _goalEvent)
                {
                    _currentEventCount--;
                    _signalBus.Fire(new GoalProgressUpdated{IGoal = this});
                }
            }
        }
    }
}
