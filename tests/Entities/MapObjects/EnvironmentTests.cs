using System.Linq;
using Game.Entities.Environment;
using Game.Managers.CameraManager;
using Game.Managers.GameManager;
using Game.Tests.Support;
using UnityEngine;
using Xunit;
using static Game.Tests.Entities.MapObjects.GoalTriggerTests;
using static Game.Tests.Entities.MapObjects.MapObjectLevel;
using static Game.Tests.Entities.Workers.WorkOrderTests;

namespace Game.Tests.Entities.MapObjects
{
    /// <summary>
    /// Decorations: plants that sway, bubbles that rise now and then, and a pterodactyl that crosses the sky; and the
    /// environment effects that a rung bell (its GoalProviderState) starts: a portal zone opening around it, plants reviving (a fogged one's spine tinted).
    /// </summary>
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
    
        [Fact]
        public void APortalZone_OpensAroundTheRungBell_WidensOverItsTimerButNotWhilePaused_AndIsThenGone()
        {
            using var level = BellLevel("", rung =>
            {
                LevelHost.Place("Level/PortalZone", 0, 3).name = "Portal";
                rung.Environments = new[] {GameObject.Find("Portal")};
            });
            var shader = Find<SpriteRenderer>("Portal").material;
            Assert.Equal(0, shader.GetFloat("_Width"));

            Assert.True(Order(level, "Bell"));
            Assert.True(level.RunUntil(() => shader.GetFloat("_Width") > 0, 5));
            // The opening's centre is the bell's place on screen, 0..1 (the stand-in's GetFloat reads a vector's x).
            Assert.Equal(level.Resolve<MainCamera>().GetView().WorldToScreenPoint(new Vector3(-3, -2.5f, 0)).x / Screen.width, shader.GetFloat("_Hole1"), 3);
            level.RunUntil(() => false, 60);
            // Half of the 2 s timer gone: 0.6 wide (1.2 at the end), 1.25 times as high.
            Assert.Equal(0.6f, shader.GetFloat("_Width"), 1);
            Assert.Equal(1.25f * shader.GetFloat("_Width"), shader.GetFloat("_Height"), 3);
            level.Resolve<GamePauseManager>().GamePaused = true;
            var width = shader.GetFloat("_Width");
            level.RunUntil(() => false, 90);
            Assert.Equal(width, shader.GetFloat("_Width"));
            level.Resolve<GamePauseManager>().GamePaused = false;
            Assert.True(level.RunUntil(() => GameObject.Find("Portal") == null, 65));
        }
    
        [Fact]
        public void Plants_ReviveFromTheRungBell_TheNearerFirst_LeavingTheirPetalsToFade_AndAFoggedOnesSpineIsDrawnTinted()
        {
            using var level = BellLevel("", rung =>
            {
                // 2.8 and 8.4 units from the bell: 1 s and 3 s to wait at 2.8 units a second.
                LevelHost.Place("Level/RevivingPlant", -3, 0.3f).name = "Near";
                LevelHost.Place("Level/RevivingPlant", 5.4f, -2.5f).name = "Far";
                GameObject.Find("Far").GetComponent<FogSpineMaterial>().IsFog = true;
                rung.Environments = new[] {GameObject.Find("Near"), GameObject.Find("Far")};
            });
            GameObject State(string plant, string state) => GameObject.Find(plant).transform.Find(state).gameObject;
            Assert.Equal((true, false, false), (State("Near", "Withered").activeSelf, State("Near", "Reviving").activeSelf, State("Near", "Revived").activeSelf));
            Assert.Empty(State("Near", "Reviving").GetComponent<Spine.Unity.SkeletonAnimation>().CustomMaterialOverride);
            // The fogged plant's spine draws a tinted copy of its material (the stand-in's GetFloat reads a colour's red); the shared one is untouched.
            var fog = State("Far", "Reviving").GetComponent<Spine.Unity.SkeletonAnimation>().CustomMaterialOverride.Single();
            Assert.Equal((1f, 0.5f, 0f), (fog.Value.GetFloat("_EnableFogColor"), fog.Value.GetFloat("_Color"), fog.Key.GetFloat("_EnableFogColor")));

            Assert.True(Order(level, "Bell"));
            Assert.False(level.RunUntil(() => State("Near", "Reviving").activeSelf, 50));
            Assert.True(level.RunUntil(() => State("Near", "Reviving").activeSelf, 15));
            Assert.False(State("Near", "Withered").activeSelf);
            // The reviving animation (1 s) ends in the revived state; its petals are left on the map until they fade.
            Assert.True(level.RunUntil(() => State("Near", "Revived").activeSelf, 65));
            Assert.False(State("Near", "Reviving").activeSelf);
            var petals = GameObject.Find("Petals");
            Assert.Null(petals.transform.parent);
            Assert.True(State("Far", "Withered").activeSelf);
            Assert.True(level.RunUntil(() => petals == null, 40));
            Assert.True(level.RunUntil(() => State("Far", "Reviving").activeSelf, 60));
        }
    }
}
