/*
 * Builds playing levels with buildings around the hub, gives them orders and advances frames, then
 * checks what the buildings did to workers, resource stocks, way points and their own shown state.
 * Each test sets up its map through Playing and Hub, which place named prefabs at the given
 * coordinates. Order then gives an order to a named object and reports whether it was carried out.
 * RunUntil advances frames until its condition holds or its frame budget runs out, and returns
 * which. Count reads the stock of one resource type and Find fetches a component by object name.
 */
using System.Linq;
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager;
using Game.Tests.Support;
using Spine.Unity;
using UnityEngine;
using Xunit;
using static Game.Tests.Entities.MapObjects.MapObjectLevel;
using static Game.Tests.Entities.Workers.WorkOrderTests;

namespace Game.Tests.Entities.MapObjects
{
    /// <summary>Buildings: houses that give workers, and buildings that produce, store or trade resources.</summary>
    public class BuildingTests
    {
        [Fact]
        public void AnUpgradedHouse_GivesAWorkerOutside_AFarmGrowsFoodOnceBuilt_AndAWorkshopMakesGoldWhileAWorkerIsInside()
        {
            using var level = Playing(Hub(("Level/Farm", "Farm", -3, -1), ("Level/Workshop", "Workshop", -3, -2.5f)));
            // Wood is stocked before any order, and food is later read against values captured
            // mid-test, while gold is compared as an absolute amount.
            level.Resolve<ResourceManager>().Push(Stack(EResourceType.Wood, 11));
            var house = Object.FindObjectOfType<WorkerBuilding>();
            var workers = level.Resolve<WorkerManager>();

            // The house is looked up as "WorkerHouse(Clone)", the name Unity gives an instantiated
            // prefab; the upgrade must bring a second worker, "Worker1", within 60 frames.
            Assert.True(Order(level, "WorkerHouse(Clone)"));
            Assert.True(level.RunUntil(() => workers.GetAllWorkers().Length == 2, 60));
            var second = workers.GetAllWorkers().Single(w => w.GetGameObject().name == "Worker1");
            // The second start slot is outside: the new worker stands there, seen, and is not counted in the house.
            Assert.Equal(EWorkerState.Free, second.GetWorkerState());
            Assert.Contains(second.GetGameObject().GetComponentsInChildren<SpriteRenderer>(), r => r.enabled);
            // The first worker must walk into the house, which shows up as an in-building count of
            // 1.
            Assert.True(level.RunUntil(() => workers.GetAllWorkers()[0].GetWorkerState() == EWorkerState.InBuilding, 60 * 5));
            Assert.Equal(1, house.WorkerInBuildingCount());

            // The farm order moves it to state 1 and adds 3 food at once. Another 3 follow within
            // 121 frames: for example, from 10 food it goes to 13, then 16. After that the farm no
            // longer takes orders.
            var food = Count(level, EResourceType.Food);
            Assert.True(Order(level, "Farm"));
            Assert.Equal((1, food + 3), (Find<ResourceBuilding>("Farm").GetCurrentStateIndex(), Count(level, EResourceType.Food)));
            Assert.True(level.RunUntil(() => Count(level, EResourceType.Food) == food + 6, 121));
            Assert.False(Find<ResourceBuilding>("Farm").IsInteractable());

            Assert.True(Order(level, "Workshop"));
            // Tapping the ordered workshop must leave its task at WaitingCancel with the worker
            // inside and every sprite of that worker hidden.
            level.Tap(GameObject.Find("Workshop"));
            Assert.True(level.RunUntil(() => level.Resolve<TaskManager>().GetTaskForTarget(Find<ProducingBuilding>("Workshop"))?.GetStatus() == ETaskStatus.WaitingCancel, 60 * 5));
            // The cast makes this comparison use UnityEngine.Object equality against the workshop
            // component.
            var inside = workers.GetAllWorkers().Single(w => (Object) w.GetCurrentTask()?.GetTarget() == Find<ProducingBuilding>("Workshop"));
            Assert.DoesNotContain(inside.GetGameObject().GetComponentsInChildren<SpriteRenderer>(), r => r.enabled);
            Assert.True(level.RunUntil(() => Count(level, EResourceType.Gold) == 2, 60 * 5));
            // The second tap sends the worker back into the house. The three further seconds of
            // frames then prove that gold stays at 2 once nobody works inside.
            level.Tap(GameObject.Find("Workshop"));
            Assert.True(level.RunUntil(() => inside.GetWorkerState() == EWorkerState.InBuilding, 60 * 5));
            // A condition that never holds just runs the full budget of frames.
            level.RunUntil(() => false, 60 * 3);
            Assert.Equal(2, Count(level, EResourceType.Gold));
        }

