using System.Linq;
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.Managers.ResourceManager;
using Game.Managers.TaskManager;
using Game.Managers.WorkerManager;
using Game.Managers.WorkerManager.Signals;
using Game.Tests.Support;
using Spine.Unity;
using UnityEngine;
using Xunit;
using Zenject;
using static Game.Tests.Entities.MapObjects.MapObjectLevel;
using static Game.Tests.Entities.Workers.WorkOrderTests;

namespace Game.Tests.Entities.MapObjects
{
    /// <summary>Job 6, buildings: the hero house, and buildings that produce step by step or drop what they make.</summary>
    public class ProducingBuildingTests
    {
        [Fact]
        public void AHeroHouse_SendsEachHeroOut_EvenToAnInsideSlot_AndAHeroComingHomeLeavesAgain()
        {
            using var level = Playing(Hub("Level/HeroHouse", ("Level/WorkerHouse", "WorkerHouse", -3, -1)));
            var house = Object.FindObjectOfType<HeroBuilding>();
            var workers = level.Resolve<WorkerManager>();
            var hero = workers.GetAllWorkers().Single(w => w.GetWorkerType() == EWorkerType.MainHero);
            Assert.Equal(("Hero0", EWorkerState.Free), (hero.GetGameObject().name, hero.GetWorkerState()));

            // The upgrade asks for a hero; the new hero enters and leaves at once, and so does the first one back home
            // (freed once the work is done and once more at the door).
            level.Resolve<ResourceManager>().Push(Stack(EResourceType.Wood, 10));
            var freed = 0;
            level.Resolve<SignalBus>().Subscribe<WorkerFreeSignal>(s => freed += s.Worker == hero ? 1 : 0);
            Assert.True(Order(level, "HeroHouse(Clone)"));
            var created = workers.GetAllWorkers().Single(w => w.GetGameObject().name == "Hero1");
            Assert.Equal((EWorkerType.MainHero, EWorkerState.Free), (created.GetWorkerType(), created.GetWorkerState()));
            Assert.True(level.RunUntil(() => freed == 2, 60 * 5));
            Assert.All(new[] {hero, created}, w => Assert.Contains(w.GetGameObject().GetComponentsInChildren<SpriteRenderer>(), r => r.enabled));
            Assert.Equal(0, house.WorkerInBuildingCount());
        }

        [Fact]
        public void ABakeryBuiltByAWorker_BakesOnItsOwn_AndStaysOpenForAWorkerWhoCarriesBreadHome_ItsOvenPlayingOnlyWhileHeWorks()
        {
            using var level = Playing(Hub(("Level/Bakery", "Bakery", -3, -1)));
            var bakery = Find<ResourceBuildingWithWorker>("Bakery");
            var oven = bakery.transform.Find("Oven").GetComponent<SkeletonAnimation>();
            var (food, wood) = (Count(level, EResourceType.Food), Count(level, EResourceType.Wood));

            Assert.True(Order(level, "Bakery"));
            Assert.Equal((1, food + 2, wood - 2), (bakery.GetCurrentStateIndex(), Count(level, EResourceType.Food), Count(level, EResourceType.Wood)));
            Assert.True(bakery.IsInteractable());
            Assert.Equal(0f, oven.AnimationState.GetCurrent(0).TimeScale);

            level.Tap(GameObject.Find("Bakery"));
            var task = level.Resolve<TaskManager>().GetTaskForTarget(bakery);
            Assert.True(level.RunUntil(() => task.GetStatus() == ETaskStatus.Running, 60 * 5));
            level.RunUntil(() => false, 2);
            Assert.Equal((2f, "bake"), (oven.AnimationState.GetCurrent(0).TimeScale, oven.AnimationName));
            Assert.True(level.RunUntil(() => Count(level, EResourceType.Food) == food + 4, 60 * 5));
            Assert.Equal((1, 0f), (bakery.GetCurrentStateIndex(), oven.AnimationState.GetCurrent(0).TimeScale));
            Assert.True(bakery.IsInteractable());
        }
    }
}
