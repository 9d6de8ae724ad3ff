/*
 * Checks the life counter across game-over, restarts and time spent away. Each test boots a
 * GameHost, drives game states directly, and reads LifesManager and its LifesChangedSignal counts.
 * Time.timeScale is raised so that the 30-minute restore interval passes within the test's frame
 * budget. The last test goes through the map scene and the fail, restart and no-life windows to
 * check where play is blocked and how it is unblocked again.
 */
using System.Collections.Generic;
using Game.Managers.CoinManager;
using Game.Managers.GameManager;
using Game.Managers.LifesManager;
using Game.Managers.LifesManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Tests.Menu;
using Game.Tests.Support;
using Game.UI.Windows;
using Game.UI.Windows.BuyLifeWindow;
using Game.UI.Windows.FailWindow;
using Game.UI.Windows.RestartWindow;
using Player;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests.Meta
{
    public class LivesTests
    {
        /// <summary>
        /// The restore interval in seconds: 30 * 60 = 1800, the value CurrentLastTime is expected
        /// to start from after a life is lost.
        /// </summary>
        private const float Interval = 30 * 60;

        /// <summary>
        /// Boots a game and optionally records every count carried by LifesChangedSignal; the
        /// caller owns the host and disposes it.
        /// </summary>
        private static GameHost Boot(List<int> shown = null)
        {
            var game = new GameHost();
            // The subscription is made before the first frame, so the count announced at start (5
            // on a new profile) is recorded too.
            if (shown != null) game.Resolve<SignalBus>().Subscribe<LifesChangedSignal>(s => shown.Add(s.Count));
            // One frame lets the managers finish starting before the test reads them.
            EngineLoop.Frame();
            return game;
        }

        [Fact]
        public void FailingALevel_CostsALifeThatComesBackAfterTheInterval()
        {
            var shown = new List<int>();
            using GameHost game = Boot(shown);
            var lives = game.Resolve<LifesManager>();
            Assert.True(lives.IsFull);

            game.ChangeState(GameState.GameOver);

            // A game-over takes one of the five lives and starts the countdown at the full
            // interval.
            Assert.Equal(4, lives.CurrentLifesCount);
            Assert.Equal(Interval, lives.CurrentLastTime);
            // Speeds up game time a hundredfold so that the 1800-second countdown can end within
            // the 1200-frame limit below.
            Time.timeScale = 100;
            Assert.True(game.RunUntil(() => lives.IsFull, 1200));
            Assert.Equal(5, lives.CurrentLifesCount);
            // A CurrentLastTime of -1 means no countdown is running once lives are full.
            Assert.Equal(-1, lives.CurrentLastTime);
            // The sequence is the start count, the loss and the restore.
            Assert.Equal(new[] { 5, 4, 5 }, shown);
        }

        [Fact]
        public void TimeAway_RestoresWholeIntervals_AndALevelLeftUnfinishedCostsOne()
        {
            using GameHost game = Boot();
            // Two game-overs leave 3 lives, and the game is left in Gameplay when it restarts.
            game.ChangeState(GameState.GameOver);
            game.ChangeState(GameState.Gameplay);
            game.ChangeState(GameState.GameOver);
            game.ChangeState(GameState.Gameplay);
            Assert.Equal(3, game.Resolve<LifesManager>().CurrentLifesCount);

            game.Restart();
            ISaveStorage storage = game.Resolve<ISaveManager>().GetActiveStorage();
            // Moves the saved play time back by two intervals plus 100 seconds, as if the player
            // had been away for 3700 seconds.
            storage.SetLastPlayingTime(storage.GetLastPlayingTime() - 2 * Interval - 100);
            EngineLoop.Frame();

            var lives = game.Resolve<LifesManager>();
            // The unfinished level costs one (3 to 2) and the two whole intervals restore two,
            // giving 4.
            Assert.Equal(3 - 1 + 2, lives.CurrentLifesCount);
            // The 100 spare seconds are counted against the next interval, so about 1700 remain;
            // the 10-second range allows for frame timing.
            Assert.InRange(lives.CurrentLastTime, Interval - 110, Interval - 100);
            Assert.False(lives.IsFull);
        }

        [Fact]
        public void Infinity_IsShownAsMaxValue_CostsNothing_AndEndsWithFullLives()
        {
            var shown = new List<int>();
            using GameHost game = Boot(shown);
            game.ChangeState(GameState.GameOver);

            // One hour of infinity gives a countdown of 3600 seconds, and the game-over that
            // follows takes no life.
            game.Resolve<LifesManager>().AddInfinityLifeHours(1);
            game.ChangeState(GameState.Gameplay);
            game.ChangeState(GameState.GameOver);
            // While infinity is active, the count is announced as int.MaxValue rather than a
            // number of lives.
            Assert.Equal(int.MaxValue, shown[shown.Count - 1]);

            game.Restart();
            EngineLoop.Frame();
            var lives = game.Resolve<LifesManager>();
            Assert.True(lives.IsInfinity);
            Assert.InRange(lives.CurrentLastTime, 3590, 3600);
            Time.timeScale = 100;
            // Once infinity ends, lives are full at 5 again rather than at the count held before
            // it.
            Assert.True(game.RunUntil(() => !lives.IsInfinity, 2400));
            Assert.Equal(5, lives.CurrentLifesCount);
            Assert.True(lives.IsFull);
        }

        [Fact]
        public void WithNoLifeLeft_PlayAndReplayOpenTheNoLifeWindow_UntilALifeIsRestoredOrBought()
        {
            using GameHost game = MapScene.Start();
            var lives = game.Resolve<LifesManager>();
            // Five lost levels use up all five lives.
            for (int i = 0; i < 5; i++)
            {
                game.ChangeState(GameState.Gameplay);
                game.ChangeState(GameState.GameOver);
            }
            Assert.False(lives.IsLifes);

            game.Resolve<WindowManager>().Show<FailWindow>(new FailWindowParams());
            game.Click<FailWindow>("Replay");
            game.Click<RestartWindow>("Replay");
            // With no life left, Replay opens NotLifeWindow instead of restarting, and the state
            // stays GameOver.
            Assert.True(game.IsShown<NotLifeWindow>());
            Assert.Equal(GameState.GameOver, game.State);
            Time.timeScale = 100;
            // The window's Play button is active only once a life has been restored by the
            // countdown.
            Assert.True(game.RunUntil(() => game.Find<NotLifeWindow>("Play").activeSelf, 1200));
            Time.timeScale = 1;
            game.Click<NotLifeWindow>("Play");
            Assert.True(game.RunUntil(() => game.State == GameState.PreGameplay));
            Assert.True(game.Play());

            game.ChangeState(GameState.GameOver);
            game.Resolve<WindowManager>().Show<FailWindow>(new FailWindowParams());
            game.Click<FailWindow>("Map");
            Assert.True(game.RunUntil(() => GameObject.Find(MapScene.Play) != null));
            Program.Click(GameObject.Find(MapScene.Play));
            Assert.True(game.IsShown<NotLifeWindow>());
            Assert.Equal(GameState.Map, game.State);
            // The added 50 coins pay for the window's Restore button, which fills the lives.
            game.Resolve<CoinManager>().Increase(50);
            game.Click<NotLifeWindow>("Restore");
            Assert.True(lives.IsFull);
            Program.Click(GameObject.Find(MapScene.Play));
            // With full lives, Play on the map loads the level instead of opening the window.
            Assert.Equal(GameState.LevelLoading, game.State);
        }
    }
}
