/*
 * Checks the three ways a work order is undone: tapping the same target again, forcing it through
 * the task manager, or executing the CancelCommand that a CancelCommandCreatedSignal delivers when
 * the order is made. Each test records task signals, places a building or pile order and advances
 * frames. It then checks the refunded wood, the log of task states and that the worker ends up
 * back in its building.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.Managers.CancelManager;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager;
using Game.Managers.TaskManager.Signals;
using Game.Managers.WorkerManager;
using Game.Systems.CommandSystem;
using Game.Tests.Support;
using UnityEngine;
using Xunit;
using Zenject;
using static Game.Tests.Entities.Workers.WorkOrderTests;

namespace Game.Tests.Entities.Workers
{
    /// <summary>An order is cancelled by a second tap, by force, or through the undo command recorded for it.</summary>
    public class CancelOrderTests
    {
        [Fact]
        public void TappingAnOrderAgain_CancelsIt_GivesItsCostBack_AndSendsTheWorkerHome()
        {
            using var level = Playing(LevelHost.SmallLevel);
            var log = Record(level);
            var commands = new List<CancelCommand>();
            // Every order publishes the undo command it can be cancelled with; collecting them
            // lets the test check the worker that command names.
            level.Resolve<SignalBus>().Subscribe<CancelCommandCreatedSignal>(s => commands.Add(s.CancelCommand));
            var resources = level.Resolve<ResourceManager>();
            // With the 3 wood the settings start with, the 7 pushed here make 10, the house's
            // whole cost, as the next assertions show by going to 0 and back to 10.
            resources.Push(Stack(EResourceType.Wood, 7));
            var house = Object.FindObjectOfType<WorkerBuilding>().gameObject;
            var worker = level.Resolve<WorkerManager>().GetAllWorkers().Single();

            level.Tap(house);
            Assert.Equal(0, resources.GetResourceCount(EResourceType.Wood));
            var command = Assert.IsType<TaskCancelCommand>(commands.Single());
            Assert.Same(worker, command.GetWorker());
            // While an undo command is live, the cancel manager reports it as available.
            Assert.True(level.Resolve<CancelManager>().IsAviability());
            // Half a second in, past the short window right after an order in which a second tap
            // is ignored.
            level.RunUntil(() => false, 30);
            level.Tap(house);

            Assert.Equal(10, resources.GetResourceCount(EResourceType.Wood));
            Assert.Equal(new[] {"created WorkerHouse(Clone)", "assigned WorkerHouse(Clone)", "Preparing WorkerHouse(Clone)", "Cancelled WorkerHouse(Clone)", "removed WorkerHouse(Clone)"}, log);
            Assert.True(level.RunUntil(() => worker.GetWorkerState() == EWorkerState.InBuilding, 60 * 5));
            // The house has not reached state 2, the state it takes once built.
            Assert.Equal(1, Object.FindObjectOfType<WorkerBuilding>().GetCurrentStateIndex());
            // The worker came back free, so its undo command is dropped.
            Assert.False(level.Resolve<CancelManager>().IsAviability());
        }

        [Fact]
        public void AnOrder_CannotBeCancelledInItsFirstTenthOfASecond_OrInTheSecondHalfOfItsWork_ButCanByForce()
        {
            using var level = Playing(LevelHost.SmallLevel);
            var log = Record(level);
            var tasks = level.Resolve<TaskManager>();
            level.Resolve<ResourceManager>().Push(Stack(EResourceType.Wood, 7));
            var house = Object.FindObjectOfType<WorkerBuilding>();

            level.Tap(house.gameObject);
            // The second tap lands in the same frame, inside the first tenth of a second, so it
            // does not cancel.
            level.Tap(house.gameObject);
            Assert.DoesNotContain("Cancelled WorkerHouse(Clone)", log);
            Assert.True(level.RunUntil(() => log.Contains("Running WorkerHouse(Clone)"), 60 * 5));
            // The house takes 2 s: cancelling works for the first second of the work only.
            level.RunUntil(() => false, 65);
            Assert.False(tasks.TryCancelTask(house));
            ((ITaskCancelControl) tasks).ToggleCancel(false);
            Assert.False(tasks.TryCancelTask(house, false));
            // An order marked to ignore cancels refuses even a forced cancel; clearing the mark
            // lets the force below succeed.
            tasks.GetTaskForTarget(house).SetIgnoreCancel(true);
            Assert.False(tasks.TryForceCancelTask(house));
            tasks.GetTaskForTarget(house).SetIgnoreCancel(false);

            // Force overrides both the half-work limit and the global toggle, which is still off
            // here, and refunds the full cost.
            Assert.True(tasks.TryForceCancelTask(house));
            Assert.Equal(10, level.Resolve<ResourceManager>().GetResourceCount(EResourceType.Wood));
            level.RunUntil(() => false, 120);
            // Two seconds later the house is still in state 1, so the forced cancel stopped the
            // build.
            Assert.Equal(1, house.GetCurrentStateIndex());
        }

        [Fact]
        public void TheRecordedUndoCommand_CancelsTheOrderItWasRecordedFor()
        {
            using var level = Playing(TwoWays);
            var log = Record(level);
            var commands = new List<CancelCommand>();
            level.Resolve<SignalBus>().Subscribe<CancelCommandCreatedSignal>(s => commands.Add(s.CancelCommand));

            level.Tap(GameObject.Find("Right"));
            // Half a second in, the worker is walking toward Right.
            level.RunUntil(() => false, 30);
            // Exactly one command was recorded, for the single order; executing it cancels that
            // order directly.
            commands.Single().Execute();

            Assert.Contains("Cancelled Right", log);
            Assert.True(level.RunUntil(() => level.Resolve<WorkerManager>().GetAllWorkers().Single().GetWorkerState() == EWorkerState.InBuilding, 60 * 5));
            // A cancelled pile stays open for a new order.
            Assert.True(GameObject.Find("Right").GetComponent<ForwardStateController>().IsInteractable());
        }
    }
}
