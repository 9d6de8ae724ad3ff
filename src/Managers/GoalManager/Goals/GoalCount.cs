using System;
using Game.Entities;
using Game.Entities.Enums;
using Game.Managers.GoalManager.Interfaces;
using Game.Managers.GoalManager.Signals;
using Game.Managers.LevelSettingsManager;
using Game.Managers.ResourceManager;
using Zenject;

namespace Game.Managers.GoalManager.Goals
{
    /// <summary>
    /// Counts up, from 0 to the goal count, the amount of one resource type collected during the
    /// level, not counting the level's starting resources; spending does not lower it. The targets are where that resource comes
    /// from, used for attention icons and highlighting, and all of them count as done once the
    /// goal is. Collecting after completion fires nothing more.
    /// </summary>
    public class GoalCount : IDisposable, IGoal
    {
        private readonly int _count;
        private readonly IGoalTarget[] _goalTargets;
        private readonly string _icon;
        private readonly EResourceType _resourceType;
        private readonly ResourceManager.ResourceManager _resourceManager;
        private readonly SignalBus _signalBus;

        /// <summary>
        /// Amount of the resource the level starts with. ResourceManager counts it as collected,
        /// whether it pushes it before or after this goal is created, so it is taken off.
        /// </summary>
        private readonly int _startCount;

        private int _currentCount;

        public GoalCount(SignalBus signalBus, ResourceManager.ResourceManager resourceManager,
            LevelSettingsManager.LevelSettingsManager levelSettingsManager, IGoalTarget[] goalTargets, int count,
            EResourceType resourceType, string icon, DisposableManager disposableManager)
        {
            _signalBus = signalBus;
            _resourceManager = resourceManager;
            _goalTargets = goalTargets;
            _count = count;
            _resourceType = resourceType;
            _icon = icon;

            _startCount = Sum(levelSettingsManager.GetLevelSettings().ResourcesOnStart);
            _currentCount = 0;

            _signalBus?.Subscribe<ResourceChangedSignal>(OnResourceChanged);
            // Registered so that the container's disposal unsubscribes this goal from the bus.
            disposableManager.Add(this);
        }

        public void Dispose()
        {
            _signalBus?.Unsubscribe<ResourceChangedSignal>(OnResourceChanged);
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

        public bool IsCompleteTarget(IGoalTarget target)
        {
            return IsComplete();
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

        /// <summary>
        /// The id is the icon, as for GoalCountMenu.
        /// </summary>
        public string GetId()
        {
            return _icon;
        }

        private void OnResourceChanged()
        {
            if (IsComplete())
            {
                return;
            }

            // Capped at the goal count, e.g. 12 more wood towards a goal of 10 shows 10.
            var count = Math.Min(Sum(_resourceManager.GetCollected()) - _startCount, _count);

            if (count > _currentCount)
            {
                _currentCount = count;
                _signalBus.Fire(new GoalProgressUpdated {IGoal = this});
            }
        }

        private int Sum(ResourceStack[] stacks)
        {
            var sum = 0;

            foreach (var stack in stacks ?? new ResourceStack[0])
            {
                if (stack.ResourceType == _resourceType)
                {
                    sum += stack.ResourceCount;
                }
            }

            return sum;
        }
    }
}
