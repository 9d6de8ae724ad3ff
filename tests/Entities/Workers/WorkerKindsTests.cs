/*
 * Tests the non-standard workers in a running level: a villager from its own house, a worker that
 * stands on the map at start, and a hungry dinosaur with a nest. Each test builds a level through
 * Playing with a way-point builder and finds the worker by its type. It then drives the worker by
 * taps and steps the level with RunUntil until a condition holds or the step limit runs out.
 * Checks read worker states, resource counts and the view's renderers, and for the dinosaur also
 * the log from Record.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.Entities.Worker;
using Game.Entities.Worker.AdditionalWorker;
using Game.Managers.ResourceManager;
using Game.Managers.SpellManager;
using Game.Managers.SpellManager.Signals;
using Game.Managers.WorkerManager;
using Game.Tests.Support;
using UnityEngine;
using Xunit;
using Zenject;
using static Game.Tests.Entities.Workers.WorkOrderTests;

namespace Game.Tests.Entities.Workers
{
    /// <summary>The kinds of workers besides the standard one, each from its own prefab and installer.</summary>
    public class WorkerKindsTests
    {
        /// <summary>
        /// Single throws unless the level holds exactly one worker of the type, so every test that
        /// uses it also checks that the house or prefab gave exactly one.
        /// </summary>
        private static IWorker Of(LevelHost level, EWorkerType type) => level.Resolve<WorkerManager>().GetAllWorkers().Single(w => w.GetWorkerType() == type);

        /// <summary>The small level's way with a second house at (-3,0) whose door is (-3,-1), and a map object at (-1.5,-1.5) on the way between.</summary>
        private static System.Action<Transform> SecondHouse(string house, string target) => wayPoints =>
        {
            LevelHost.LeftOfTheDoor(wayPoints);
            LevelHost.Place(house, -3, 0);
            // The name lets the tests find this object later with GameObject.Find.
            LevelHost.Place(target, -1.5f, -1.5f).name = "Target";
        };

        [Fact]
        public void AVillagerHouse_GivesAVillager_ThatTakesTheVillagersOrders_AndIsNotSpedUpBySpells()
        {
            // The level then holds two workers: the standard one and the villager from the second
            // house.
            using var level = Playing(SecondHouse("Level/VillagerHouse", "Level/Hay"));
            var villager = Of(level, EWorkerType.Villager);
            var worker = Of(level, EWorkerType.Worker);
            // Food count before the order; the hay must add exactly 4 to it.
            var food = level.Resolve<ResourceManager>().GetResourceCount(EResourceType.Food);
            Assert.NotEqual(0f, villager.GetGameObject().GetComponentInChildren<Animator>().GetFloat("idle_offset"));

            level.Resolve<SignalBus>().Fire(new SpellStartedSignal {SpellType = ESpellType.Acceleration, Value = 2});
            // With the same spell at value 2, the standard worker's multiplier goes to 2.5 while
            // the villager's stays at 1.
            Assert.Equal((1f, 2.5f), (villager.GetInteractMultiplier(), worker.GetInteractMultiplier()));
            level.Tap(GameObject.Find("Target"));

            // Checked right after the tap: the order has gone to the villager at once, and not to
            // the standard worker.
            Assert.Equal(EWorkerState.Busy, villager.GetWorkerState());
            Assert.NotEqual(EWorkerState.Busy, worker.GetWorkerState());
            // RunUntil returns false if the condition is not met within the step limit, here 60 *
            // 10, so each Assert.True also bounds the wait.
            Assert.True(level.RunUntil(() => level.Resolve<ResourceManager>().GetResourceCount(EResourceType.Food) == food + 4, 60 * 10));
            Assert.True(level.RunUntil(() => villager.GetWorkerState() == EWorkerState.InBuilding, 60 * 5));
            Assert.Equal("Worker0", villager.GetGameObject().name);
        }

        [Fact]
        public void AnAdditionalWorkerStandingOnTheMap_IsTakenInByItsHouse_WorksOrders_AndFacesDownWhileIdle()
        {
            using var level = Playing(wayPoints =>
            {
                LevelHost.SmallLevel(wayPoints);
                // (1,-1) is on the map and away from any house; there is no other worker, so
                // Single below finds this one.
                LevelHost.Place("Level/AdditionalWorker", 1, -1);
            });
            var worker = level.Resolve<WorkerManager>().GetAllWorkers().Single();
            Assert.IsType<AdditionalWorkerFacade>(worker);
            var view = worker.GetGameObject().transform.Find("View");
            // Idle at start, the view shows only its down sprite.
            Assert.True(view.Find("down").GetComponent<SpriteRenderer>().enabled);
            Assert.False(view.Find("down_right").GetComponent<SpriteRenderer>().enabled);

            level.Tap(LevelHost.Piles()[0].gameObject);
            Assert.True(level.RunUntil(() => level.Resolve<ResourceManager>().GetResourceCount(EResourceType.Wood) == 8, 60 * 10));
            Assert.True(level.RunUntil(() => worker.GetWorkerState() == EWorkerState.InBuilding, 60 * 5));
            // Once the worker is inside its house, every sprite of the view is off.
            Assert.DoesNotContain(view.GetComponentsInChildren<SpriteRenderer>(), r => r.enabled);
        }

        [Fact]
        public void AHungryDinosaur_EatsOnlyOnceFedAtItsNest_IsHungryAgainAfterEachMeal_AndFullWhenNoFernIsLeft()
        {
            // The nest at (-3,0) as the second house; two ferns on side ways below (-1.5,-1).
            using var level = Playing(wayPoints =>
            {
                var way = LevelHost.LeftOfTheDoor(wayPoints).fork;
                LevelHost.Point(wayPoints, -1.5f, -2.5f, way);
                LevelHost.Point(wayPoints, -0.5f, -2.5f, way);
                LevelHost.Place("Level/DinoNest", -3, 0);
                LevelHost.Place("Level/Fern", -1.5f, -3).name = "Target";
                LevelHost.Place("Level/Fern", -0.5f, -3).name = "Fern2";
            });
            var dino = Of(level, EWorkerType.DinosaurHungry);
            // The hunger state is read through the worker's view cast to IHungryProvider, so the
            // dinosaur must be a WorkerFacade.
            var hungry = (Game.Entities.Worker.Interfaces.IHungryProvider) ((WorkerFacade) dino).WorkerView;
            var nest = Object.FindObjectOfType<DinosaurHungryBuilding>();
            var log = Record(level);
            // 10 food is pushed first so the meals at the nest can be paid for; the count after
            // the push is the baseline.
            level.Resolve<ResourceManager>().Push(Stack(EResourceType.Food, 10));
            var food = level.Resolve<ResourceManager>().GetResourceCount(EResourceType.Food);
            // A condition that never holds makes RunUntil just step the level for the given count.
            level.RunUntil(() => false, 60);
            Assert.True(hungry.IsHungry());

            level.Tap(GameObject.Find("Target"));
            level.RunUntil(() => false, 60 * 3);
            // While hungry, the dinosaur does not start on the fern it was sent to.
            Assert.DoesNotContain("Preparing Target", log);
            level.Tap(nest.gameObject);
            Assert.True(level.RunUntil(() => !hungry.IsHungry(), 60 * 10));
            Assert.True(level.RunUntil(() => log.Contains("Finished Target"), 60 * 10));
            // After one meal and one fern it is hungry again, and the eaten fern is gone from the
            // scene.
            Assert.True(level.RunUntil(() => hungry.IsHungry(), 60 * 10));
            Assert.Null(GameObject.Find("Target"));

            level.Tap(GameObject.Find("Fern2"));
            // The order on the last fern is given first and the feeding second.
            level.Tap(nest.gameObject);
            Assert.True(level.RunUntil(() => log.Contains("Finished Fern2"), 60 * 20));
            Assert.False(hungry.IsHungry());
            Assert.True(level.RunUntil(() => dino.GetWorkerState() == EWorkerState.Free, 60 * 10));
            level.RunUntil(() => false, 60 * 3);
            // With no fern left, it stays full even after it has gone free and three more seconds
            // of steps have passed.
            Assert.False(hungry.IsHungry());
            // Two meals at the nest took 4 food in all from the count taken after the push.
            Assert.Equal(food - 4, level.Resolve<ResourceManager>().GetResourceCount(EResourceType.Food));
        }
    }
}
