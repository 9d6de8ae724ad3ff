/*
 * Keeps one pooled attention icon over each current goal target that supplies attention settings,
 * and returns it to the pool once that target is complete. Initialize subscribes to the goal
 * signals and then replays the goals that already exist, so goals created before startup also get
 * icons. The dictionary is the only record of spawned icons, which is how Dispose knows what to
 * return to the pool.
 */
using System;
using System.Collections.Generic;
using Game.Entities.Interactable.Interfaces;
using Game.Helpers;
using Game.Managers.GoalManager.Interfaces;
using Game.Managers.GoalManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.UI.GoalAttentionManager
{
    public class GoalAttentionManager : IInitializable, IDisposable
    {
        private readonly GoalAttentionIcon.Pool _goalAttentionIconPool;
        private readonly Managers.GoalManager.GoalManager _goalManager;
        private readonly SignalBus _signalBus;

        /// <summary>
        /// Only targets that are IGoalAttentionSettingsProvider are ever added as keys.
        /// </summary>
        private readonly Dictionary<IGoalTarget, GoalAttentionIcon>
            _instances = new Dictionary<IGoalTarget, GoalAttentionIcon>();

        /// <summary>
        /// Reused buffer so completed targets are removed after the dictionary loop; removing
        /// inside the loop would throw.
        /// </summary>
        private readonly List<IGoalTarget> _tmpCompletedTargets = new List<IGoalTarget>();

        public GoalAttentionManager(Managers.GoalManager.GoalManager goalManager,
            GoalAttentionIcon.Pool goalAttentionIconPool,
            SignalBus signalBus)
        {
            _goalManager = goalManager;
            _goalAttentionIconPool = goalAttentionIconPool;
            _signalBus = signalBus;
        }

        public void Initialize()
        {
            _signalBus.Subscribe<GoalCreatedSignal>(OnGoalCreated);
            _signalBus.Subscribe<GoalProgressUpdated>(OnGoalProgressUpdated);
            _signalBus.Subscribe<GoalBehindMapSignal>(OnGoalChangePosition);

            foreach (var goal in _goalManager.GetCurrentGoals())
            {
                OnGoalCreated(new GoalCreatedSignal()
                {
                    IGoal = goal
                });
            }
        }

        public void OnGoalChangePosition()
        {
            // Runs on GoalBehindMapSignal and re-places and rescales every live icon; the cast
            // can't give null because only providers are keys.
            _instances.ForEach((x) => x.Value.Reinitialize(x.Key as IGoalAttentionSettingsProvider));
        }

        private void OnGoalProgressUpdated(GoalProgressUpdated signal)
        {
            var goal = signal.IGoal;

            _tmpCompletedTargets.Clear();
            foreach (var instance in _instances)
            {
                // Only targets of the updated goal are checked, and only completed ones are
                // collected.
                if (goal.HasTarget(instance.Key) && goal.IsCompleteTarget(instance.Key))
                {
                    _tmpCompletedTargets.Add(instance.Key);
                }
            }

            foreach (var target in _tmpCompletedTargets)
            {
                var icon = _instances[target];
                _goalAttentionIconPool.Despawn(icon);
                _instances.Remove(target);
            }
        }

        private void OnGoalCreated(GoalCreatedSignal signal)
        {
            foreach (var target in signal.IGoal.GetGoalTargets())
            {
                if (target is IGoalAttentionSettingsProvider attentionSettingsProvider)
                {
                    // Dictionary.Add throws if the target already has an icon, such as when two
                    // goals return the same target.
                    _instances.Add(target, _goalAttentionIconPool.Spawn(attentionSettingsProvider));
                }
            }
        }

        public void Dispose()
        {
            _signalBus.Unsubscribe<GoalCreatedSignal>(OnGoalCreated);
            _signalBus.Unsubscribe<GoalProgressUpdated>(OnGoalProgressUpdated);
            _signalBus.Unsubscribe<GoalBehindMapSignal>(OnGoalChangePosition);

            foreach (var instance in _instances)
            {
                // Skips entries whose icon reference is null instead of passing them to the pool.
                if (instance.Value != null)
                {
                    _goalAttentionIconPool.Despawn(instance.Value);
                }
            }

            _instances.Clear();
        }
    }
}
