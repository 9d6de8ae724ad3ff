/*
 * Covers stone totems raised by workers and the deadlock handler, on small levels built in code
 * from waypoints, a worker house, totems or a wood pile, and an exit tagged Finish. Walk measures
 * a worker's speed as the distance covered in a fixed window of frames. The totem test uses it to
 * compare the walk before and after the speed totem is raised, then checks the interaction
 * multipliers on the worker, on the interaction bar and on a worker built later. The deadlock test
 * collects DeadlockSignal and checks what is handed over once no wood is left to gather.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.Entities.Interactable.States;
using Game.Managers.DeadlockManager.Signals;
using Game.Managers.ResourceManager;
using Game.Managers.WorkerManager;
using Game.Tests.Support;
using Game.UI.InteractionBar;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests.Gameplay
{
    public class TotemAndDeadlockTests
    {
        // The worker house at the door; a stone totem 4 units away on each side (2 food to raise; workers work
        // from the next point), the west one of speed, the east one of work.
        private static void TwoTotems(Transform wayPoints)
        {
            var door = LevelHost.Point(wayPoints, 0, -1);
            // Each side is a chain built outward from the door: the inner point is passed into the
            // outer point's call.
            LevelHost.Point(wayPoints, 4, -1, LevelHost.Point(wayPoints, 2, -1, door));
            LevelHost.Point(wayPoints, -4, -1, LevelHost.Point(wayPoints, -2, -1, door));
            LevelHost.Place("Level/WorkerHouse", 0, 0);
            LevelHost.Place("Level/StoneTotem", -4, -0.5f).name = "SpeedTotem";
            LevelHost.Place("Level/StoneTotem", 4, -0.5f).name = "WorkTotem";
            // Passing true lets GetComponentInChildren find the TotemState even on an inactive
            // child. Only the east totem is switched to Interact.
            GameObject.Find("WorkTotem").GetComponentInChildren<TotemState>(true).TotemType = ETotemType.Interact;
            new GameObject("Exit") {tag = "Finish"}.transform.position = new Vector3(8, -1, 0);
        }

        // Distance a worker walks in 20 frames, 10 frames after it is sent from the house to the object.
        private static float Walk(LevelHost level, IWorker worker, string target)
        {
            // Waits until the worker is idle and back within half a unit of the door's x of 0, so
            // every measurement starts from the house.
            Assert.True(level.RunUntil(() => Mathf.Abs(worker.GetGameObject().transform.position.x) < 0.5f && !worker.GetWorkerState().IsBusy(), 60 * 5));
            level.Tap(GameObject.Find(target));
            level.RunUntil(() => false, 10);
            var from = worker.GetGameObject().transform.position;
            level.RunUntil(() => false, 20);
            // Straight-line distance over 20 frames, a third of a second.
            return Vector3.Distance(from, worker.GetGameObject().transform.position);
        }

        [Fact]
        public void RaisedTotems_SpeedUpTheWalkAndTheWorkOfEveryWorker_AndOfWorkersThatComeLater()
        {
            using var level = LevelHost.Playing("LevelSettings/GameplaySettings", TwoTotems);
            var workers = level.Resolve<WorkerManager>();
            var worker = workers.GetAllWorkers().Single();
            var totems = Object.FindObjectsOfType<ForwardStateController>();

            // Speed 2: 2/3 of a unit in 20 frames; the speed totem adds half.
            Assert.Equal(2 / 3f, Walk(level, worker, "SpeedTotem"), 2);
            // True once any of the found controllers has reached its last state, that is once the
            // speed totem is up.
            Assert.True(level.RunUntil(() => totems.All(t => !t.IsLastState()) == false, 60 * 5));
            // With the speed totem up, the walk is 2/3 * 1.5 = 1 unit in the same 20 frames.
            Assert.Equal(1f, Walk(level, worker, "WorkTotem"), 2);
            Assert.True(level.RunUntil(() => totems.All(t => t.IsLastState()), 60 * 5));
            Assert.Equal(1.5f, worker.GetInteractMultiplier());
            Assert.Equal(1.5f, level.Resolve<InteractionBarManager>().TotemMultiplier);

            // A worker who comes after the totems were raised gets both.
            level.Tap(Object.FindObjectOfType<WorkerBuilding>().gameObject);
            Assert.True(level.RunUntil(() => workers.GetAllWorkers().Length == 2, 60 * 10));
            // The second worker, built after both totems were raised, carries the same 1.5.
            Assert.Equal(1.5f, workers.GetAllWorkers()[1].GetInteractMultiplier());
        }

        [Fact]
        public void OnceTheLastWoodPileIsGathered_TheHouseLacksWoodNoOneOffers_AndTheDeadlockHandlerHandsItOver()
        {
            // ResourcesSettings: 3 wood; the house's next worker costs 10; one pile of 5.
            using var level = new LevelHost("LevelSettings/ResourcesSettings", wayPoints =>
            {
                var door = LevelHost.Point(wayPoints, 0, -1);
                LevelHost.Point(wayPoints, 4, -1, LevelHost.Point(wayPoints, 2, -1, door));
                LevelHost.Place("Level/WorkerHouse", 0, 0);
                LevelHost.Place("Level/WoodPile", 4, -0.5f);
                new GameObject("Exit") {tag = "Finish"}.transform.position = new Vector3(8, -1, 0);
            });
            // The collector is made before Start, so signals from the level's start are recorded
            // too.
            var deadlocks = level.Signals<DeadlockSignal>();
            level.Start();
            var resources = level.Resolve<ResourceManager>();
            // Three seconds with the pile untouched raise no deadlock.
            level.RunUntil(() => false, 60 * 3);
            Assert.Empty(deadlocks);

            level.Tap(Object.FindObjectOfType<ForwardStateController>().gameObject);
            Assert.True(level.RunUntil(() => deadlocks.Count == 1, 60 * 10));
            Assert.Equal(EResourceType.Wood, deadlocks[0].ResourceType);
            Assert.Same(Object.FindObjectOfType<WorkerBuilding>(), deadlocks[0].DeadlockTarget);
            // 3 wood in stock plus 7 handed over make up the house's 10; the 5 still being carried
            // home are not yet counted.
            Assert.Equal(10, resources.GetResourceCount(EResourceType.Wood));
        }
    }
}
