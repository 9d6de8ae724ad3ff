using System.Linq;
using Facebook.Unity;
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.Managers.GameManager;
using Game.Managers.ResourceManager;
using Game.Systems.AnalyticsSystem;
using Game.Tests.Support;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

namespace Game.Tests.Sdk
{
    /// <summary>The level scene's analytics context (AnalyticsLevelContextInstaller in GameSceneContext) and its quit handlers.</summary>
    public class LevelAnalyticsTests
    {
        [Fact]
        public void LevelLeftByClosingTheAppOrForTheMenu_IsReportedWithItsProgress()
        {
            // ResourcesSettings: 3 wood on start; the worker house's next worker costs 10 of the 30 wood its states cost.
            using var level = LevelHost.Playing("LevelSettings/ResourcesSettings", LevelHost.SmallLevel);
            var resources = level.Resolve<ResourceManager>();
            var piles = LevelHost.Piles();
            level.Tap(piles[0].gameObject);
            Assert.True(level.RunUntil(() => resources.GetResourceCount(EResourceType.Wood) == 8, 60 * 10));
            level.Tap(piles[1].gameObject);
            // With the 2 wood the deadlock handler hands over once the last pile is gathered.
            Assert.True(level.RunUntil(() => resources.GetResourceCount(EResourceType.Wood) == 15, 60 * 10));
            level.Tap(Object.FindObjectOfType<WorkerBuilding>().gameObject);
            Assert.Equal(5, resources.GetResourceCount(EResourceType.Wood));

            EngineLoop.ApplicationPause(true);
            EngineLoop.ApplicationPause(false);
            level.ChangeState(GameState.Menu);

            Assert.Equal(1, AnalyticsEvent.StandInEvents.Single(e => e.Name == "level_start").Data["level_number"]);
            var quits = AnalyticsEvent.StandInEvents.Where(e => e.Name == "level_quit").Select(e => e.Data).ToArray();
            Assert.Equal(new object[] {ELevelQuitReason.CloseApp, ELevelQuitReason.QuitToMenu}, quits.Select(q => q["reason"]));
            // 10 of 30 spent gives 34 (rounded up), weighed 70 %: 24.
            Assert.All(quits, q => Assert.Equal((1, 24), ((int) q["level_number"], (int) q["closeness"])));
            Assert.Equal(2, FB.StandInAppEvents.Count(e => e.Name == "level_quit"));
        }
    }
}
