using Game.Entities.Environment;
using Game.Managers.GameManager;
using Game.Tests.Support;
using UnityEngine;
using Xunit;
using static Game.Tests.Entities.Workers.WorkOrderTests;

namespace Game.Tests.Entities.MapObjects
{
    /// <summary>Job 6, decorations: plants that sway, bubbles that rise now and then, and a pterodactyl that crosses the sky.</summary>
    public class EnvironmentTests
    {
        [Fact]
        public void Plants_SwayDuringPlayButNotWhilePaused_BubblesRiseNowAndThen_AndAPterodactylCrossesTheSky()
        {
            using var level = Playing(wayPoints =>
            {
                LevelHost.SmallLevel(wayPoints);
                LevelHost.Place("Level/Plant", -3, 1).name = "Fern plant";
                LevelHost.Place("Level/Bubbles", -4, 1).name = "Pond";
                LevelHost.Place("Level/Pterodactyl", 0, 6).name = "Pterodactyl";
            });
            var skew = GameObject.Find("Fern plant").GetComponent<SpriteRenderer>().material;
            var sway = new System.Collections.Generic.List<float>();
            level.RunUntil(() => { sway.Add(skew.GetFloat("_Skew")); return false; }, 30);
            Assert.True(sway[29] != sway[0]);
            Assert.InRange(sway[29], -2f, 2f);
            level.Resolve<GamePauseManager>().GamePaused = true;
            var still = skew.GetFloat("_Skew");
            level.RunUntil(() => false, 30);
            Assert.Equal(still, skew.GetFloat("_Skew"));
            level.Resolve<GamePauseManager>().GamePaused = false;

            Assert.True(level.RunUntil(() => GameObject.Find("Pond").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Bubbles"), 60 * 2));

            var bird = GameObject.Find("Pterodactyl").transform;
            Assert.True(level.RunUntil(() => bird.position.x < -9, 60 * 4));
            Assert.True(level.RunUntil(() => bird.position.x > 9.8f, 60 * 2));
            Assert.InRange(bird.position.y, 3f, 4f);
        }
    }
}
