/*
 * Tracks the player's count of each resource type plus running totals of everything pushed and
 * popped, and fires ResourceChangedSignal on the SignalBus after any batch that changes a count.
 * Initialize listens for level-settings initialization and also covers settings that were ready
 * earlier, so the level's starting resources are pushed in either case. Queries treat a missing
 * type as zero; Push and Pop adjust counts and totals, Push also raises achievement-progress
 * signals, and TryPop pops only when every stack is affordable. The platform methods flatten the
 * three dictionaries into ResourceStack arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Entities;
using Game.Entities.Enums;
using Game.Managers.LevelSettingsManager;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.SocialPlatformManager.Signals;
using Zenject;

namespace Game.Managers.ResourceManager
{
    public class ResourceManager : IInitializable, IDisposable
    {
        #region Fields

        /// <summary>
        /// Current count per type; a type with no entry reads as zero. Push and Pop create an entry
        /// even when the count passed is zero.
        /// </summary>
        private readonly Dictionary<EResourceType, int> _resources = new Dictionary<EResourceType, int>();
        /// <summary>
        /// Running sum of every count given to Push, starting resources included; a negative push
        /// lowers it.
        /// </summary>
        private readonly Dictionary<EResourceType, int> _resourcesCollected = new Dictionary<EResourceType, int>();
        /// <summary>
        /// Running sum of every count given to Pop, whether the call came through TryPop or not.
        /// </summary>
        private readonly Dictionary<EResourceType, int> _resourcesSpended = new Dictionary<EResourceType, int>();

        private readonly LevelSettingsManager.LevelSettingsManager _levelSettingsManager;
        private readonly SignalBus _signalBus;

        #endregion

        #region Constructors

        public ResourceManager(SignalBus signalBus, LevelSettingsManager.LevelSettingsManager levelSettingsManager)
        {
            _signalBus = signalBus;
            _levelSettingsManager = levelSettingsManager;
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            // Removes the handler that Initialize registered, so the bus stops calling into a
            // disposed manager.
            _signalBus?.Unsubscribe<LevelSettingsInitializedSignal>(OnLevelSettingsInitialized);
        }

        #endregion

        #region IInitializable

        public void Initialize()
        {
            _signalBus?.Subscribe<LevelSettingsInitializedSignal>(OnLevelSettingsInitialized);
            // Subscription happens first; if level settings were ready before this point, their
            // signal has already gone by, so the handler is called directly to push the starting
            // resources.
            if (_levelSettingsManager.IsInitialized())
            {
                OnLevelSettingsInitialized();
            }
        }

        #endregion

        #region ResourceManagement

        public int GetResourceCount(EResourceType resourceType)
        {
            int count;
            return _resources.TryGetValue(resourceType, out count) ? count : 0;
        }

        public bool HasResource(EResourceType resourceType, int count)
        {
            return GetResourceCount(resourceType) >= count;
        }

        /// <summary>
        /// Every stack must be covered, and an empty array returns true. Example: holding 3 wood, a
        /// request for 5 wood fails on that stack and returns false at once.
        /// </summary>
        public bool HasResources(ResourceStack[] resources)
        {
            foreach (ResourceStack stack in resources)
            {
                if (!HasResource(stack.ResourceType, stack.ResourceCount))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Ignores the requested amounts: returns true as soon as any listed type has a count above
        /// zero. Zero or negative counts don't qualify, and an empty array returns false.
        /// </summary>
        public bool HasNonzeroResources(ResourceStack[] resources)
        {
            foreach (ResourceStack stack in resources)
            {
                if (GetResourceCount(stack.ResourceType) > 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns only the shortfalls. Example: holding 3 wood and asking for 5 gives a difference
        /// of -2, so a stack of 2 wood is returned; types already covered are left out.
        /// </summary>
        public ResourceStack[] GetNotEnoughResources(ResourceStack[] resources)
        {
            List<ResourceStack> result = new List<ResourceStack>();
            foreach (ResourceStack stack in resources)
            {
                int difference = GetResourceCount(stack.ResourceType) - stack.ResourceCount;
                if (difference < 0)
                {
                    result.Add(new ResourceStack {ResourceType = stack.ResourceType, ResourceCount = -difference});
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// One stack per requested stack, in input order, holding the current count instead of the
        /// requested one; unknown types come back as 0.
        /// </summary>
        public ResourceStack[] GetResources(ResourceStack[] resources)
        {
            List<ResourceStack> result = new List<ResourceStack>();
            foreach (ResourceStack stack in resources)
            {
                result.Add(new ResourceStack
                {
                    ResourceType = stack.ResourceType, ResourceCount = GetResourceCount(stack.ResourceType)
                });
            }

            return result.ToArray();
        }

        /// <summary>
        /// Hands out the internal dictionary itself, so edits through it bypass Push and Pop, leave
        /// the collected and spent totals alone and fire no signal.
        /// </summary>
        public Dictionary<EResourceType, int> GetResources()
        {
            return _resources;
        }

        #endregion

        #region Resource operators

        /// <summary>
        /// Adds each count to its type, so a negative count subtracts. One ResourceChangedSignal
        /// covers the whole batch, sent only if some count was nonzero; an empty or all-zero batch
        /// sends nothing.
        /// </summary>
        public void Push(ResourceStack[] resources)
        {
            bool changed = false;
            foreach (var stack in resources)
            {
                if (stack.ResourceCount != 0)
                {
                    changed = true;
                }

                var currentCount = GetResourceCount(stack.ResourceType);
                // The new count is stored before the achievement check, so the 50-or-more tests in
                // CheckAchievements see the total after this push.
                _resources[stack.ResourceType] = currentCount + stack.ResourceCount;

                // achievements check
                CheckAchievements(stack);

                if (_resourcesCollected.ContainsKey(stack.ResourceType))
                {
                    _resourcesCollected[stack.ResourceType] += stack.ResourceCount;
                }
                else
                {
                    _resourcesCollected.Add(stack.ResourceType, stack.ResourceCount);
                }
            }

            if (changed)
            {
                _signalBus.Fire<ResourceChangedSignal>(new ResourceChangedSignal());
            }
        }

        /// <summary>
        /// Turns one pushed stack into AchievementProgressedSignal events. Food sends food_100 and
        /// food_500 carrying the pushed amount, plus food_level_50 whenever the food count is 50 or
        /// more after the push; Wood sends materials_level_50 on the same rule. Time and SpellPoint
        /// send one event per pushed stack whatever its amount, even zero. Other types send
        /// nothing.
        /// </summary>
        private void CheckAchievements(ResourceStack stack)
        {
            switch (stack.ResourceType)
            {
                case EResourceType.Food:
                    // Событие đź¤© Собрать 100 продовольствия
                    _signalBus.Fire<AchievementProgressedSignal>(new AchievementProgressedSignal
                    {
                        Event = "food_100",
                        Count = stack.ResourceCount
                    });
                    // Событие đź¤© Собрать 500 продовольствия
                    _signalBus.Fire<AchievementProgressedSignal>(new AchievementProgressedSignal
                    {
                        Event = "food_500",
                        Count = stack.ResourceCount
                    });
                    // Example: holding 45 food and pushing 10 leaves 55, so this fires alongside
                    // the two events carrying Count 10; pushing 2 onto 45 would not reach it.
                    if (GetResourceCount(EResourceType.Food) >= 50)
                    {
                        _signalBus.Fire<AchievementProgressedSignal>(new AchievementProgressedSignal
                        {
                            Event = "food_level_50"
                        });
                    }

                    break;
                case EResourceType.Wood:
                    if (GetResourceCount(EResourceType.Wood) >= 50)
                    {
                        _signalBus.Fire<AchievementProgressedSignal>(new AchievementProgressedSignal
                        {
                            Event = "materials_level_50"
                        });
                    }

                    break;
                case EResourceType.Time:
                    // Событие đź¤© Использовать 50 восстановлений времени
                    _signalBus.Fire<AchievementProgressedSignal>(new AchievementProgressedSignal
                    {
                        Event = "use_time_restore_50"
                    });
                    break;
                case EResourceType.SpellPoint:
                    // Событие đź¤© Использовать 50 восстановлений маны
                    _signalBus.Fire<AchievementProgressedSignal>(new AchievementProgressedSignal
                    {
                        Event = "use_mana_restore_50"
                    });
                    break;
                default:
                    // ignored
                    break;
            }
        }

        /// <summary>
        /// Subtracts without checking availability, so a count can fall below zero; TryPop is the
        /// guarded path. The signal rule matches Push, but no achievement events are sent.
        /// </summary>
        public void Pop(ResourceStack[] resources)
        {
            bool changed = false;
            foreach (var stack in resources)
            {
                if (stack.ResourceCount != 0)
                {
                    changed = true;
                }

                var currentCount = GetResourceCount(stack.ResourceType);
                _resources[stack.ResourceType] = currentCount - stack.ResourceCount;

                if (_resourcesSpended.ContainsKey(stack.ResourceType))
                {
                    _resourcesSpended[stack.ResourceType] += stack.ResourceCount;
                }
                else
                {
                    _resourcesSpended.Add(stack.ResourceType, stack.ResourceCount);
                }
            }

            if (changed)
            {
                _signalBus.Fire<ResourceChangedSignal>(new ResourceChangedSignal());
            }
        }

        /// <summary>
        /// All or nothing: if any stack is short, nothing is removed and false is returned.
        /// Example: with 10 food and 2 wood, popping 5 food and 3 wood returns false and leaves
        /// both counts as they were.
        /// </summary>
        public bool TryPop(ResourceStack[] resources)
        {
            if (!HasResources(resources))
            {
                return false;
            }

            Pop(resources);

            return true;
        }

        #endregion

        #region Event handlers

        private void OnLevelSettingsInitialized()
        {
            // Starting resources go through Push, so they add to the collected totals, can trigger
            // achievement events and fire the change signal.
            Push(_levelSettingsManager.GetLevelSettings().ResourcesOnStart);
        }

        #endregion

        #region Platform support

        /// <summary>
        /// New stacks built from current counts, in the dictionary's enumeration order, including
        /// types whose count is zero or negative.
        /// </summary>
        public ResourceStack[] GetStack()
        {
            return _resources.Select(kv => new ResourceStack {ResourceType = kv.Key, ResourceCount = kv.Value})
                .ToArray();
        }

        public ResourceStack[] GetCollected()
        {
            return _resourcesCollected.Select(kv => new ResourceStack {ResourceType = kv.Key, ResourceCount = kv.Value})
                .ToArray();
        }

        public ResourceStack[] GetSpended()
        {
            return _resourcesSpended.Select(kv => new ResourceStack {ResourceType = kv.Key, ResourceCount = kv.Value})
                .ToArray();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Gives the same numbers as GetNotEnoughResources: for each stack HasResource rejects,
        /// needed minus held. Example: need 5, hold 3 gives 2; need 5, hold 5 is skipped.
        /// </summary>
        public ResourceStack[] GetNecessaryResourceStackToComplete(ResourceStack[] targetStack)
        {
            List<ResourceStack> needResources = new List<ResourceStack>();
            foreach (var need in targetStack)
            {
                if (!HasResource(need.ResourceType, need.ResourceCount))
                {
                    needResources.Add(new ResourceStack
                    {
                        ResourceType = need.ResourceType,
                        ResourceCount = need.ResourceCount - GetResourceCount(need.ResourceType)
                    });
                }
            }

            return needResources.ToArray();
        }

        #endregion
    }
}
