/*
 * Follows resources through a level on the resources settings: the start stock, an order refused
 * for lack of wood, gathering, the deadlock hand-over, payment for a new worker, and the collected
 * and spent totals. The second test pushes stacks straight into ResourceManager, using Stack from
 * WorkOrderTests, and checks the achievement events each push reports.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities;
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.Managers.ResourceManager;
using Game.Managers.SocialPlatformManager.Signals;
using Game.Managers.TaskManager.Signals;
using Game.Managers.WorkerManager;
using Game.Tests.Support;
using static Game.Tests.Entities.Workers.WorkOrderTests;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests.Level
{
    public class LevelResourceTests
    {
        /// <summary>
        /// Sorted by type, so the comparison does not depend on the order in which the manager
        /// keeps its stacks.
        /// </summary>
        private static (EResourceType, int)[] Counts(ResourceStack[] stacks) => stacks.Select(s => (s.ResourceType, s.ResourceCount)).OrderBy(s => s.ResourceType).ToArray();

        [Fact]
        public void StartResources_AndGatheredWood_PayForAnUpgrade_AndAreCountedAsCollectedAndSpent()
        {
            // ResourcesSettings: 5 food and 3 wood on start; the worker house's next worker costs 10 wood.
            using var level = new LevelHost("LevelSettings/ResourcesSettings", LevelHost.SmallLevel);
            var bus = level.Resolve<SignalBus>();
            var refused = new List<ResourceStack[]>();
            // Subscribed before Start, so every refusal is caught.
            bus.Subscribe<TaskCreationFailedNotEnoughResourcesSignal>(s => refused.Add(s.Stacks));
            level.Start();
            var resources = level.Resolve<ResourceManager>();
            Assert.Equal(new[] {(EResourceType.Food, 5), (EResourceType.Wood, 3)}, Counts(resources.GetStack()));
            var house = Object.FindObjectOfType<WorkerBuilding>().gameObject;
            var piles = LevelHost.Piles();

            level.Tap(house);
            // With 3 wood the order is refused, and the shortfall is 10 - 3 = 7 wood.
            Assert.Equal(new[] {(EResourceType.Wood, 7)}, Counts(resources.GetNotEnoughResources(refused.Single())));
            level.Tap(piles[0].gameObject);
            // The first pile brings 5: 3 + 5 = 8.
            Assert.True(level.RunUntil(() => resources.GetResourceCount(EResourceType.Wood) == 8, 60 * 10));
            level.Tap(piles[1].gameObject);
            // Once the last pile is gathered the house lacks 2 wood (5 are still carried home): the deadlock handler hands them over.
            Assert.True(level.RunUntil(() => resources.GetResourceCount(EResourceType.Wood) == 15, 60 * 10));
            var changes = 0;
            // Counted only from here, so the one change seen is the payment.
            bus.Subscribe<ResourceChangedSignal>(() => changes++);
            level.Tap(house);

            // The cost is taken when the order is given; the new worker comes when the building is done.
            Assert.Equal((5, 1), (resources.GetResourceCount(EResourceType.Wood), changes));
            Assert.True(level.RunUntil(() => level.Resolve<WorkerManager>().GetAllWorkers().Length == 2, 60 * 10));
            // Wood collected: 3 at start, 5 and 5 gathered, and 2 handed over.
            Assert.Equal(new[] {(EResourceType.Food, 5), (EResourceType.Wood, 15)}, Counts(resources.GetCollected()));
            Assert.Equal(new[] {(EResourceType.Wood, 10)}, Counts(resources.GetSpended()));
            // Only the first tap was refused.
            Assert.Single(refused);

            // Quitting in the frame the new worker came disposes it without an error.
            var exceptions = new List<string>();
            // Exceptions reach Unity's log, so they are collected there.
            Application.logMessageReceived += (message, trace, type) => { if (type == LogType.Exception) exceptions.Add(message); };
            level.Dispose();
            Assert.Empty(exceptions);
        }

        [Fact]
        public void ResourcesComingIn_ReportTheFoodTimeManaAndLevelStockAchievements()
        {
            using var level = new LevelHost("LevelSettings/ResourcesSettings", LevelHost.SmallLevel);
            var progressed = new List<(string, int)>();
            level.Resolve<SignalBus>().Subscribe<AchievementProgressedSignal>(s => progressed.Add((s.Event, s.Count)));
            var resources = level.Resolve<ResourceManager>();

            resources.Push(Stack(EResourceType.Food, 40));
            resources.Push(Stack(EResourceType.Wood, 46));
            // Each food push reports both food counters with the amount pushed; the first wood
            // push reports nothing.
            Assert.Equal(new[] {("food_100", 40), ("food_500", 40)}, progressed);
            progressed.Clear();

            resources.Push(Stack(EResourceType.Food, 10));
            resources.Push(Stack(EResourceType.Wood, 1));
            resources.Push(Stack(EResourceType.Time, 2));
            resources.Push(Stack(EResourceType.SpellPoint, 1));
            // The second pushes reach the per-level food and materials counters, and the time and
            // spell-point pushes report their restore counters.
            Assert.Equal(new[] {"food_100", "food_500", "food_level_50", "materials_level_50", "use_time_restore_50", "use_mana_restore_50"},
                progressed.Select(p => p.Item1));
        }
    }
}
