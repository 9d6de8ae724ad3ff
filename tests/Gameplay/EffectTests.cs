/*
 * Tests the visual feedback of orders in a running level. It covers the floating numbers and
 * flying wood icons when wood is gathered or spent, and the failed marker, arrow and trail when an
 * order cannot start. Floating reads the texts under the canvas's FXFloatingResources pool. The
 * other checks find effect objects in the scene and compare their x positions with those of the
 * piles and the house.
 */
using System.Linq;
using Game.Effects.FXDropResources;
using Game.Effects.FXFloatingResources;
using Game.Effects.FXTaskMarkerFailed;
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.Managers.ResourceManager;
using Game.Tests.Support;
using Game.UI.GameCanvas;
using Game.UI.ResourceDisplay;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Gameplay
{
    public class EffectTests
    {
        /// <summary>
        /// GetComponentsInChildren skips inactive children, so only the texts that are currently
        /// shown are returned.
        /// </summary>
        private static string[] Floating(Transform canvas) => canvas.Find("FXFloatingResources").GetComponentsInChildren<Text>().Select(t => t.text).ToArray();

        [Fact]
        public void GatheredWood_FliesToItsCounter_WithAFloatingPlusFive_AndAnOrdersCostFloatsUpAsMinusTen()
        {
            // GameplaySettings: 12 wood on start.
            using var level = LevelHost.Playing("LevelSettings/GameplaySettings", LevelHost.SmallLevel);
            var canvas = level.Resolve<UIGameCanvas>().transform;
            var resources = level.Resolve<ResourceManager>();
            var counter = level.Resolve<UIResourceDisplay>().GetResourceIconPosition(EResourceType.Wood);

            level.Tap(LevelHost.Piles()[0].gameObject);
            // 12 wood at start plus the pile's 5.
            Assert.True(level.RunUntil(() => resources.GetResourceCount(EResourceType.Wood) == 17, 60 * 10));
            Assert.Contains("+5", Floating(canvas));
            // Seven wood icons, 0.05 s apart, each flying half a second to the counter.
            var flights = canvas.Find("FXDroppableResources");
            FXDroppableResource[] icons = null;
            // The array of 7 is kept in icons so it can be checked after the flights end.
            Assert.True(level.RunUntil(() => (icons = flights.GetComponentsInChildren<FXDroppableResource>()).Length == 7, 60));
            Assert.True(level.RunUntil(() => flights.GetComponentsInChildren<FXDroppableResource>().Length == 0, 60));
            // The icons are read after they have left the pool's active list, so their last
            // positions must be within 0.01 of the wood counter.
            Assert.All(icons, icon => Assert.True(Vector3.Distance(counter, icon.transform.position) < 0.01f));

            level.Tap(Object.FindObjectOfType<WorkerBuilding>().gameObject);
            // 17 wood is enough, so the house order is paid and its cost floats up.
            Assert.Contains("-10", Floating(canvas));
        }

        [Fact]
        public void AnOrderThatCannotStart_GetsAFailedMarkerForASecond_AndABlockedOneAnArrowOverTheBlockerAndATrailAlongTheWay()
        {
            // The first pile stands on the way to the second one.
            using var level = LevelHost.Playing(build: LevelHost.SmallLevel);
            var canvas = level.Resolve<UIGameCanvas>().transform;
            var piles = LevelHost.Piles();
            FXTaskMarkerFailed[] Failed() => Object.FindObjectsOfType<FXTaskMarkerFailed>();

            // piles[0] stands between the worker and piles[1], so this order is blocked.
            level.Tap(piles[1].gameObject);
            var marker = Failed().Single();
            Assert.Equal(piles[1].transform.position.x, marker.transform.position.x);
            var arrow = canvas.Find("FXArrow").GetComponentsInChildren<Image>().Single();
            Assert.Equal(piles[0].transform.position.x, arrow.transform.position.x);
            var trail = Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.name.StartsWith("PathBlockedIcon")).ToArray();
            Assert.NotEmpty(trail);
            // The trail lies along the way, between x 0 and 6.
            Assert.All(trail, t => Assert.InRange(t.transform.position.x, 0f, 6f));
            // The marker goes within 60 * 2 steps, and the arrow within 60 more.
            Assert.True(level.RunUntil(() => Failed().Length == 0, 60 * 2));
            Assert.True(level.RunUntil(() => canvas.Find("FXArrow").GetComponentsInChildren<Image>().Length == 0, 60));

            // Short of wood, the house's order fails the same way.
            level.Tap(Object.FindObjectOfType<WorkerBuilding>().gameObject);
            // The order that fails for lack of wood gets its single marker at the house's x.
            Assert.Equal(Object.FindObjectOfType<WorkerBuilding>().transform.position.x, Failed().Single().transform.position.x);
        }
    }
}
