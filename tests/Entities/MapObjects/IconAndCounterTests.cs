using System.Linq;
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BonusManager.Signals;
using Game.Managers.ResourceManager;
using Game.Managers.WorkerManager;
using Game.Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;
using static Game.Tests.Entities.MapObjects.MapObjectLevel;
using static Game.Tests.Entities.Workers.WorkOrderTests;

namespace Game.Tests.Entities.MapObjects
{
    /// <summary>Icons and counters on the map: a house's worker icons and figures, a building's build icon, a trader's count.</summary>
    public class IconAndCounterTests
    {
        private static bool Active(string path) => GameObject.Find(path.Split('/')[0]).transform.Find(path.Substring(path.IndexOf('/') + 1)).gameObject.activeSelf;

        [Fact]
        public void AHousesIcons_ShowItsWorkersFreeOrOut_AndItsFiguresThoseInside_ABuildingsIconShowsWhetherItCanBeBuilt_AndATraderCountsDown()
        {
            using var level = Playing(WithTwoWorkers(wayPoints =>
            {
                Hub("Level/Barracks", ("Level/Farm", "Farm", -3f, -1f), ("Level/Trader", "Trader", -3f, -2.5f), ("Level/WoodPile", "Pile", -1.5f, -2.5f))(wayPoints);
                Object.FindObjectOfType<WorkerBuilding>().name = "Barracks";
            }), LevelHost.Level1);
            var workers = level.Resolve<WorkerManager>().GetAllWorkers();
            // The figures follow the house's current state (the counter is moved under it).
            int Figures() => Object.FindObjectOfType<Game.Entities.Interactable.Components.WorkerCounter>().GetComponentsInChildren<Spine.Unity.SkeletonAnimation>(true).Count(s => s.gameObject.activeSelf);
            // A worker's icon is lit while it is in the house and dimmed while it is out.
            int Lit() => Enumerable.Range(0, 2).Count(i => Active("Barracks/Icons/Icon" + (i == 0 ? "" : "2") + "/Free"));
            int Home() => workers.Count(w => w.GetWorkerState() == EWorkerState.InBuilding);
            // One start slot is inside the house, the other outside.
            Assert.Equal((1, 1, 1), (Home(), Lit(), Figures()));

            level.Tap(GameObject.Find("Pile"));
            Assert.True(level.RunUntil(() => workers.Any(w => w.GetWorkerState() == EWorkerState.Busy), 60 * 3));
            Assert.Equal((Home(), Home()), (Lit(), Figures()));
            Assert.True(level.RunUntil(() => workers.All(w => w.GetWorkerState() != EWorkerState.Busy) && Home() >= 1, 60 * 10));
            Assert.Equal((Home(), Home()), (Lit(), Figures()));

            // The farm's site: a plain build icon with the 2 wood in stock, a crossed one without, none while building or when built.
            Assert.Equal((true, false), (Active("Farm/Icon/PossibleBuild"), Active("Farm/Icon/UnpossibleBuild")));
            var wood = level.Resolve<ResourceManager>().GetResourceCount(EResourceType.Wood);
            level.Resolve<ResourceManager>().Pop(Stack(EResourceType.Wood, wood));
            Assert.Equal((false, true), (Active("Farm/Icon/PossibleBuild"), Active("Farm/Icon/UnpossibleBuild")));
            level.Resolve<ResourceManager>().Push(Stack(EResourceType.Wood, 2));
            Assert.Equal((true, false), (Active("Farm/Icon/PossibleBuild"), Active("Farm/Icon/UnpossibleBuild")));
            // While the hammer bonus is armed the build icon steps aside, and it comes back when the bonus is cancelled.
            level.Resolve<SignalBus>().Fire(new StartBonusSignal {BonusType = BonusType.MultifunctionalHammer});
            Assert.False(Active("Farm/Icon/PossibleBuild"));
            level.Resolve<SignalBus>().Fire(new CancelBonusSignal {BonusType = BonusType.MultifunctionalHammer});
            Assert.True(Active("Farm/Icon/PossibleBuild"));
            level.Tap(GameObject.Find("Farm"));
            Assert.False(Active("Farm/Icon/PossibleBuild"));
            Assert.True(level.RunUntil(() => Find<ResourceBuilding>("Farm").GetCurrentStateIndex() == 1, 60 * 5));
            Assert.False(Active("Farm/Icon/PossibleBuild") || Active("Farm/Icon/UnpossibleBuild") || Active("Farm/Icon/PossibleUpdate"));

            var count = GameObject.Find("Trader").GetComponentInChildren<Text>();
            Assert.Equal("2", count.text);
            level.Resolve<ResourceManager>().Push(Stack(EResourceType.Food, 4));
            Assert.True(Order(level, "Trader"));
            Assert.Equal("1", count.text);
            Assert.True(Order(level, "Trader"));
            Assert.False(GameObject.Find("Trader").GetComponentInChildren<Canvas>().enabled);
            Assert.True(GameObject.Find("Trader").transform.Find("Counter/Done").GetComponent<SpriteRenderer>().enabled);
        }
    }
}
