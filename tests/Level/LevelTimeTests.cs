/*
 * Drives a short level through its clock with the engine loop and checks the time signals, the
 * star count, game-over handling and difficulty scaling. Playing loads the level and records when
 * each time signal on the level's SignalBus fired, as seconds since load. The tests then run
 * frames until a state is reached and compare those times against the thresholds. The frame counts
 * treat 60 frames as one second, as the two-second check after 120 frames shows.
 */
using System.Collections.Generic;
using Game.Entities.Enums;
using Game.Managers.GameManager;
using Game.Managers.GoalManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.TimeManager;
using Game.Managers.TimeManager.Signals;
using Game.Tests.Support;
using Game.UI.Windows.FailWindow;
using Game.UI.Windows.WinWindow;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests.Level
{
    public class LevelTimeTests
    {
        // ShortSettings: 40 s, gold kept above 30 s, silver above 20 s; the default difficulty (Challenge) adds 15 %.
        private static LevelHost Playing(Dictionary<string, float> firedAt)
        {
            var level = LevelHost.Playing("LevelSettings/ShortSettings", LevelHost.SmallLevel);
            var bus = level.Resolve<SignalBus>();
            float start = Time.time;
            // Subscriptions are made before any frame runs, so no early signal is missed; each
            // handler overwrites its key, so a repeated signal keeps only its last time.
            bus.Subscribe<GoldTimeoutSignal>(() => firedAt["gold lost"] = Time.time - start);
            bus.Subscribe<ThirtySecondTimeoutSignal>(() => firedAt["silver lost"] = Time.time - start);
            bus.Subscribe<TimeoutSignal>(() => firedAt["time out"] = Time.time - start);
            bus.Subscribe<GoldTimeRestoreSignal>(() => firedAt["gold back"] = Time.time - start);
            bus.Subscribe<ThirtySecondTimeRestoreSignal>(() => firedAt["silver back"] = Time.time - start);
            bus.Subscribe<BronzeTimeRestoreSignal>(() => firedAt["bronze back"] = Time.time - start);
            return level;
        }

        [Fact]
        public void TheClock_LosesGoldThenSilver_AndRunsOutToGameOverWithTheFailWindowAndAFailCounted()
        {
            var firedAt = new Dictionary<string, float>();
            using var level = Playing(firedAt);
            var time = level.Resolve<TimeManager>();
            // With the 15 % added, 40 s becomes 46 s of full and rest time, and a fresh clock
            // grants three stars.
            Assert.Equal((46f, 46, EStar.ThreeStars), (time.GetFullTime(), time.GetRestTime(), time.GetStars()));

            Assert.True(level.RunUntil(() => level.State == GameState.GameOver, 60 * 50));

            // Gold is held above 30 × 1.15 = 34.5 s of rest time, so it is lost 46 − 34.5 = 11.5 s
            // in; silver, held above 20 × 1.15 = 23 s, is lost 23 s in.
            Assert.Equal(46 - 34.5f, firedAt["gold lost"], 1);
            Assert.Equal(46 - 23f, firedAt["silver lost"], 1);
            // Timeout is asserted one second after the rest time reaches zero, at 47 s.
            Assert.Equal(46 + 1f, firedAt["time out"], 1);
            Assert.Equal(EStar.OneStar, time.GetStars());
            Assert.True(level.IsShown<FailWindow>());
            Assert.Equal(1, level.Resolve<ISaveManager>().GetActiveStorage().GetFailLevelCount(0));
            // A level is passed from Gameplay only: goals met after the time ran out win nothing.
            level.Resolve<SignalBus>().Fire(new AllGoalsCompletedSignal());
            // Five seconds of frames give the fired signal time to act before the state is
            // checked.
            level.RunUntil(() => false, 60 * 5);
            Assert.Equal(GameState.GameOver, level.State);
            Assert.False(level.IsShown<WinWindow>());
        }

        [Fact]
        public void ExtraTime_RevivesALostLevel_AndGivesBackTheStarsItsTimeCovers()
        {
            var firedAt = new Dictionary<string, float>();
            using var level = Playing(firedAt);
            Assert.True(level.RunUntil(() => level.State == GameState.GameOver, 60 * 50));
            var time = level.Resolve<TimeManager>();

            // What the fail promo window fires when extra time is bought: the time comes in over 100 frames.
            level.Resolve<SignalBus>().Fire(new IncreaseLevelTimeSignal {Value = 40});
            // After 50 of the 100 frames the level is still over; it returns to Gameplay within
            // the next 60.
            level.RunUntil(() => false, 50);
            Assert.Equal(GameState.GameOver, level.State);
            Assert.True(level.RunUntil(() => level.State == GameState.Gameplay, 60));

            // Adding 40 s lifts the rest time above the bronze, silver and gold thresholds again,
            // so all three restore signals fire.
            Assert.True(firedAt.ContainsKey("bronze back") && firedAt.ContainsKey("gold back") && firedAt.ContainsKey("silver back"));
            Assert.Equal(EStar.ThreeStars, time.GetStars());
            int rest = time.GetRestTime();
            // Some frames may pass after the 40 s arrive and before Gameplay is seen, so up to two
            // seconds may already be gone.
            Assert.InRange(rest, 38, 40);
            level.RunUntil(() => false, 60 * 2);
            // The clock runs again after the revival: 120 frames take exactly two seconds off.
            Assert.Equal(rest - 2, time.GetRestTime());
        }

        [Fact]
        public void TheDifficultyChosenInTheMenu_StopsTheClockOnRelax_AndKeepsTheLevelsTimeOnHard()
        {
            using var game = GameHost.ToMenu();
            var storage = game.Resolve<ISaveManager>().GetActiveStorage();
            LevelHost.OnLevelScene(LevelHost.SmallLevel);

            // After ten seconds Relax still shows the full 180 s, so its clock is stopped, while
            // Hard shows 170: the level's own time minus the ten seconds, with nothing added.
            foreach (var difficulty in new[] {EGameDifficulty.Relax, EGameDifficulty.Hard})
            {
                // The difficulty is written to the active storage before each load, and the level
                // is loaded again for each value.
                storage.SetGameDifficulty(difficulty);
                game.ChangeState(GameState.LevelLoading);
                Assert.True(game.RunUntil(() => game.State == GameState.PreGameplay));
                game.ChangeState(GameState.Gameplay);
                game.RunUntil(() => false, 60 * 10);
                // Level 0 of the shipped pack lasts 180 s.
                Assert.Equal(difficulty == EGameDifficulty.Relax ? 180 : 170, LevelHost.LoadedLevel().Resolve<TimeManager>().GetRestTime());
            }
        }
    }
}