        [Fact]
        public void AHouseUpgradedPastItsStartSlots_SendsItsNewWorkerOut()
        {
            // This house type has one start slot, so the worker from its upgrade to state 2 counts
            // toward the house's two workers but not toward those inside.
            using var level = Playing(Hub(("Level/DroppableWorkerHouse", "OneSlotHouse", -3, -1)));
            level.Resolve<ResourceManager>().Push(Stack(EResourceType.Wood, 11));
            var house = Find<WorkerBuilding>("OneSlotHouse");

            Assert.True(Order(level, "OneSlotHouse"));
            Assert.Equal((2, 2, 0), (house.GetCurrentStateIndex(), house.WorkerCount(), house.WorkerInBuildingCount()));
        }

        [Fact]
        public void ATraderPlacedWithNoTradesLeft_ShowsItsDoneSignAndNoCount()
        {
            using var level = Playing(wayPoints =>
            {
                Hub(("Level/Trader", "Trader", -3, -1))(wayPoints);
                // The count is set inside the setup callback, before the level starts, so the
                // trader starts out with no trades.
                Find<TraderStateController>("Trader").CountTrading = 0;
            });
            var counter = GameObject.Find("Trader").transform.Find("Counter");

            // The tuple reads Sign hidden, Done shown and the count canvas off; passing true lets
            // GetComponentInChildren also find an inactive canvas.
            Assert.Equal((false, true, false), (counter.Find("Sign").GetComponent<SpriteRenderer>().enabled,
                counter.Find("Done").GetComponent<SpriteRenderer>().enabled, counter.GetComponentInChildren<Canvas>(true).enabled));
        }

        [Fact]
        public void CratesAreEmptiedOneLoadAtATime_ATraderTradesItsCount_AndATreeDropsApplesToTap()
        {
            using var level = Playing(Hub(("Level/Crates", "Crates", -3, -1), ("Level/Trader", "Trader", -3, -2.5f), ("Level/AppleTree", "Tree", -1.5f, -2.5f)));
            var crates = Find<StorageStateController>("Crates");
            // The background sprite is left out, so only the load markers are counted: 3 at the
            // start, 2 after the first order and 0 after the third.
            var shown = crates.transform.Find("Counter").GetComponentsInChildren<SpriteRenderer>().Where(r => r.name != "background");
            Assert.Equal(3, shown.Count(r => r.enabled));

            var wood = Count(level, EResourceType.Wood);
            Assert.True(Order(level, "Crates"));
            Assert.Equal((0, 2), (crates.GetCurrentStateIndex(), shown.Count(r => r.enabled)));
            Assert.True(Order(level, "Crates"));
            Assert.Equal(1, crates.GetCurrentStateIndex());
            Assert.True(Order(level, "Crates"));
            Assert.Equal((2, 0), (crates.GetCurrentStateIndex(), shown.Count(r => r.enabled)));
            // The three loads add 3 wood in all within the budget, after which the crates take no
            // more orders.
            Assert.True(level.RunUntil(() => Count(level, EResourceType.Wood) == wood + 3, 60 * 3));
            Assert.False(crates.IsInteractable());

            level.Resolve<ResourceManager>().Push(Stack(EResourceType.Food, 10));
            var trader = Find<TraderStateController>("Trader");
            // With 10 food stocked, two trades give 2 gold and use up the count. The trader's way
            // point is then gone from the path graph.
            Assert.True(Order(level, "Trader"));
            Assert.True(Order(level, "Trader"));
            Assert.True(level.RunUntil(() => Count(level, EResourceType.Gold) == 2, 60 * 3));
            Assert.Equal(0, trader.CountTrading);
            Assert.Null(level.Resolve<Game.Managers.PathFinding.Interfaces.IPathGraph>().GetWayPoint(trader.gameObject));

            // An apple falls beside the tree every 2 s of play while none lies there; a tap picks it up. The tree is shown
            // still while an apple lies there, and growing the next one over those 2 s.
            var food = Count(level, EResourceType.Food);
            Assert.True(level.RunUntil(() => Object.FindObjectOfType<ResourceTap>() != null, 60 * 3));
            var apple = Object.FindObjectOfType<ResourceTap>();
            var tree = GameObject.Find("Tree").transform.Find("Tree");
            var (growing, bare) = (tree.Find("Growing").GetComponent<SkeletonAnimation>(), tree.Find("Bare").GetComponent<SpriteRenderer>());
            Assert.Equal((false, true), (growing.gameObject.activeSelf, bare.enabled));
            level.RunUntil(() => false, 30);
            // After 30 more frames the apple lies 0.8 right of and 0.8 below the tree's position
            // at (-1.5, -2.5).
            Assert.True(Vector2.Distance(new Vector2(-1.5f + 0.8f, -2.5f - 0.8f), apple.transform.position) < 0.01f);
            level.Tap(apple.gameObject);
            Assert.Equal(food + 2, Count(level, EResourceType.Food));
            level.RunUntil(() => false, 1);
            // One frame after the tap, the apple compares equal to null, which Unity's equality
            // does for a destroyed object.
            Assert.True(apple == null);
            Assert.Equal((true, false, 0.5f), (growing.gameObject.activeSelf, bare.enabled, growing.AnimationState.GetCurrent(0).TimeScale));
            // A hammer on an apple doubles that apple only.
            Assert.True(level.RunUntil(() => Object.FindObjectOfType<ResourceTap>() != null, 60 * 3));
            Assert.Equal((false, true), (growing.gameObject.activeSelf, bare.enabled));
            // The hammer turns this apple's 2 food into 4, from food + 2 to food + 6; the next
            // apple, tapped plainly, adds only 2, making food + 8.
            Object.FindObjectOfType<ResourceTap>().ApplyHammerBonus(2);
            Assert.Equal(food + 6, Count(level, EResourceType.Food));
            level.RunUntil(() => false, 1);
            Assert.True(level.RunUntil(() => Object.FindObjectOfType<ResourceTap>() != null, 60 * 3));
            level.RunUntil(() => false, 30);
            level.Tap(Object.FindObjectOfType<ResourceTap>().gameObject);
            Assert.Equal(food + 8, Count(level, EResourceType.Food));
        }

