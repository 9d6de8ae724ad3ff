/*
 * Drives whole levels through a LevelHost to check map objects that need two workers at once, and
 * switches that steer other objects. Each test builds a level with Playing and the Hub layout,
 * records task signals with Record, and gives orders with Order or taps. It then advances frames
 * with RunUntil and asserts controller state indices and whether an object still occupies a
 * waypoint. The switch tests link buttons to the controllers they steer inside the build callback,
 * so the links exist before play starts.
 */
using System.Linq;
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.Managers.PathFinding.Interfaces;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager;
using Game.Tests.Support;
using Game.UI.CancelButton;
using Player;
using UnityEngine;
using Xunit;
using static Game.Tests.Entities.MapObjects.MapObjectLevel;
using static Game.Tests.Entities.Workers.WorkOrderTests;

namespace Game.Tests.Entities.MapObjects
{
    /// <summary>Jobs for several workers, and buttons that open the way while held, for a time, or once all are pressed.</summary>
    public class TeamworkAndSwitchTests
    {
        /// <summary>
        /// An object blocks the way while the path graph still maps its game object to a waypoint;
        /// a null waypoint means it has been detached and workers can pass.
        /// </summary>
        private static bool Blocks(LevelHost level, string name) => level.Resolve<IPathGraph>().GetWayPoint(GameObject.Find(name)) != null;

        [Fact]
        public void ARockForManyHands_IsStartedByTheFirstWorker_AndFinishedSoonerWithAHelper_AndAStatueWaitsForBothBearers()
        {
            // Two workers are present here, and the rock's speed-up depends on the second one
            // joining the first.
            using var level = Playing(WithTwoWorkers(Hub(("Level/ManyHandsRock", "Rock", -3, -1), ("Level/Statue", "Statue", -3, -2.5f))));
            var log = Record(level);
            var rock = Find<SeveralWorkerStateController>("Rock");
            // The frame count is sampled before the order, so the range below covers walking as
            // well as working.
            var start = Time.frameCount;

            Assert.True(Order(level, "Rock"));
            // 1.5 s of walking and 3 s of work for one worker, halved by the helper working beside it (factor 2): alone it would take 270 frames.
            Assert.InRange(Time.frameCount - start, 150, 230);
            Assert.Equal(1, rock.GetCurrentStateIndex());
            // Wood starts at 3 under these settings, so the rock must yield 4; the 5 s limit
            // leaves time for it to be carried home.
            Assert.True(level.RunUntil(() => level.Resolve<ResourceManager>().GetResourceCount(EResourceType.Wood) == 3 + 4, 60 * 5));

            var statue = Find<ForwardStateController>("Statue");
            log.Clear();
            Assert.True(Order(level, "Statue"));
            // Distinct keeps the order of first occurrence, so the statue's job must pass through
            // WaitingOthers before Running: the first bearer waits for the second. Splitting on a
            // space keeps only the event word.
            Assert.Equal(new[] {"created", "assigned", "Preparing", "WaitingOthers", "Running", "Finished", "removed"}, log.Select(l => l.Split(' ')[0]).Distinct());
            Assert.Equal(1, statue.GetCurrentStateIndex());
        }

