/*
 * Tracks a goal made of target objects, each of which must reach its final state. The remaining
 * list starts as a copy of all targets and shrinks as TaskStatusChangedSignal reports finished
 * tasks on them. Each removal fires GoalProgressUpdated. Construction subscribes to the signal and
 * registers with the DisposableManager, whose disposal unsubscribes.
 */
using System;
using System.Collections.Generic;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.GoalManager.Interfaces;
using Game.Managers.GoalManager.Signals;
using Game.Managers.TaskManager;
using Game.Managers.TaskManager.Signals;
using Zenject;

namespace Game.Managers.GoalManager.Goals
{
    public class GoalTask : IDisposable, IGoal
    {
        private readonly SignalBus _signalBus;
        private readonly IGoalTarget[] _goalTargets;
        private readonly string _icon;

        /// <summary>
        /// Holds the targets still remaining. Example: with 3 targets and one done, the total stays
        /// 3 and the current count becomes 2.
        /// </summary>
        private readonly List<IGoalTarget> _currentGoalTargets = new List<IGoalTarget>();

        public GoalTask(SignalBus signalBus, IGoalTarget[] goalTargets, DisposableManager disposableManager, string icon)
        {
            _signalBus = signalBus;
            _goalTargets = goalTargets;
            _icon = icon;
            _currentGoalTargets.AddRange(_goalTargets);

            _signalBus?.Subscribe<TaskStatusChangedSignal>(OnTaskStatusChanged);
            disposableManager.Add(this);
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<TaskStatusChangedSignal>(OnTaskStatusChanged);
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
        /// True for any target not in the remaining list, including one that was never part of this
        /// goal. HasTarget checks the full array instead.
        /// </summary>
        public bool IsCompleteTarget(IGoalTarget target)
        {
            return !_currentGoalTargets.Contains(target);
        }

        public bool HasTarget(IGoalTarget target)
        {
            return Array.IndexOf(_goalTargets, target) > -1;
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

        private void OnTaskStatusChanged(TaskStatusChangedSignal signal)
        {
            if (signal.ETaskStatus == ETaskStatus.Finished)
            {
                // A target counts only when its GameObject matches the task target's GameObject
                // and that task target is a state controller at its last state. RemoveAll drops
                // every copy of the target. The return right after it is required because the list
                // has changed while this foreach is still enumerating it.
                foreach (IGoalTarget goalTarget in _currentGoalTargets)
                {
                    if (goalTarget.GetGameObject() == signal.Task.GetTarget().GetGameObject())
                    {
                        if (signal.Task.GetTarget() is IStateController stateController && stateController.IsLastState())
                        {
                            _currentGoalTargets.RemoveAll(x => x == goalTarget);
                            _signalBus.Fire(new GoalProgressUpdated{IGoal = this});

                            return;
                        }
                    }
                }
            }
        }
    }
}
