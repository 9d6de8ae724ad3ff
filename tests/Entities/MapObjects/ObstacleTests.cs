/*
 * Runs obstacles that sit on waypoints through the different ways they are cleared. It covers a
 * fire put out or burning out, a two-step boulder, delayed logs, a fading bush, a meteor and a
 * piranha hole, a wolf from its den, a thrown tumbleweed, ice freezing a pile, and a worker scared
 * on the way home. An object counts as blocking while the path graph still returns a waypoint for
 * it. Most tests add waypoints off the hub (the wayPoints child at index 1) inside the Playing
 * builder. Several tests wait on task events written to the log that Record returns.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Interactable;
using Game.Managers.CameraManager.Signals;
using Game.Managers.PathFinding;
using Game.Managers.PathFinding.Interfaces;
using Game.Systems.VirtualSortingSystem;
using Game.Tests.Support;
using UnityEngine;
using Xunit;
using Zenject;
using static Game.Tests.Entities.MapObjects.MapObjectLevel;
using static Game.Tests.Entities.Workers.WorkOrderTests;

namespace Game.Tests.Entities.MapObjects
{
    /// <summary>Obstacles: map objects that block a waypoint until workers clear them, each in its own way.</summary>
    public class ObstacleTests
    {
        private static bool Blocks(LevelHost level, string name) => Blocks(level, GameObject.Find(name));

        /// <summary>
        /// Clearing shows up here as the graph's lookup for the object turning null.
        /// </summary>
        private static bool Blocks(LevelHost level, GameObject target) => level.Resolve<IPathGraph>().GetWayPoint(target) != null;

        [Fact]
        public void Obstacles_AreClearedStepByStep_AfterADelay_WithAFadeOut_OrAgainstACooldown()
        {
            using var level = Playing(Hub(("Level/Boulder", "Boulder", -3, -1), ("Level/Logs", "Logs", -3, -2.5f),
                ("Level/Bush", "Bush", -1.5f, -2.5f), ("Level/Fire", "Fire", -0.2f, -2.5f), ("Level/Fire", "Late fire", -3, 0.5f)));
            var boulder = Find<ForwardStateController>("Boulder");

            // Fire burns out after 5 s of play unless a worker puts it out first.
            Assert.True(Order(level, "Fire"));
            // Two steps after its order the fire is gone, while the late fire, left alone, reaches
            // state 1 within 300 steps, still blocks and takes no orders.
            level.RunUntil(() => false, 2);
            Assert.Null(GameObject.Find("Fire"));
            Assert.True(level.RunUntil(() => Find<StateController>("Late fire").GetCurrentStateIndex() == 1, 60 * 5));
            Assert.True(Blocks(level, "Late fire"));
            Assert.False(Find<StateController>("Late fire").IsInteractable());

            Assert.True(Order(level, "Boulder"));
            // The first order puts the boulder in state 1 on Layer5; the second puts it in state 2
            // on Layer4 at z -81, which is its y of -1 less 80, and it stops blocking.
            Assert.Equal((1, EVirtualLayer.Layer5), (boulder.GetCurrentStateIndex(), boulder.Layer));
            Assert.True(Order(level, "Boulder"));
            Assert.Equal((2, EVirtualLayer.Layer4), (boulder.GetCurrentStateIndex(), boulder.Layer));
            Assert.Equal(-1f - 80, boulder.transform.position.z);
            Assert.False(Blocks(level, "Boulder"));

            var logs = Find<ForwardStateControllerWithDelay>("Logs");
            Assert.True(Order(level, "Logs"));
            // The logs stay in state 0 and refuse orders during the delay, then reach state 1
            // within 61 steps and take orders again.
            Assert.Equal(0, logs.GetCurrentStateIndex());
            Assert.False(logs.IsInteractable());
            Assert.True(level.RunUntil(() => logs.GetCurrentStateIndex() == 1, 61));
            Assert.True(logs.IsInteractable());

            var bush = Find<FinalAnimationStateController>("Bush");
            Assert.True(Order(level, "Bush"));
            // The bush enters state 1 and its object is destroyed within 100 steps.
            Assert.Equal(1, bush.GetCurrentStateIndex());
            Assert.True(level.RunUntil(() => GameObject.Find("Bush") == null, 100));
        }

        [Fact]
        public void AMeteor_FallsOnItsFreeWayPoint_ShakingTheCamera_AndATapBreaksIt_WhileThePiranhaHoleIsFilledAtOnceByTheHammer()
        {
            var shakes = 0;
            // This level is built with LevelHost and resource settings directly, and Start is
            // called only after the meteor is checked, so its state before play is seen.
            using var level = new LevelHost("LevelSettings/ResourcesSettings", Hub(("Level/Meteor", "Meteor", -3, -1), ("Level/PiranhaHole", "Piranha hole", -3, -2.5f)));
            level.Resolve<SignalBus>().Subscribe<CameraShakedSignal>(() => shakes++);
            var meteor = Find<MeteorStateController>("Meteor");
            Assert.False(Blocks(level, "Meteor"));
            level.Start();

            // The meteor lands on its waypoint (-3,-1); casting through Vector2 drops z so only x
            // and y are compared. The landing blocks the waypoint and fires one camera shake.
            Assert.True(level.RunUntil(() => meteor.GetCurrentStateIndex() == 1, 60 * 3));
            Assert.Equal(new Vector3(-3, -1), (Vector3) (Vector2) meteor.transform.position);
            Assert.True(Blocks(level, "Meteor"));
            Assert.Equal(1, shakes);
            // One tap breaks the meteor straight to state 2 and frees the waypoint.
            level.Tap(meteor.gameObject);
            Assert.Equal(2, meteor.GetCurrentStateIndex());
            Assert.False(Blocks(level, "Meteor"));

            var hole = Find<PiranhaHole>("Piranha hole");
            // A hammer bonus of 1 takes the hole to state 2 in a single call and unblocks it.
            hole.ApplyHammerBonus(1);
            Assert.Equal(2, hole.GetCurrentStateIndex());
            Assert.False(Blocks(level, "Piranha hole"));
        }

        [Fact]
        public void AWolfFromItsDen_WalksToItsPlace_ScaringAWorkerHomeOnTheWay_AndAnotherIsSentOnce_TheFirstIsChasedOff()
        {
            // The den at (-3,0.5) sends its wolf over the hub (-1.5,-1) to (-3,-1); the worker chops a stump from the hub.
            using var level = Playing(wayPoints =>
            {
                Hub(("Level/Den", "Den", -3, 0.5f), ("Level/Stump", "Stump", -1.5f, -2.5f))(wayPoints);
                LevelHost.Point(wayPoints, -3, -1, wayPoints.GetChild(1).GetComponent<WayPoint>());
            });
            // The log holds task events as strings such as "Running Stump" and "Cancelled Stump",
            // which the waits below look for.
            var log = Record(level);
            var worker = level.Resolve<Game.Managers.WorkerManager.WorkerManager>().GetAllWorkers().Single();

            level.Tap(GameObject.Find("Stump"));
            Assert.True(level.RunUntil(() => log.Contains("Running Stump"), 60 * 2));
            Assert.True(level.RunUntil(() => Object.FindObjectOfType<EnemyMovingController>() != null, 60 * 3));
            var wolf = Object.FindObjectOfType<EnemyMovingController>();
            // The stump task is cancelled with the wolf within 1.5 of the worker, who then goes
            // back into the house.
            Assert.True(level.RunUntil(() => log.Contains("Cancelled Stump"), 60 * 4));
            Assert.True(Vector2.Distance(wolf.transform.position, worker.GetGameObject().transform.position) <= 1.5f);
            Assert.True(level.RunUntil(() => worker.GetWorkerState() == Game.Entities.Enums.EWorkerState.InBuilding, 60 * 4));

            // The wolf reaches (-3,-1) in state 1 and blocks it; an order chases it off, it is
            // destroyed, and that waypoint lists no objects.
            Assert.True(level.RunUntil(() => wolf.GetCurrentStateIndex() == 1, 60 * 5));
            Assert.Equal(new Vector3(-3, -1), (Vector3) (Vector2) wolf.transform.position);
            Assert.True(Blocks(level, wolf.gameObject));
            Assert.True(Order(level, wolf.name));
            Assert.True(level.RunUntil(() => wolf == null, 60 * 2));
            Assert.Empty(Object.FindObjectsOfType<WayPoint>().Single(p => p.transform.position == new Vector3(-3, -1)).GetGameObjects());
            // The den wakes over the 2 s it takes to send the next wolf (its 1 s waking played at half speed), and stands still once it is out.
            var den = GameObject.Find("Den").GetComponentInChildren<Spine.Unity.SkeletonAnimation>().AnimationState;
            level.RunUntil(() => false, 1);
            // One step after the first wolf is gone, the den's current track on index 0 already
            // plays at time scale 0.5.
            Assert.Equal(0.5f, den.GetCurrent(0).TimeScale);
            Assert.True(level.RunUntil(() => Object.FindObjectOfType<EnemyMovingController>() != null, 60 * 3));
            Assert.Equal((0f, 0.001f), (den.GetCurrent(0).TimeScale, den.GetCurrent(0).TrackTime));
        }

        [Fact]
        public void AThrownTumbleweed_BlocksItsWayPointUntilCleared_ThenAnotherIsThrown_AndIceFreezesAPileUntilTappedAway()
        {
            using var level = Playing(wayPoints =>
            {
                Hub(("Level/WeedPatch", "Patch", -3, 0.5f), ("Level/WoodPile", "Pile", -1.5f, -2.5f))(wayPoints);
                LevelHost.Point(wayPoints, -3, -1, wayPoints.GetChild(1).GetComponent<WayPoint>());
                LevelHost.Place("Level/Ice", -1.5f, -2.5f).name = "Ice";
            });
            var log = Record(level);
            var pile = Find<ForwardStateController>("Pile");
            var ice = Find<IceForwardStateController>("Ice");
            // The ice sheet child starts inactive.
            Assert.False(ice.transform.Find("Sheet").gameObject.activeSelf);

            // The ice forms after 2 s over the pile that shares its waypoint; the frozen pile takes no order.
            Assert.True(level.RunUntil(() => ice.transform.Find("Sheet").gameObject.activeSelf, 60 * 3));
            Assert.False(pile.IsInteractable());
            // Tapping the frozen pile creates no task, so "created Pile" never reaches the log.
            level.Tap(pile.gameObject);
            Assert.DoesNotContain("created Pile", log);

            // The thrown tumbleweed is a RespawnedForwardStateController; once its sprite is
            // enabled it sits on (-3,-1) and blocks there.
            Assert.True(level.RunUntil(() => Object.FindObjectOfType<Game.Entities.Interactable.States.RespawnedForwardStateController>() != null, 60 * 3));
            var weed = Object.FindObjectOfType<Game.Entities.Interactable.States.RespawnedForwardStateController>();
            Assert.True(level.RunUntil(() => weed.GetComponentInChildren<SpriteRenderer>().enabled, 60 * 3));
            Assert.Equal(new Vector3(-3, -1), (Vector3) (Vector2) weed.transform.position);
            Assert.True(Blocks(level, weed.gameObject));
            // The patch's weeds sway only while it grows the next tumbleweed.
            var sway = GameObject.Find("Patch").GetComponentsInChildren<Spine.Unity.SkeletonAnimation>()[1].AnimationState;
            Assert.Equal(0f, sway.GetCurrent(0).TimeScale);
            // Clearing the weed frees the waypoint at once, the sway starts within 2 steps, and it
            // stops again once two tumbleweed controllers exist.
            Assert.True(Order(level, weed.name));
            Assert.False(Blocks(level, weed.gameObject));
            Assert.True(level.RunUntil(() => sway.GetCurrent(0).TimeScale == 1, 2));
            Assert.True(level.RunUntil(() => Object.FindObjectsOfType<Game.Entities.Interactable.States.RespawnedForwardStateController>().Length == 2, 60 * 5));
            Assert.Equal(0f, sway.GetCurrent(0).TimeScale);

            // On the sheet, beside the pile it covers.
            ((Game.Tests.Utils.TestInputManager) level.Resolve<Game.Managers.InputManager.IInputManager>()).Click(0, ice.transform.position + Vector3.right * 0.8f);
            level.RunUntil(() => false, 2);
            Assert.Null(GameObject.Find("Ice"));
            Assert.True(pile.IsInteractable());
            Assert.True(Order(level, "Pile"));
            // Map objects registered for depth sorting after the ice are still sorted once it is gone.
            var weed2 = Object.FindObjectsOfType<Game.Entities.Interactable.States.RespawnedForwardStateController>().Single(w => w != weed);
            // At y 1 the second weed should be at z -99 one step later, and that value only
            // appears if the weed's depth is still being updated.
            weed2.transform.position = new Vector3(-3, 1, 0);
            level.RunUntil(() => false, 1);
            Assert.Equal(1f - 100, weed2.transform.position.z);
        }

        [Fact]
        public void AWorkerScaredOnItsWayHome_StillBringsTheWoodItCarries()
        {
            // The pile lies down a long way from the hub (-1.5,-1): the worker comes back over the hub with the wood just as the wolf goes by.
            using var level = Playing(wayPoints =>
            {
                Hub(("Level/Den", "Den", -3, 2))(wayPoints);
                var hub = wayPoints.GetChild(1).GetComponent<WayPoint>();
                LevelHost.Point(wayPoints, -3, -1, hub);
                // Passing true to GetComponentInChildren finds the spawn state even on an inactive
                // child; its EndDropPosition is set to (0,-3,0) for this level.
                GameObject.Find("Den").GetComponentInChildren<Game.Entities.Interactable.States.EnemySpawnState>(true).ResourceDropSettings.EndDropPosition = new Vector3(0, -3, 0);
                // The pile is two waypoints below the hub: (-1.5,-4) joins the hub, and
                // (-1.5,-5.5) joins that.
                LevelHost.Point(wayPoints, -1.5f, -5.5f, LevelHost.Point(wayPoints, -1.5f, -4, hub));
                LevelHost.Place("Level/WoodPile", -1.5f, -5.5f).name = "Pile";
            });
            var log = Record(level);
            var worker = level.Resolve<Game.Managers.WorkerManager.WorkerManager>().GetAllWorkers().Single();
            var resources = level.Resolve<Game.Managers.ResourceManager.ResourceManager>();
            var wood = resources.GetResourceCount(Game.Entities.Enums.EResourceType.Wood);

            level.Tap(GameObject.Find("Pile"));
            Assert.True(level.RunUntil(() => log.Contains("Finished Pile"), 60 * 5));
            var wolf = Object.FindObjectOfType<EnemyMovingController>();
            var scared = false;
            // scared is OR-ed on every step, so one pass within 1.5 counts even if the wolf has
            // moved off by the time the worker is home.
            Assert.True(level.RunUntil(() =>
            {
                scared |= Vector2.Distance(wolf.transform.position, worker.GetGameObject().transform.position) <= 1.5f;
                return worker.GetWorkerState() == Game.Entities.Enums.EWorkerState.InBuilding;
            }, 60 * 5));
            Assert.True(scared);
            // With the 7 wood the house lacked once the only pile was gathered, which the deadlock handler handed over.
            Assert.Equal(wood + 7 + 5, resources.GetResourceCount(Game.Entities.Enums.EResourceType.Wood));
        }
    }
}