        [Fact]
        public void AHeldLever_KeepsAGateOpenUntilItsCancelButton_AndABridgeIsLoweredOnceBothItsSwitchesArePressed()
        {
            // Hub returns a builder that is invoked here with the waypoint root, so the placed
            // objects exist before the buttons are linked below.
            using var level = Playing(wayPoints =>
            {
                Hub(("Level/HoldButton", "Lever", -3, -1), ("Level/Gate", "Gate", -3, -2.5f), ("Level/Switch", "Switch A", -1.5f, -2.5f),
                    ("Level/Switch", "Switch B", -0.2f, -2.5f), ("Level/Drawbridge", "Bridge", -3, 0.5f))(wayPoints);
                // The gate listens only to the held lever.
                Object.FindObjectOfType<ReturnSteeringStateController>().Buttons = new ButtonController[] {Object.FindObjectOfType<ClampedButtonController>()};
                // The bridge gets both switches, matched by their "Switch" name prefix; the
                // assertions below show it moves only once both are pressed.
                Object.FindObjectsOfType<SteeringStateController>().Single(s => s.name == "Bridge").Buttons =
                    Object.FindObjectsOfType<ButtonController>().Where(b => b.name.StartsWith("Switch")).ToArray();
            });
            var log = Record(level);
            var gate = Find<ReturnSteeringStateController>("Gate");
            // The closed gate starts out attached to the graph.
            Assert.True(Blocks(level, "Gate"));

            level.Tap(GameObject.Find("Lever"));
            Assert.True(level.RunUntil(() => gate.GetCurrentStateIndex() == 1, 60 * 3), string.Join(", ", log));
            Assert.False(Blocks(level, "Gate"));
            Assert.Equal(1, Find<ClampedButtonController>("Lever").GetCurrentStateIndex());
            // While the lever is held, exactly one cancel button is active in the hierarchy;
            // Single fails if there is none or more than one.
            var cancel = Object.FindObjectsOfType<CancelButton>().Single(b => b.gameObject.activeInHierarchy);
            // A predicate that is never true just advances 3 s of frames, showing that the gate
            // stays open while the lever is held.
            level.RunUntil(() => false, 60 * 3);
            Assert.Equal(1, gate.GetCurrentStateIndex());
            // Clicking the cancel button releases the lever. This is logged as a cancelled task
            // for it, and the gate falls back to state 0 and reattaches.
            Program.Click(cancel.Button.gameObject);
            Assert.Contains("Cancelled Lever", log);
            Assert.True(level.RunUntil(() => gate.GetCurrentStateIndex() == 0, 60));
            Assert.True(Blocks(level, "Gate"));
            Assert.Equal(0, Find<ClampedButtonController>("Lever").GetCurrentStateIndex());
            // The cancel button hides itself within a second once there is nothing left to cancel.
            Assert.True(level.RunUntil(() => !cancel.gameObject.activeInHierarchy, 60), string.Join(", ", log));

            var bridge = Find<SteeringStateController>("Bridge");
            Assert.True(Order(level, "Switch A"));
            // After one switch, that switch is pressed but the bridge is still in state 0.
            Assert.Equal((1, 0), (Find<ButtonController>("Switch A").GetCurrentStateIndex(), bridge.GetCurrentStateIndex()));
            Assert.True(Order(level, "Switch B"));
            Assert.Equal(1, bridge.GetCurrentStateIndex());
            Assert.False(Blocks(level, "Bridge"));
        }

        [Fact]
        public void ATimedSwitch_LowersABridgeWhenPressed_AndRaisesItAgainWhenItsCooldownRunsOut()
        {
            using var level = Playing(wayPoints =>
            {
                Hub(("Level/TimedSwitch", "Lever", -3, -1), ("Level/Drawbridge", "Bridge", -3, -2.5f))(wayPoints);
                Object.FindObjectOfType<SteeringStateController>().Buttons = new ButtonController[] {Object.FindObjectOfType<ButtonControllerForReverse>()};
            });
            var (lever, bridge) = (Find<ButtonControllerForReverse>("Lever"), Find<SteeringStateController>("Bridge"));

            Assert.True(Order(level, "Lever"));
            // One extra frame lets the bridge follow the switch before both indices are checked.
            level.RunUntil(() => false, 1);
            Assert.Equal((1, 1), (lever.GetCurrentStateIndex(), bridge.GetCurrentStateIndex()));
            Assert.False(Blocks(level, "Bridge"));
            // Once pressed, the switch cannot be ordered again until it springs back.
            Assert.False(lever.IsInteractable());
            // The switch springs back after its 3 s, and the bridge with it.
            var start = Time.frameCount;
            Assert.True(level.RunUntil(() => bridge.GetCurrentStateIndex() == 0, 60 * 4));
            // The 3 s are 180 frames at 60 per second; the range allows a few frames either side
            // of where counting started.
            Assert.InRange(Time.frameCount - start, 170, 185);
            Assert.Equal(0, lever.GetCurrentStateIndex());
            Assert.True(Blocks(level, "Bridge"));
        }
    }
}
