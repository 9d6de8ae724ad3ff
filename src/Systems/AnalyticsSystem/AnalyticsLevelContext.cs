/*
 * Gathers per-level gameplay statistics for analytics by listening on the SignalBus. It hears
 * bonus starts, extra-time grants, hammer hits, interactable creation and destruction, and task
 * creation and cancellation. Subscriptions are made in the constructor and removed in Dispose, and
 * the counters live only as long as this object. Resource totals come from created interactables;
 * spent amounts come from created tasks and hammer targets, minus cancelled tasks. These feed
 * GetCurrentSpentProgress together with counts of path blockers created and destroyed.
 */
using System;
using System.Collections.Generic;
using Game.Entities;
using Game.Entities.Enums;
using Game.Entities.Interactable.Interfaces;
using Game.Interfaces;
using Game.Managers.BonusManager;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Managers.InteractableManager.Signals;
using Game.Managers.LevelSettingsManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.TaskManager;
using Game.Managers.TaskManager.Signals;
using Game.Managers.TimeManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Systems.AnalyticsSystem
{
    public class AnalyticsLevelContext : IDisposable
    {
        private readonly SignalBus _signalBus;
        private readonly ISaveManager _saveManager;

        /// <summary>
        /// Counts StartBonusSignal occurrences per bonus type; a type has no entry until it is
        /// first started.
        /// </summary>
        private readonly Dictionary<BonusType, int> _bonusUsed = new Dictionary<BonusType, int>();
        
        /// <summary>
        /// Resources committed so far, per type. Amounts are added when a task targeting a consumer
        /// is created or a hammer hits one, and subtracted when such a task is cancelled.
        /// </summary>
        private readonly Dictionary<EResourceType, int> _spentResources = new Dictionary<EResourceType, int>();
        /// <summary>
        /// The total resources needed by all consumer interactables created in the level, per type;
        /// this is the denominator for resource progress.
        /// </summary>
        private readonly Dictionary<EResourceType, int> _totalConsumedResources = new Dictionary<EResourceType, int>();

        /// <summary>
        /// Counts blockers whose path opens during gameplay: the total counts those created, the
        /// current count those destroyed.
        /// </summary>
        private int _interactablePathBlockerCountTotal;
        private int _interactablePathBlockerCountCurrent;

        private int _additionalTimeUsed;

        public AnalyticsLevelContext(SignalBus signalBus, ISaveManager saveManager)
        {
            _signalBus = signalBus;
            _saveManager = saveManager;
            
            // StartBonusSignal and HammerBonusApplied feed hammer use and hammer spending.
            _signalBus.Subscribe<StartBonusSignal>(OnStartBonusSignal);
            _signalBus.Subscribe<HammerBonusApplied>(OnHammerApplied);
            _signalBus.Subscribe<InteractableCreatedSignal>(OnInteractableCreated);
            _signalBus.Subscribe<InteractableDestroyedSignal>(OnInteractableDestroyed);
            _signalBus.Subscribe<TaskCreatedSignal>(OnTaskCreated);
            _signalBus.Subscribe<TaskStatusChangedSignal>(OnTaskStatusChanged);
            _signalBus.Subscribe<IncreaseLevelTimeSignal>(OnAdditionalTimeIsUsed);
        }

        private void OnInteractableDestroyed(InteractableDestroyedSignal obj)
        {
            // The same filter as on creation, so destroyed blockers are counted on the same terms
            // as the total.
            if (obj.InteractableTarget is IPathBlockedProvider provider && provider.IsPathWillBeUnlockedDuringGameplay())
            {
                _interactablePathBlockerCountCurrent++;
            }
        }

        public bool IsPreviousLevelPlaying()
        {
            // Any level type other than Current counts as previous, not only Previous.
            return _saveManager.GetActiveStorage().GetTypeLevel() != ELevelType.Current;
        }

        public int GetBoostExtraTimeUsed()
        {
            return _additionalTimeUsed;
        }

        public int GetBoostHammerUsed()
        {
            
            // Returns 0 when the hammer was never started in this level.
            if(!_bonusUsed.ContainsKey(BonusType.MultifunctionalHammer))
            {
                return 0;
            }

            return _bonusUsed[BonusType.MultifunctionalHammer];
        }
        
        /// <summary>
        /// Removes every handler added in the constructor. Zenject calls this when the owning
        /// container is disposed, because BindInterfacesAndSelfTo registers the IDisposable
        /// interface.
        /// </summary>
        public void Dispose()
        {
            _signalBus.Unsubscribe<StartBonusSignal>(OnStartBonusSignal);
            _signalBus.Unsubscribe<HammerBonusApplied>(OnHammerApplied);
            _signalBus.Unsubscribe<InteractableCreatedSignal>(OnInteractableCreated);
            _signalBus.Unsubscribe<InteractableDestroyedSignal>(OnInteractableDestroyed);
            _signalBus.Unsubscribe<TaskCreatedSignal>(OnTaskCreated);
            _signalBus.Unsubscribe<TaskStatusChangedSignal>(OnTaskStatusChanged);
            _signalBus.Unsubscribe<IncreaseLevelTimeSignal>(OnAdditionalTimeIsUsed);
        }

        private void OnStartBonusSignal(StartBonusSignal obj)
        {
            if(!_bonusUsed.ContainsKey(obj.BonusType))
            {
                _bonusUsed.Add(obj.BonusType, 1);
            }
            else
            {
                _bonusUsed[obj.BonusType]++;
            }
        }

        private void OnAdditionalTimeIsUsed(IncreaseLevelTimeSignal obj)
        {
            _additionalTimeUsed++;
        }

        private void OnTaskCreated(TaskCreatedSignal obj)
        {
            // Only this task's resources (GetConsumedResources) are counted, whereas a hammer hit
            // counts all of a target's resources.
            if(obj.Task.GetTarget() is IResourceConsumer resourceConsumer)
            {
                PushSpent(resourceConsumer.GetConsumedResources());
            }
        }

        private void OnTaskStatusChanged(TaskStatusChangedSignal obj)
        {
            if (obj.ETaskStatus == ETaskStatus.Cancelled)
            {
                if(obj.Task.GetTarget() is IResourceConsumer resourceConsumer)
                {
                    PopSpent(resourceConsumer.GetConsumedResources());
                }
            }
        }

        private void PopSpent(ResourceStack[] resources)
        {
            foreach (var resourceStack in resources)
            {
                // Types never pushed are skipped, so nothing is subtracted for a type without an
                // entry.
                if (_spentResources.ContainsKey(resourceStack.ResourceType))
                {
                    _spentResources[resourceStack.ResourceType] -= resourceStack.ResourceCount;
                }
            }
        }

        private void OnInteractableCreated(InteractableCreatedSignal obj)
        {
            if (obj.InteractableTarget is IResourceConsumer resourceConsumer)
            {
                PushTotalSpent(resourceConsumer.GetAllConsumedResources());
            }

            if(obj.InteractableTarget is IPathBlockedProvider provider && provider.IsPathWillBeUnlockedDuringGameplay())
            {
                _interactablePathBlockerCountTotal++;
            }
        }

        private void OnHammerApplied(HammerBonusApplied obj)
        {
            if (obj.Target is IResourceConsumer resourceConsumer)
            {
                // A hammer hit credits the target's full resource need at once, through
                // GetAllConsumedResources.
                PushSpent(resourceConsumer.GetAllConsumedResources());
            }
        }

        private void PushSpent(ResourceStack[] resources)
        {
            foreach (var resourceStack in resources)
            {
                if (_spentResources.ContainsKey(resourceStack.ResourceType))
                {
                    _spentResources[resourceStack.ResourceType] += resourceStack.ResourceCount;
                }
                else
                {
                    _spentResources[resourceStack.ResourceType] = resourceStack.ResourceCount;
                }
            }
        }
        private void PushTotalSpent(ResourceStack[] resources)
        {
            foreach (var resourceStack in resources)
            {
                if (_totalConsumedResources.ContainsKey(resourceStack.ResourceType))
                {
                    _totalConsumedResources[resourceStack.ResourceType] += resourceStack.ResourceCount;
                }
                else
                {
                    _totalConsumedResources[resourceStack.ResourceType] = resourceStack.ResourceCount;
                }
            }
        }

        /// <summary>
        /// Blends resource progress (70%) with path-unlock progress (30%) into a percentage.
        /// Example: wood total 10 with 5 spent and stone total 20 with 20 spent give (0.5 + 1.0) *
        /// 100 / 2 = 75. One of four blockers destroyed gives 25, and 75 * 0.7 + 25 * 0.3 = 60.
        /// </summary>
        public int GetCurrentSpentProgress()
        {
            var resourceProgress = 0.0f;
            foreach (var totalRes in _totalConsumedResources)
            {
                var totalValue = totalRes.Value;
                var spentValue = _spentResources.ContainsKey(totalRes.Key) ? _spentResources[totalRes.Key] : 0;
                if (totalValue > 0)
                {
                    // Each type's ratio is clamped to 0..1, so overspending one resource cannot
                    // make up for another. Types with a zero total add nothing but still count in
                    // the average below.
                    resourceProgress += Mathf.Clamp01(spentValue / (float)totalValue);
                }
            }
            
            var resourceProgressReturned = 0;
            if(_totalConsumedResources.Count > 0)
            {
                // Capping at 99 means this part never reaches 100, and with no consumers at all it
                // stays 0.
                resourceProgressReturned = Mathf.CeilToInt(Mathf.Clamp(resourceProgress * 100 / _totalConsumedResources.Count, 0, 99));
            }
            
            var pathUnlockProgress = 0;
            if(_interactablePathBlockerCountTotal > 0)
            {
                // Multiplying by 100f first makes the division floating point; with no blockers
                // this part stays 0.
                pathUnlockProgress = Mathf.CeilToInt(Mathf.Clamp(_interactablePathBlockerCountCurrent * 100f / _interactablePathBlockerCountTotal, 0f, 99f));
            }

            // Both parts are at most 99, so the weighted result is at most 99 too.
            return Mathf.RoundToInt(resourceProgressReturned * .7f + pathUnlockProgress * .3f);
        }
    }
}
