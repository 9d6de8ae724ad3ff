/*
 * Tests dragging an idle worker with the mouse through MouseLevel. Dropping the worker on a mill
 * gives a task for the mill, after which the worker walks in and food is produced. Dropping it on
 * bare ground, or on a mill whose path is blocked, makes it glide back to where it was picked up.
 * A level with no object that takes workers does not let the worker be lifted at all. The
 * SignalBus signals and the worker's position, layer and state show what happened.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.Entities.Worker;
using Game.Entities.Worker.Signals;
using Game.Managers.PathFinding;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager.Signals;
using Game.Managers.WorkerManager;
using Game.Systems.VirtualSortingSystem;
using Game.Tests.Support;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests.Entities.Input
{
    /// <summary>An idle worker picked up with the mouse and dropped on a map object that takes workers.</summary>
    public class DragDropTests
    {
        /// <summary>The small level and a mill for two workers at (-3,-1), on the way left of the door over (-1.5,-1).</summary>
        internal static void WithMill(Transform wayPoints)
        {
            LevelHost.LeftOfTheDoor(wayPoints);
            LevelHost.Place("Level/Mill", -3, -1);
        }

        [Fact]
        public void AnIdleWorkerDroppedOnAMill_IsLiftedWhileDragged_WalksIn_AndTheMillMakesFoodWhileItIsInside()
        {
            // MouseLevel builds the level through WithMill and drives the mouse over it.
            using var level = new MouseLevel(WithMill);
            var worker = level.Resolve<WorkerManager>().GetAllWorkers().Single();
            var mill = Object.FindObjectOfType<DroppableStateController>();
            var bus = level.Resolve<SignalBus>();
            var log = new List<string>();
            bus.Subscribe<WorkerDragedSignal>(() => log.Add("dragged"));
            bus.Subscribe<WorkerDropedSignal>(() => log.Add("dropped"));
            // The task's target name shows which object the drop created an order for.
            bus.Subscribe<TaskCreatedSignal>(s => log.Add("order " + s.Task.GetTarget().GetGameObject().name));
            var view = (WorkerView) ((WorkerFacade) worker).WorkerView;
            var layers = new List<EVirtualLayer>();
            // Food is read before the drag so the later check can look for exactly 2 more.
            var food = level.Resolve<ResourceManager>().GetResourceCount(EResourceType.Food);

            // The press at (0, -0.7) is on the worker, which stands at (0, -1). The release at
            // (-2.8, -1) is on the mill at (-3, -1). The callback records the view's layer at each
            // step while the worker is held.
            level.Drag(new Vector3(0, -0.7f, 0), new Vector3(-2.8f, -1, 0), i => layers.Add(view.Layer));

            // The order matters: the drag signal, then the drop signal, then a task targeting the
            // mill.
            Assert.Equal(new[] {"dragged", "dropped", "order Mill(Clone)"}, log);
            // While held, the worker is drawn on Layer10; once dropped, it goes back to Layer5.
            Assert.All(layers, l => Assert.Equal(EVirtualLayer.Layer10, l));
            Assert.Equal(EVirtualLayer.Layer5, view.Layer);
            Assert.False(worker.GetGameObject().GetComponent<Collider2D>().enabled);
            // Waits up to 3 seconds of frames (60 per second) for the worker to enter. Once
            // inside, none of its sprite renderers are enabled.
            Assert.True(level.RunUntil(() => mill.GetCurrentWorkerCount() == 1, 60 * 3));
            Assert.DoesNotContain(worker.GetGameObject().GetComponentsInChildren<SpriteRenderer>(), r => r.enabled);
            // Gives the mill up to 4 seconds to add 2 food while the worker is inside.
            Assert.True(level.RunUntil(() => level.Resolve<ResourceManager>().GetResourceCount(EResourceType.Food) == food + 2, 60 * 4));
        }

        [Fact]
        public void AWorkerDroppedOnBareGround_OrOnAMillItCannotReach_GlidesBackToWhereItWasPickedUp()
        {
            using var level = new MouseLevel(WithMill);
            var worker = level.Resolve<WorkerManager>().GetAllWorkers().Single();
            var blocked = new List<string>();
            level.Resolve<SignalBus>().Subscribe<TaskCreationFailedPathBlockedSignal>(s => blocked.Add(s.TaskTarget.GetGameObject().name));
            var start = worker.GetGameObject().transform.position;

            // (3, -4) is bare ground. Right after release the worker is not at its start point,
            // and it must return there within 30 frames.
            level.Drag(new Vector3(0, -0.7f, 0), new Vector3(3, -4, 0));
            Assert.NotEqual(start, worker.GetGameObject().transform.position);
            Assert.True(level.RunUntil(() => worker.GetGameObject().transform.position == start, 30));
            // One more frame passes before the worker is Free again.
            level.Frames(1);
            Assert.Equal(EWorkerState.Free, worker.GetWorkerState());

            var boulder = new GameObject("Boulder");
            // Attaching a boulder to the waypoint at x -1.5, the one over the door, blocks the
            // only path to the mill.
            level.Resolve<Game.Managers.PathFinding.Interfaces.IPathGraph>().ToggleGameObjectAttachment(
                Object.FindObjectsOfType<WayPoint>().Single(p => p.transform.position.x == -1.5f), boulder, true);
            level.Drag(new Vector3(0, -0.7f, 0), new Vector3(-2.8f, -1, 0));
            // The blocked drop reports the mill as the unreachable target, and the worker glides
            // back with no task left behind.
            Assert.Equal(new[] {"Mill(Clone)"}, blocked);
            Assert.True(level.RunUntil(() => worker.GetGameObject().transform.position == start, 30));
            Assert.Empty(level.Resolve<Game.Managers.TaskManager.TaskManager>().GetCurrentTasks());
        }

        [Fact]
        public void WithNoMapObjectThatTakesWorkers_AWorkerCannotBePickedUp()
        {
            // The small level has no mill, so nothing on the map takes workers.
            using var level = new MouseLevel(LevelHost.SmallLevel);
            var worker = level.Resolve<WorkerManager>().GetAllWorkers().Single();
            var dragged = 0;
            level.Resolve<SignalBus>().Subscribe<WorkerDragedSignal>(() => dragged++);

            level.Drag(new Vector3(0, -0.7f, 0), new Vector3(-2, -1, 0));

            // The test expects the worker's collider to be off in this level, and no drag signal
            // to fire.
            Assert.False(worker.GetGameObject().GetComponent<Collider2D>().enabled);
            Assert.Equal(0, dragged);
            // Casting to Vector2 drops z, so only x and y are compared with the worker's place at
            // (0, -1).
            Assert.Equal(new Vector3(0, -1, 0), (Vector3) (Vector2) worker.GetGameObject().transform.position);
        }
    }
}
