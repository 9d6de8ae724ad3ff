using System.Linq;
using Game.Entities;
using Game.Entities.Enums;
using Game.Entities.Worker;
using Game.Entities.Interactable.States;
using Game.Managers.GoalManager.Signals;
using Game.Tests.Support;
using UnityEngine;
using Xunit;
using Zenject;
using static Game.Tests.Entities.MapObjects.MapObjectLevel;
using static Game.Tests.Entities.Workers.WorkOrderTests;

namespace Game.Tests.Entities.MapObjects
{
    /// <summary>
    /// Map triggers: a map object that raises a hidden part of the map (the goal-reporting one is in GoalTriggerTests).
    /// </summary>
    public class MapTriggerTests
    {
        [Fact]
        public void APulledTrigger_RaisesItsHiddenIslandWithThePileOnIt()
        {
            using var level = new LevelHost("LevelSettings/ResourcesSettings", wayPoints =>
            {
                Hub(("Level/HeroHouse", "HeroHouse", -3, -1), ("Level/Trigger", "Trigger", -3, -2.5f), ("Level/WoodPile", "Island pile", -5, -1))(wayPoints);
                var island = new GameObject("Island").AddComponent<MapEntity>();
                island.transform.position = new Vector3(-5, -1);
                var pulled = GameObject.Find("Trigger").GetComponentInChildren<MapTriggerState>(true);
                pulled.HiddenZones = new[] {island};
                pulled.ObjectsInHiddenZone = new[] {GameObject.Find("Island pile")};
            });
            // A hero standing on the island goes out of sight with it and comes back where he stood.
            var hero = Object.FindObjectsOfType<WorkerFacade>().Single(w => w.GetWorkerType() == EWorkerType.MainHero).gameObject;
            var pulledState = GameObject.Find("Trigger").GetComponentInChildren<MapTriggerState>(true);
            pulledState.ObjectsInHiddenZone = pulledState.ObjectsInHiddenZone.Append(hero).ToArray();
            var stood = hero.transform.position;
            var behind = 0;
            level.Resolve<SignalBus>().Subscribe<GoalBehindMapSignal>(() => behind++);
            Assert.True(level.Load());
            // On PreGameplay the island and what stands on it sink out of sight.
            Assert.Equal(-51f, GameObject.Find("Island").transform.position.y);
            Assert.Null(GameObject.Find("Island pile"));
            Assert.Equal(1, behind);
            Assert.True(level.Play());

            Assert.True(Order(level, "Trigger"));
            Assert.True(level.RunUntil(() => behind == 2, 60 * 3));
            Assert.Equal(-1f, GameObject.Find("Island").transform.position.y, 3);
            var pile = GameObject.Find("Island pile");
            Assert.Equal(-1f, pile.transform.position.y, 3);
            Assert.True(hero.activeSelf);
            Assert.Equal(stood.y, hero.transform.position.y, 3);
            Assert.True(Order(level, "Island pile"));
        }
    }
}
