/*
 * Checks when the rate prompt appears: finishing level 4 does not open RateWindow, finishing level
 * 5 does, and after the player rates the prompt does not appear again, even after a restart. Each
 * wait allows 60 frames.
 */
using Game.Managers.LevelCompletedManager;
using Game.Managers.RateManager;
using Game.Tests.Support;
using Game.UI.Windows.RateWindow;
using UnityEngine;
using Xunit;

namespace Game.Tests.Meta
{
    public class RateTests
    {
        [Fact]
        public void ThePrompt_OpensAfterARateLevel_UntilThePlayerRates()
        {
            using var game = new GameHost();
            EngineLoop.Frame();
            var results = game.Resolve<LevelCompletedManager>();

            results.LevelCompleted(4, 3, 100, "Player", 60);
            Assert.False(game.RunUntil(() => game.IsShown<RateWindow>(), 60));
            results.LevelCompleted(5, 3, 100, "Player", 60);
            Assert.True(game.RunUntil(() => game.IsShown<RateWindow>(), 60));

            game.Click<RateWindow>("Rate");
            // Rating from the window is recorded in RateManager and survives the restart below.
            Assert.True(game.Resolve<RateManager>().IsRated());
            game.Restart();
            EngineLoop.Frame();
            game.Resolve<LevelCompletedManager>().LevelCompleted(15, 3, 100, "Player", 60);
            // Level 15 would otherwise open the prompt, but the stored rating stops it.
            Assert.False(game.RunUntil(() => game.IsShown<RateWindow>(), 60));
        }
    }
}
