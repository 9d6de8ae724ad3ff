/*
 * Checks that coins, stars and level results are counted, announced by signal and kept in storage
 * across a restart. Each test boots a GameHost, records the Count of the update signal where there
 * is one, changes the values through the manager, then restarts and resolves a fresh manager to
 * read back what was saved. Level results are compared by profile name and level number, keeping
 * the best value of each field.
 */
using System.Collections.Generic;
using Game.Entities.Enums;
using Game.Managers.CoinManager;
using Game.Managers.CoinManager.Signals;
using Game.Managers.LevelCompletedManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.StarManager;
using Game.Managers.StarManager.Signals;
using Game.Tests.Support;
using UnityEngine;
using Xunit;

namespace Game.Tests.Meta
{
    public class ProgressTests
    {
        [Fact]
        public void Coins_StartAtTheSettingEarnPerLevelSpendAndAreSaved()
        {
            using var game = new GameHost();
            EngineLoop.Frame();
            var coins = game.Resolve<CoinManager>();
            var shown = new List<int>();
            game.Resolve<Zenject.SignalBus>().Subscribe<CoinsUpdatedSignal>(s => shown.Add(s.Count));

            // A new profile starts with 100 coins.
            Assert.Equal(100, coins.GetCount());
            // One star earns 10 coins (100 to 110), and spending 30 leaves 80.
            coins.Increase(EStar.OneStar);
            coins.Decrease(30);
            Assert.Equal(new[] { 110, 80 }, shown);
            // HasCount is false for 81, one more than the 80 held.
            Assert.False(coins.HasCount(81));

            game.Restart();
            EngineLoop.Frame();
            Assert.Equal(80, game.Resolve<CoinManager>().GetCount());
        }

        [Fact]
        public void Stars_AreEarnedSpentQueuedForShowingAndSaved()
        {
            using var game = new GameHost();
            EngineLoop.Frame();
            var stars = game.Resolve<StarManager>();
            var shown = new List<int>();
            game.Resolve<Zenject.SignalBus>().Subscribe<StarsUpdatedSignal>(s => shown.Add(s.Count));

            stars.Increase(12);
            stars.Decrease(10);
            Assert.Equal(new[] { 12, 2 }, shown);
            // The appear queue stays at 0 until FlushAppearQueue moves the current count of 2 into
            // it.
            Assert.Equal(0, stars.GetAppearQueue());
            stars.FlushAppearQueue();
            Assert.Equal(2, stars.GetAppearQueue());

            game.Restart();
            EngineLoop.Frame();
            Assert.Equal(2, game.Resolve<StarManager>().GetCount());
            // After the restart the count reads 2 and GetMaxCount reads 10.
            Assert.Equal(10, game.Resolve<StarManager>().GetMaxCount());
        }

        [Fact]
        public void LevelResults_KeepTheBestStarsScoreAndTimePerLevelAndProfile()
        {
            using var game = new GameHost();
            var results = game.Resolve<LevelCompletedManager>();
            var completed = game.Signals<LevelCompletedSignal>();
            // Results recorded below take chapter 1 from the active storage.
            game.Resolve<ISaveManager>().GetActiveStorage().SetCurrentChapter(1);

            // Level 15 is recorded twice for Player and once for Ann, and level 16 once for
            // Player.
            results.LevelCompleted(15, 3, 400, "Player", 90f);
            results.LevelCompleted(15, 1, 500, "Player", 70f);
            results.LevelCompleted(16, 2, 100, "Player", 80f);
            results.LevelCompleted(15, 2, 50, "Ann", 60f);

            // Every call fires LevelCompletedSignal with the stars of that call, whether or not
            // they beat the best.
            Assert.Equal(new[] { 3, 1, 2, 2 }, completed.ConvertAll(c => c.Stars));
            game.Restart();
            results = game.Resolve<LevelCompletedManager>();
            LevelCompletedManager.LevelInfo best = results.GetProfileInfo("Player").ProfileData[15];
            // Each field keeps its own best: 3 stars from the first run, score 500 and the shorter
            // time of 70 from the second.
            Assert.Equal((3, 500, 70f, 1), (best.IsStar, best.Score, best.Time, best.Chapter));
            Assert.Equal(2, results.GetLevelCompletedCount("Player"));
            Assert.Equal(2, results.GetLevelCompliteToChapters("Player", 1));
            // Player's total score is the best score of each level: 500 + 100 = 600.
            Assert.Equal(600, results.GetAllProfileScore("Player"));
            Assert.Equal(2, results.IsLevelGetStar("Ann", 15));
            // Ann's results are kept apart from Player's, so level 16 stays incomplete for Ann.
            Assert.False(results.CheckCompliteLevel("Ann", 16));
        }
    }
}
