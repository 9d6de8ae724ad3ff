using System.Linq;
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.Managers.AudioManager;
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
    /// <summary>Buildings: the hero house, and buildings that produce step by step or drop what they make.</summary>
    public class ProducingBuildingTests
    {
        /// <summary>Taps the building's current state and runs until a worker is at work on it.</summary>
        private static void Working(LevelHost level, StateController building)
        {
            level.Tap(building.GetCurrentState().GetGameObject());
            var task = level.Resolve<TaskManager>().GetTaskForTarget(building);
            Assert.True(level.RunUntil(() => task.GetStatus() == ETaskStatus.Running, 60 * 5));
            level.RunUntil(() => false, 2);
        }

        [Fact]
        public void AHeroHouse_SendsEachHeroOut_EvenToAnInsideSlot_AndAHeroComingHomeLeavesAgain()
        {
            using var level = Playing(Hub("Level/HeroHouse", ("Level/WorkerHouse", "WorkerHouse", -3, -1)));
            var house = Object.FindObjectOfType<HeroBuilding>();
            var workers = level.Resolve<WorkerManager>();
            var hero = workers.GetAllWorkers().Single(w => w.GetWorkerType() == EWorkerType.MainHero);
            Assert.Equal(("Hero0", EWorkerState.Free), (hero.GetGameObject().name, hero.GetWorkerState()));

            // The upgrade asks for a hero, the house playing its building animation while he works; the new hero enters and
            // leaves at once, and so does the first one back home (freed once the work is done and once more at the door).
            level.Resolve<ResourceManager>().Push(Stack(EResourceType.Wood, 10));
            var freed = 0;
            level.Resolve<SignalBus>().Subscribe<WorkerFreeSignal>(s => freed += s.Worker == hero ? 1 : 0);
            var look = house.transform.Find("House").GetComponent<SkeletonAnimation>();
            Assert.Equal("idle", look.AnimationName);
            Working(level, house);
            Assert.Equal("build", look.AnimationName);
            Assert.True(level.RunUntil(() => level.Resolve<TaskManager>().GetTaskForTarget(house) == null, 60 * 5));
            var created = workers.GetAllWorkers().Single(w => w.GetGameObject().name == "Hero1");
            Assert.Equal((EWorkerType.MainHero, EWorkerState.Free), (created.GetWorkerType(), created.GetWorkerState()));
            Assert.True(level.RunUntil(() => freed == 2, 60 * 5));
            Assert.All(new[] {hero, created}, w => Assert.Contains(w.GetGameObject().GetComponentsInChildren<SpriteRenderer>(), r => r.enabled));
            Assert.Equal(0, house.WorkerInBuildingCount());
        }

        [Fact]
        public void ABakeryBuiltByAWorker_GivesBreadOnOpening_AndStaysOpenForAWorkerWhoCarriesBreadHome_ItsOvenPlayingOnlyWhileHeWorks()
        {
            using var level = Playing(Hub(("Level/Bakery", "Bakery", -3, -1)));
            var bakery = Find<ResourceBuildingWithWorker>("Bakery");
            var oven = bakery.transform.Find("Oven").GetComponent<SkeletonAnimation>();
            var (food, wood) = (Count(level, EResourceType.Food), Count(level, EResourceType.Wood));

            Assert.True(Order(level, "Bakery"));
            Assert.Equal((1, food + 2, wood - 2), (bakery.GetCurrentStateIndex(), Count(level, EResourceType.Food), Count(level, EResourceType.Wood)));
            Assert.True(bakery.IsInteractable());
            Assert.Equal(0f, oven.AnimationState.GetCurrent(0).TimeScale);

            Working(level, bakery);
            Assert.Equal((2f, "bake"), (oven.AnimationState.GetCurrent(0).TimeScale, oven.AnimationName));
            Assert.True(level.RunUntil(() => Count(level, EResourceType.Food) == food + 4, 60 * 5));
            Assert.Equal((1, 0f), (bakery.GetCurrentStateIndex(), oven.AnimationState.GetCurrent(0).TimeScale));
            Assert.True(bakery.IsInteractable());
        }

        [Fact]
        public void AMine_DropsOreAtItsFoundation_AndOnceAWorkerHasCarriedItOff_FillsTheFoundationForItsTimeBeforeTheNext()
        {
            using var level = Playing(Hub(("Level/Mine", "Mine", -3, -1), ("Level/Foundation", "Foundation", -3, -2.5f)));
            var frames = GameObject.Find("Foundation").transform.Cast<Transform>().ToArray();
            Assert.All(frames, f => Assert.False(f.gameObject.activeSelf));

            // Once built, the mine drops its first ore at once, on its foundation, and shows the foundation's first frame.
            Assert.True(Order(level, "Mine"));
            Assert.True(level.RunUntil(() => Object.FindObjectOfType<DroppableResource>() != null, 2));
            var ore = Object.FindObjectOfType<DroppableResource>();
            Assert.Equal(new Vector2(-3, -2.5f), (Vector2) ore.transform.position);
            Assert.True(frames[0].gameObject.activeSelf);
            // The ore's glint starts at a random point of its loop (a frame on, not one frame in); the shaft's wheel turns
            // only after its delay of 0.5 s and a little more.
            var glint = ore.GetComponentInChildren<SkeletonAnimation>().AnimationState.GetCurrent(0);
            var wheel = GameObject.Find("Mine").GetComponentInChildren<SkeletonAnimation>().AnimationState.GetCurrent(0);
            level.RunUntil(() => false, 1);
            Assert.NotEqual(Time.deltaTime, glint.TrackTime);
            level.RunUntil(() => false, 25);
            Assert.Equal(0f, wheel.TrackTime);
            Assert.True(level.RunUntil(() => wheel.TrackTime > 0, 20));

            var gold = Count(level, EResourceType.Gold);
            Assert.True(Order(level, "GoldOre(Clone)"));
            Assert.True(level.RunUntil(() => Count(level, EResourceType.Gold) == gold + 2, 60 * 5));
            Assert.True(ore == null);
            // The foundation shows a frame per third of the 3 s, and the next ore drops as it fills.
            Assert.True(level.RunUntil(() => frames[1].gameObject.activeSelf, 60 * 2));
            Assert.True(level.RunUntil(() => frames[2].gameObject.activeSelf, 60));
            Assert.Null(Object.FindObjectOfType<DroppableResource>());
            Assert.True(level.RunUntil(() => Object.FindObjectOfType<DroppableResource>() != null, 62));
        }

        [Fact]
        public void AWell_HopsAndSoundsAsItsPitIsDug_ThenStaysForWorkersWhoDrawWater_SwingingNowAndThen()
        {
            using var level = Playing(Hub(("Level/Well", "Well", -3, -1)));
            var well = Find<UpperStateController>("Well");
            var pit = well.transform.Find("Pit");
            var water = well.transform.Find("Water").GetComponent<SkeletonAnimation>();
            var y = pit.position.y;

            // The pit hops on its order though it has a skeleton, and its sound is heard twice: for the work done and as it is left.
            level.Tap(pit.gameObject);
            Assert.True(level.RunUntil(() => pit.position.y > y + 0.2f, 10));
            Assert.True(level.RunUntil(() => level.Resolve<TaskManager>().GetTaskForTarget(well) == null, 60 * 5));
            Assert.Equal(2, Object.FindObjectsOfType<PlayableAudio>().Count(p => p.GetComponentInChildren<AudioSource>() is {isPlaying: true} source && source.clip.name == "dug"));
            Assert.Equal((1, "idle"), (well.GetCurrentStateIndex(), water.AnimationName));
            Assert.True(level.RunUntil(() => water.AnimationName == "swing", 60 * 2 + 5));
            Assert.True(level.RunUntil(() => water.AnimationName == "idle", 60 + 5));

            // Each draw brings water home, and the well stays as it is.
            var food = Count(level, EResourceType.Food);
            Working(level, well);
            Assert.Equal("draw", water.AnimationName);
            Assert.True(level.RunUntil(() => Count(level, EResourceType.Food) == food + 2, 60 * 5));
            Assert.NotEqual("draw", water.AnimationName);
            Assert.True(Order(level, "Well"));
            Assert.True(level.RunUntil(() => Count(level, EResourceType.Food) == food + 4, 60 * 5));
            Assert.Equal((1, true), (well.GetCurrentStateIndex(), well.IsInteractable()));
        }
    }
}
