/*
 * Checks the waypoint graph behind IPathGraph. It finds routes around waypoints that have objects
 * attached and refuses orders when no route exists. It also covers paths that close in front of or
 * behind a walking worker, or while an order waits. One game object named Boulder is attached to
 * and detached from waypoints through ToggleGameObjectAttachment to close and open ways. The tests
 * watch the recorded task log, worker positions and visibility, and the teleporter's pad
 * indicators.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.Entities.Interactable.Signals;
using Game.Managers.PathFinding;
using Game.Managers.PathFinding.Interfaces;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager;
using Game.Tests.Support;
using UnityEngine;
using Xunit;
using Zenject;
using static Game.Tests.Entities.Workers.WorkOrderTests;

namespace Game.Tests.Entities.Workers
{
    /// <summary>The waypoint graph, objects that occupy waypoints, and what workers do when a path opens or closes.</summary>
    public class PathTests
    {
        /// <summary>
        /// Waypoints are found by exact position, so the coordinates must match those placed in the
        /// build callbacks; Single throws on none or on duplicates.
        /// </summary>
        private static WayPoint At(float x, float y) => Object.FindObjectsOfType<WayPoint>().Single(p => p.transform.position == new Vector3(x, y, 0));

        /// <summary>
        /// A worker counts as visible if any sprite renderer under it is enabled; all disabled
        /// means it is hidden.
        /// </summary>
        private static bool Visible(IWorker worker) => worker.GetGameObject().GetComponentsInChildren<SpriteRenderer>().Any(r => r.enabled);

        /// <summary>Something that lands on a waypoint, as a map object attaches itself to the graph.</summary>
        private static void Block(LevelHost level, WayPoint point, bool flag = true)
        {
            // One Boulder object is created on the first call and reused after that, so a call
            // with flag false detaches the same object that was attached.
            var boulder = GameObject.Find("Boulder") ?? new GameObject("Boulder");
            level.Resolve<IPathGraph>().ToggleGameObjectAttachment(point, boulder, flag);
        }

        [Fact]
        public void AWorker_TakesTheWayRoundAnOccupiedWayPoint_AndAnOrderWithEveryWayOccupiedIsRefused()
        {
            // Door (0,-1); a short way over (2,-1) and a long one over (2,-3) to the pile's point (4,-1).
            using var level = Playing(wayPoints =>
            {
                var door = LevelHost.Point(wayPoints, 0, -1);
                // The pile's point (4,-1) connects to both (2,-1) and (2,-3), each of which joins
                // the door.
                LevelHost.Point(wayPoints, 4, -1, LevelHost.Point(wayPoints, 2, -1, door), LevelHost.Point(wayPoints, 2, -3, door));
                // Arguments are evaluated before the outer call, so the points are made in the
                // order door, (2,-1), (2,-3), (4,-1); child 3 is therefore (4,-1), to which (6,-1)
                // is linked.
                LevelHost.Point(wayPoints, 6, -1, wayPoints.GetChild(3).GetComponent<WayPoint>());
                LevelHost.Place("Level/WorkerHouse", 0, 0);
                LevelHost.Place("Level/WoodPile", 6, -0.5f);
            });
            var log = Record(level);
            var graph = level.Resolve<IPathGraph>();
            var pile = Object.FindObjectOfType<ForwardStateController>();
            var worker = level.Resolve<WorkerManager>().GetAllWorkers().Single();
            Block(level, At(2, -1));
            Block(level, At(2, -3));
            // With both middle points occupied, no route links the door to the pile's point.
            Assert.False(graph.IsPathOk(graph.GetWayPointIndex(At(0, -1)), graph.GetWayPointIndex(At(6, -1))));
            level.Tap(pile.gameObject);
            // Record lists the occupied inner waypoints of the refused path by x; only the short
            // way over x 2 is named.
            Assert.Equal("path blocked to WoodPile(Clone) at 2", log.Single());

            Block(level, At(2, -3), false);
            // With (2,-3) freed, the route dips to y -3 to go round the still occupied (2,-1).
            Assert.Equal(new[] {-1f, -3f, -1f, -1f}, graph.SearchPath(At(0, -1).transform.position, At(6, -1).transform.position).WayPoints.Select(p => p.transform.position.y));
            var lowest = 0f;
            level.Tap(pile.gameObject);
            Assert.True(level.RunUntil(() =>
            {
                // The lowest y the worker reaches shows that it walked the long way.
                lowest = Mathf.Min(lowest, worker.GetGameObject().transform.position.y);
                return log.Contains("Running WoodPile(Clone)");
            }, 60 * 10));
            Assert.InRange(lowest, -3f, -2.5f);
        }

        [Fact]
        public void AWayClosedInFrontOfAWalkingWorker_CancelsItsOrder_AndAWayClosedBehindIt_TeleportsItHomeWithTheWood()
        {
            using var level = Playing(TwoWays);
            var log = Record(level);
            var worker = level.Resolve<WorkerManager>().GetAllWorkers().Single();
            var resources = level.Resolve<ResourceManager>();

            level.Tap(GameObject.Find("Right"));
            // Past x 0.5 the worker is heading for (1.5,-1), so (3,-1) lies ahead of it.
            Assert.True(level.RunUntil(() => worker.GetGameObject().transform.position.x > 0.5f, 60 * 5));
            Block(level, At(3, -1));
            Assert.Contains("Cancelled Right", log);
            Assert.True(level.RunUntil(() => worker.GetWorkerState() == EWorkerState.InBuilding, 60 * 5));
            // No wood arrived: only the starting 3 remain.
            Assert.Equal(3, resources.GetResourceCount(EResourceType.Wood));

            Block(level, At(3, -1), false);
            log.Clear();
            level.Tap(GameObject.Find("Right"));
            // Beyond x 2 the worker has passed (1.5,-1), so blocking it closes the way behind the
            // worker.
            Assert.True(level.RunUntil(() => worker.GetGameObject().transform.position.x > 2f, 60 * 5));
            Block(level, At(1.5f, -1));
            Assert.True(level.RunUntil(() => log.Contains("Finished Right"), 60 * 5));
            Assert.True(level.RunUntil(() => !Visible(worker), 2));
            var frames = 0;
            // The pre-increment runs on every evaluation before the state check, so frames ends as
            // the number of frames waited.
            Assert.True(level.RunUntil(() => ++frames > 0 && worker.GetWorkerState() == EWorkerState.InBuilding, 60 * 5));
            // The worker is back within a few frames rather than walking the whole way.
            Assert.InRange(frames, 1, 10);
            // The starting 3 plus the pile's 5.
            Assert.Equal(8, resources.GetResourceCount(EResourceType.Wood));
            Assert.DoesNotContain("Cancelled Right", log);
        }

        [Fact]
        public void AnOrderWaitingForABusyWorker_IsCancelledWhenItsWayHomeCloses()
        {
            // The house is built from its door's first neighbour (1.5, -1), so the way to the pile at 4.5 stays open meanwhile.
            using var level = Playing(wayPoints =>
            {
                TwoWays(wayPoints);
                // Destroying Left leaves Right as the only pile.
                Object.Destroy(GameObject.Find("Left"));
                wayPoints.GetChild(0).GetComponent<WayPoint>().ConnectedWayPoints = wayPoints.GetChild(0).GetComponent<WayPoint>().ConnectedWayPoints.Reverse().ToArray();
            });
            var log = Record(level);
            level.Resolve<ResourceManager>().Push(Stack(EResourceType.Wood, 7));
            var tasks = level.Resolve<TaskManager>();
            var house = Object.FindObjectOfType<WorkerBuilding>();

            // Queued while the worker walks to the house.
            level.Tap(house.gameObject);
            // Right is queued behind the house, since the only worker is already taken.
            level.Tap(GameObject.Find("Right"));
            level.RunUntil(() => false, 30);
            // Closing (3,-1) cuts the way to the waiting order's target, so it is cancelled before
            // any worker takes it.
            Block(level, At(3, -1));
            Assert.Contains("Cancelled Right", log);
            Assert.True(level.RunUntil(() => log.Contains("removed Right"), 60));

            // Parked with the worker in the last second of its work on the house.
            Block(level, At(3, -1), false);
            level.Tap(GameObject.Find("Right"));
            Assert.True(level.RunUntil(() => log.Contains("Running WorkerHouse(Clone)"), 60 * 5));
            // 75 frames into the 2 s build puts the worker in its last second, past the point
            // where the house can be cancelled.
            level.RunUntil(() => false, 75);
            // Right's new order is not yet one of the current tasks.
            Assert.DoesNotContain(tasks.GetCurrentTasks(), t => t.GetTarget().GetGameObject().name == "Right");
            log.Clear();
            Block(level, At(3, -1));
            // Only the cancel is logged at the moment the way closes.
            Assert.Equal(new[] {"Cancelled Right"}, log);
            Assert.True(level.RunUntil(() => log.Contains("removed Right"), 60));
            Assert.True(level.RunUntil(() => log.Contains("removed WorkerHouse(Clone)"), 60 * 10));
            level.RunUntil(() => false, 60 * 5);
            // Five more seconds show that the cancelled order never comes back to the worker.
            Assert.DoesNotContain("Preparing Right", log);
        }

        [Fact]
        public void ClearingAnObstacle_OpensThePathToWhatItBlocked()
        {
            using var level = Playing(LevelHost.SmallLevel);
            var piles = LevelHost.Piles();
            var changes = new List<bool>();
            // Path availability signals are taken from the pile's own GameObjectContext container,
            // not from the level's bus.
            piles[1].GetComponent<GameObjectContext>().Container.Resolve<SignalBus>().Subscribe<PathAviabilityChangedSignal>(s => changes.Add(s.Flag));
            Assert.False(piles[1].IsPathAvailable());
            Assert.True(piles[0].IsPathAvailable());

            level.Tap(piles[0].gameObject);
            // Clearing the first pile frees the waypoint it occupied, which opens the way to the
            // second.
            Assert.True(level.RunUntil(() => piles[1].IsPathAvailable(), 60 * 10));

            Assert.Equal(new[] {true}, changes);
            // (4,-1) has no attached objects afterwards.
            Assert.Empty(At(4, -1).GetGameObjects());
        }

        [Fact]
        public void ATeleporter_HidesAWorkerBetweenItsPads_MovesItAcrossAtOnce_AndClosesWhenTheWayBetweenThemIsBlocked()
        {
            // Door (0,-1), then (1.5), pad A (3), (4.5), (6), pad B (7.5), (9) and the pile's point (10.5).
            Game.Entities.Teleporter.TeleporterMapEntity teleporter = null;
            using var level = Playing(wayPoints =>
            {
                var point = LevelHost.Point(wayPoints, 0, -1);
                // Steps of 1.5 are exact in float, so the loop reaches exactly 10.5 and At can
                // match every position.
                for (var x = 1.5f; x <= 10.5f; x += 1.5f) point = LevelHost.Point(wayPoints, x, -1, point);
                LevelHost.Place("Level/WorkerHouse", 0, 0);
                LevelHost.Place("Level/WoodPile", 10.5f, -0.5f);
                teleporter = LevelHost.Place("Level/Teleporter", 3, -1).GetComponent<Game.Entities.Teleporter.TeleporterMapEntity>();
                // Pad B is moved onto (7.5,-1), so the pads sit on two waypoints three steps
                // apart.
                teleporter.transform.Find("PadB").position = new Vector3(7.5f, -1, 0);
                // Both pad waypoints list the teleporter as connected, yet the assertion below
                // shows it is not attached to (3,-1) as an occupying object.
                At(3, -1).ConnectedGameObjects = new[] {teleporter.gameObject};
                At(7.5f, -1).ConnectedGameObjects = new[] {teleporter.gameObject};
            });
            var worker = level.Resolve<WorkerManager>().GetAllWorkers().Single();
            Assert.Empty(At(3, -1).GetGameObjects());

            level.Tap(Object.FindObjectOfType<ForwardStateController>().gameObject);
            var hidden = new List<float>();
            Assert.True(level.RunUntil(() =>
            {
                // The x of every hidden frame is recorded; between 1 and 5 such frames, all
                // between the pads, show that the worker is hidden only there and crosses almost
                // at once.
                if (!Visible(worker)) hidden.Add(worker.GetGameObject().transform.position.x);
                return worker.GetGameObject().transform.position.x > 8.5f;
            }, 60 * 10));

            Assert.InRange(hidden.Count, 1, 5);
            Assert.All(hidden, x => Assert.InRange(x, 2.8f, 7.7f));
            Assert.True(Visible(worker));
            var open = teleporter.transform.Find("PadA/Open").gameObject;
            Assert.True(open.activeSelf);
            // Blocking (6,-1), between the pads, turns pad A's open indicator off and pad B's
            // closed one on; freeing it turns pad A's open indicator back on.
            Block(level, At(6, -1));
            Assert.False(open.activeSelf);
            Assert.True(teleporter.transform.Find("PadB/Closed").gameObject.activeSelf);
            Block(level, At(6, -1), false);
            Assert.True(open.activeSelf);
        }
    }
}