        [Fact]
        public void ARaft_PushedByAWorker_MovesFromOneOfItsWayPointsToTheOther_AndBack()
        {
            // Both way points are assigned inside the setup callback so the assertions can read
            // them afterwards.
            Game.Managers.PathFinding.WayPoint near = null, far = null;
            using var level = Playing(wayPoints =>
            {
                Hub()(wayPoints);
                var hub = wayPoints.GetChild(1).GetComponent<Game.Managers.PathFinding.WayPoint>();
                // Both points link to the hub, which is the second child of the way-point root.
                // The raft's Across child is moved onto the far point, and both points list the
                // raft as connected.
                near = LevelHost.Point(wayPoints, -3, -1, hub);
                far = LevelHost.Point(wayPoints, -3, -2.5f, hub);
                var raft = LevelHost.Place("Level/Raft", -3, -1);
                raft.name = "Raft";
                raft.transform.Find("Across").position = far.transform.position;
                near.ConnectedGameObjects = far.ConnectedGameObjects = new[] {raft};
            });
            var raft = Find<SwitchingBuilding>("Raft");
            // The raft starts counted only at the near point. Each order flips its state and moves
            // it to the other point.
            Assert.Equal((1, 0), (near.GetGameObjectsCount(), far.GetGameObjectsCount()));
            Assert.True(Order(level, "Raft"));
            Assert.Equal(1, raft.GetCurrentStateIndex());
            Assert.Equal((0, 1), (near.GetGameObjectsCount(), far.GetGameObjectsCount()));
            Assert.True(Order(level, "Raft"));
            Assert.Equal(0, raft.GetCurrentStateIndex());
            Assert.Equal((1, 0), (near.GetGameObjectsCount(), far.GetGameObjectsCount()));
        }

        [Fact]
        public void AKilnFiredByAWorker_BurnsForItsTime_AndIsReadyToFireAgain()
        {
            using var level = Playing(Hub(("Level/Kiln", "Kiln", -3, -1)));
            var kiln = Find<SelectStateController>("Kiln");
            var bars = 0;
            // Counts producing-bar starts, which lets the test check that firing the kiln raises
            // exactly one.
            level.Resolve<Zenject.SignalBus>().Subscribe<Game.UI.ProducingBar.Signals.ProducingStartSignal>(() => bars++);

            Assert.True(Order(level, "Kiln"));
            Assert.Equal((1, 1), (kiln.GetCurrentStateIndex(), bars));
            Assert.False(kiln.IsInteractable());
            // The budget allows two seconds' worth of frames plus 2 for the kiln to burn out and
            // return to state 0, where it takes orders again.
            Assert.True(level.RunUntil(() => kiln.GetCurrentStateIndex() == 0, 60 * 2 + 2));
            Assert.True(kiln.IsInteractable());
            Assert.True(Order(level, "Kiln"));
            Assert.Equal(1, kiln.GetCurrentStateIndex());
        }
    }
}
