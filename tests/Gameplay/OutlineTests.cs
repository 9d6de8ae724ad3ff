using System.Linq;
using Game.Effects.FXOutline;
using Game.Tests.Support;
using UnityEngine;
using Xunit;

namespace Game.Tests.Gameplay
{
    public class OutlineTests
    {
        private static bool Outlined(Component target) => Object.FindObjectsOfType<FXOutline>()
            .Any(o => o.gameObject.activeInHierarchy && Vector2.Distance(o.transform.position, target.transform.position) < 0.01f);

        [Fact]
        public void AReachablePileIsOutlined_OneBehindItOnlyOnceTheWayIsCleared()
        {
            // The first pile stands on the way to the second one.
            using var level = LevelHost.Playing(build: LevelHost.SmallLevel);
            var piles = LevelHost.Piles();
            Assert.True(Outlined(piles[0]));
            Assert.False(Outlined(piles[1]));

            // Ordered, the pile loses its outline; cleared, it opens the way to the second.
            level.Tap(piles[0].gameObject);
            Assert.False(Outlined(piles[0]));
            Assert.True(level.RunUntil(() => Outlined(piles[1]), 60 * 10));
            Assert.False(Outlined(piles[0]));
        }
    }
}
