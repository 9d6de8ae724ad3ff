/*
 * Holds both the shared helpers that the other test classes import statically and tests of the
 * basic order flow. TwoWays builds a two-path layout, and Playing starts a LevelHost with a build
 * callback and a settings asset. Record turns task signals into a list of "event target" strings,
 * and Stack makes one-stack resource lists for pushing stock. The tests tap targets, advance
 * frames, then compare the log, resource counts, worker states and controller state indices.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities;
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.Entities.Worker;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager;
using Game.Managers.TaskManager.Signals;
using Game.Managers.WorkerManager;
using Game.Tests.Support;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests.Entities.Workers
{
    /// <summary>A tap on a map object gives a work order that the task manager checks and a worker carries out.</summary>
    public class WorkOrderTests
    {
        /// <summary>A house with its door at (0,-1), a path to the left (x -1.5, -3) and one to the right (1.5, 3, 4.5); a wood pile at each end.</summary>
        internal static void TwoWays(Transform wayPoints)
        {
            // Each Point call links the new waypoint to the ones passed in, so the nested calls
            // form two chains out from the door.
            var door = LevelHost.Point(wayPoints, 0, -1);
            LevelHost.Point(wayPoints, -3, -1, LevelHost.Point(wayPoints, -1.5f, -1, door));
            LevelHost.Point(wayPoints, 4.5f, -1, LevelHost.Point(wayPoints, 3, -1, LevelHost.Point(wayPoints, 1.5f, -1, door)));
            LevelHost.Place("Level/WorkerHouse", 0, 0);
            LevelHost.Place("Level/WoodPile", -3, -0.5f).name = "Left";
            LevelHost.Place("Level/WoodPile", 4.5f, -0.5f).name = "Right";
        }

        /// <summary>
        /// Settings default to the resource settings, under which wood starts at 3 in the tests
        /// that use them.
        /// </summary>
        internal static LevelHost Playing(System.Action<Transform> build, string settings = "LevelSettings/ResourcesSettings") => LevelHost.Playing(settings, build);

        internal static List<string> Record(LevelHost level)
        {
            // The list fills as signals arrive, so callers read it after advancing frames and may
            // Clear it between phases.
            var log = new List<string>();
            var bus = level.Resolve<SignalBus>();
            // Names are kept from the first sight, as a target may be gone by the time its order is removed.
            var names = new Dictionary<ITaskTarget, string>();
            string Name(ITaskTarget target) => names.TryGetValue(target, out var name) ? name : names[target] = target.GetGameObject().name;
            bus.Subscribe<TaskCreatedSignal>(s => log.Add("created " + Name(s.Task.GetTarget())));
            bus.Subscribe<TaskFirstWorkerAssignedSignal>(s => log.Add("assigned " + Name(s.Task.GetTarget())));
            // Status entries start with the status name, such as Preparing, WaitingOthers,
            // Running, Finished or Cancelled.
            bus.Subscribe<TaskStatusChangedSignal>(s => log.Add(s.ETaskStatus + " " + Name(s.Task.GetTarget())));
            bus.Subscribe<TaskRemovedSignal>(s => log.Add("removed " + Name(s.Task.GetTarget())));
            bus.Subscribe<TaskCreationFailedNotEnoughWorkersSignal>(s => log.Add("no " + s.WorkerType + " for " + Name(s.TaskTarget)));
            bus.Subscribe<TaskCreationFailedNotEnoughResourcesSignal>(s => log.Add("no resources for " + Name(s.TaskTarget)));
            // Skip and SkipLast drop the start and end waypoints, so only occupied inner points
            // are listed, by x and joined with spaces.
            bus.Subscribe<TaskCreationFailedPathBlockedSignal>(s => log.Add("path blocked to " + Name(s.TaskTarget)
                + " at " + string.Join(" ", s.Path.WayPoints.Skip(1).SkipLast(1).Where(p => p.GetGameObjectsCount() > 0).Select(p => p.transform.position.x))));
            return log;
        }

        internal static ResourceStack[] Stack(EResourceType type, int count) => new[] {new ResourceStack {ResourceType = type, ResourceCount = count}};

        [Fact]
        public void ATappedPile_IsWalkedTo_Cleared_AndItsWoodCarriedHome()
        {
            using var level = Playing(LevelHost.SmallLevel, "LevelSettings/Level1Settings");
            var log = Record(level);
            var pile = LevelHost.Piles()[0];
            var worker = level.Resolve<WorkerManager>().GetAllWorkers().Single();
            var resources = level.Resolve<ResourceManager>();
            var visited = new List<float>();

            level.Tap(pile.gameObject);
            Assert.Equal(EWorkerState.Busy, worker.GetWorkerState());
            Assert.True(level.RunUntil(() =>
            {
                // Positions are rounded to the nearest half, so small steps collapse into one
                // recorded x.
                var x = Mathf.Round(worker.GetGameObject().transform.position.x * 2) / 2;
                // Only changes are appended; on an empty list LastOrDefault gives 0, so a start at
                // x 0 is not recorded.
                if (visited.LastOrDefault() != x) visited.Add(x);
                return worker.GetWorkerState() == EWorkerState.InBuilding;
            }, 60 * 15));

            Assert.Equal(new[] {"created Pile", "assigned Pile", "Preparing Pile", "WaitingOthers Pile", "Running Pile", "Finished Pile", "removed Pile"},
                log.Select(l => l.Replace("WoodPile(Clone)", "Pile")));
            // Out along the waypoints to the pile's own point (4, -1), which it stops short of, and back home with the wood.
            Assert.Equal(2f, visited.Max());
            Assert.Equal(0f, visited.Last());
            Assert.Equal(5, resources.GetResourceCount(EResourceType.Wood));
            Assert.False(pile.IsInteractable());
            // A finished order is removed, so no task remains for the pile.
            Assert.Null(level.Resolve<TaskManager>().GetTaskForTarget(pile));
        }

        [Fact]
        public void RefusedOrders_GiveTheSignalOfTheFirstCheckThatFails_AndNoTask()
        {
            using var level = Playing(build: wayPoints =>
            {
                LevelHost.SmallLevel(wayPoints);
                LevelHost.Place("Level/Fern", -2, -1).name = "Fern";
                LevelHost.Point(wayPoints, -2, -1, wayPoints.GetChild(0).GetComponent<Game.Managers.PathFinding.WayPoint>());
            });
            var log = Record(level);
            var piles = LevelHost.Piles();
            // The rename happens before any signal names the pile, so the log shows FarPile.
            piles[1].name = "FarPile";

            level.Tap(Object.FindObjectsOfType<ForwardStateController>().Single(p => p.name == "Fern").gameObject);
            level.Tap(piles[1].gameObject);
            level.Tap(Object.FindObjectOfType<WorkerBuilding>().gameObject);

            // Each refusal shows a different first failing check: no worker of the fern's type, a
            // waypoint at x 4 occupied on the far pile's path, and too little wood for the house.
            Assert.Equal(new[] {"no DinosaurHungry for Fern", "path blocked to FarPile at 4", "no resources for WorkerHouse(Clone)"}, log);
            // Refused orders leave no task behind.
            Assert.Empty(level.Resolve<TaskManager>().GetCurrentTasks());
        }

        [Fact]
        public void WithAToolBoxInStock_AHouseIsBuiltForTheToolBox_InOneSecond()
        {
            using var level = Playing(LevelHost.SmallLevel);
            var log = Record(level);
            var resources = level.Resolve<ResourceManager>();
            resources.Push(Stack(EResourceType.ToolBox, 1));
            var house = Object.FindObjectOfType<WorkerBuilding>();

            level.Tap(house.gameObject);
            // The toolbox pays for the house and the 3 wood stay untouched.
            Assert.Equal((3, 0), (resources.GetResourceCount(EResourceType.Wood), resources.GetResourceCount(EResourceType.ToolBox)));
            Assert.True(level.RunUntil(() => log.Contains("Running WorkerHouse(Clone)"), 60 * 5));
            var running = Time.frameCount;
            Assert.True(level.RunUntil(() => log.Contains("Finished WorkerHouse(Clone)"), 60 * 5));

            // One second is 60 frames; the range allows a frame either side.
            Assert.InRange(Time.frameCount - running, 59, 62);
            // State 2 is the built house.
            Assert.Equal(2, house.GetCurrentStateIndex());
        }

        [Fact]
        public void AnOrderGivenWhileTheOnlyWorkerIsBusy_WaitsForTheWorker_AndIsCarriedOut()
        {
            using var level = Playing(TwoWays);
            var log = Record(level);
            var resources = level.Resolve<ResourceManager>();
            resources.Push(Stack(EResourceType.Wood, 7));

            level.Tap(Object.FindObjectOfType<WorkerBuilding>().gameObject);
            level.Tap(GameObject.Find("Right"));

            Assert.True(level.RunUntil(() => log.Contains("removed Right"), 60 * 20), string.Join(", ", log));
            // Right is created straight after the house, but Preparing Right comes only after the
            // house is Finished: the order waits for the worker.
            Assert.Equal(new[] {"created WorkerHouse(Clone)", "created Right", "Finished WorkerHouse(Clone)", "Preparing Right", "Finished Right"},
                log.Where(l => l.StartsWith("created") || l.StartsWith("Finished") || l.StartsWith("Preparing R")));
            // 3 plus 7, minus the house's 10, plus 5 from the pile.
            Assert.True(level.RunUntil(() => resources.GetResourceCount(EResourceType.Wood) == 5, 60 * 5));
        }

        [Fact]
        public void ALogForTwoWorkers_HoldsTheFirstUntilTheHelperArrives_AndBothWorkIt()
        {
            using var level = Playing(wayPoints =>
            {
                TwoWays(wayPoints);
                // Starting the house in state 2 gives the level two workers, as asserted below.
                Object.FindObjectOfType<WorkerBuilding>().StartState = 2;
                Object.Destroy(GameObject.Find("Left"));
                // The log takes Left's place at the same spot.
                LevelHost.Place("Level/Log", -3, -0.5f);
            });
            var log = Record(level);
            var workers = level.Resolve<WorkerManager>().GetAllWorkers();
            Assert.Equal(2, workers.Length);
            var target = Object.FindObjectsOfType<ForwardStateController>().Single(c => c.name.StartsWith("Log"));
            var task = (Task) null;
            // Capturing the task from its creation signal gives access to its worker counts.
            level.Resolve<SignalBus>().Subscribe<TaskCreatedSignal>(s => task = s.Task);

            level.Tap(target.gameObject);
            Assert.True(level.RunUntil(() => log.Contains("WaitingOthers Log(Clone)"), 60 * 5));
            // Both workers are assigned while the first waits, so WaitingOthers means the helper
            // is still on its way.
            Assert.Equal(2, task.GetAssignedWorkersCount());
            Assert.False(task.IsAllWorkersReady());
            Assert.True(level.RunUntil(() => log.Contains("Running Log(Clone)"), 60 * 5));

            Assert.True(task.IsAllWorkersReady());
            Assert.True(level.RunUntil(() => workers.All(w => w.GetWorkerState() == EWorkerState.InBuilding), 60 * 15));
            // The log gives 8 wood on top of the starting 3.
            Assert.Equal(3 + 8, level.Resolve<ResourceManager>().GetResourceCount(EResourceType.Wood));
        }
    }
}
