/*
 * Checks level goals and the ways a level ends, on the small level with its piles tagged for a
 * task goal. Goals advance through GoalEventSignal and through the auto-player. A win comes from
 * the last goal, from Skip in the pause window or from a dev-mode command, and the outcome is read
 * back through the stored result, coins, stars and save storage. The last test drives the
 * goal-highlight timer with waits and pauses.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Effects.FXPlayer;
using Game.Entities.Enums;
using Game.Entities.Interactable;
using Game.Helpers.DevModeManager;
using Game.Managers.CoinManager;
using Game.Managers.GameManager;
using Game.Managers.GoalManager;
using Game.Managers.GoalManager.Signals;
using Game.Managers.LevelCompletedManager;
using Game.Managers.ResourceManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.StarManager;
using Game.Managers.TimeManager;
using Game.Tests.Support;
using Game.UI.PauseButton;
using Game.UI.Windows.PauseWindow;
using Game.UI.Windows.WinWindow;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Game.Tests.Level
{
    public class GoalTests
    {
        /// <summary>The small level with its piles tagged "pile" for a task goal.</summary>
        internal static void TaggedPiles(Transform wayPoints)
        {
            LevelHost.SmallLevel(wayPoints);
            // Every ForwardStateController on the small level gets the tag, so a task goal on
            // "pile" has them all as targets.
            foreach (var pile in Object.FindObjectsOfType<ForwardStateController>()) pile.GoalTag = "pile";
        }

        private static LevelHost Playing(string settings = LevelHost.Level1) => LevelHost.Playing(settings, TaggedPiles);

        [Fact]
        public void TaskEventAndCountGoals_AreMetInPlay_AndTheLastOneWinsTheLevel()
        {
            using var level = Playing("LevelSettings/GoalsSettings");
            var fired = new List<string>();
            var bus = level.Resolve<SignalBus>();
            bus.Subscribe<GoalCompleteSignal>(s => fired.Add(s.IGoal.GetGoalIcon()));
            bus.Subscribe<AllGoalsCompletedSignal>(() => fired.Add("all"));
            var goals = level.Resolve<GoalManager>().GetAllGoals();
            // Goals in order: the task goal on 2 tagged piles, the event goal on 2 bells and the
            // count goal of 10 wood.
            Assert.Equal(new[] {("pile", 2), ("bell", 2), ("wood", 10)}, goals.Select(g => (g.GetGoalIcon(), g.GetTotalCount())));
            Assert.All(goals[0].GetGoalTargets(), target => Assert.Equal("pile", target.GetGoalTag()));

            // What a goal-providing map object reports, twice.
            bus.Fire(new GoalEventSignal {String = "bell"});
            bus.Fire(new GoalEventSignal {String = "horn"});
            bus.Fire(new GoalEventSignal {String = "bell"});
            // "horn" matches no goal, so the two bells alone complete the event goal, and it
            // completes only once.
            Assert.Equal(new[] {"bell"}, fired);
            // Coins and stars are read before play so that the reward can be checked as a
            // difference.
            var coins = level.Resolve<CoinManager>().GetCount();
            var stars = level.Resolve<StarManager>().GetCount();
            Assert.True(level.AutoPlay(60 * 60));

            // The task and count goals complete during auto-play, and AllGoalsCompletedSignal
            // fires last.
            Assert.Equal(new[] {"bell", "pile", "wood", "all"}, fired);
            Assert.Equal(GameState.Victory, level.State);
            var exit = GameObject.FindGameObjectWithTag("Finish").transform.position;
            // A win effect is played at the exit's position.
            Assert.Contains(Object.FindObjectsOfType<FXPlayable>(), fx => fx.name.StartsWith("Win") && fx.transform.position == exit);
            Assert.True(level.RunUntil(() => level.IsShown<WinWindow>(), 600));
            // The wood and food left fly into the time bar: one second each, up to the full time. The wood goal was met by the 5 wood
            // the deadlock handler handed over once the last pile was gathered; the 5 carried home came after the win and stay. The
            // score adds the 20 resources collected, the handed-over wood among them.
            var time = level.Resolve<TimeManager>();
            Assert.Equal(5, level.Resolve<ResourceManager>().GetResourceCount(EResourceType.Wood));
            var result = LevelHost.Result(level, 0);
            // Score is the rest time plus the 20 resources; Time is the full time less the time
            // played.
            Assert.Equal((3, time.GetRestTime() + 20, time.GetFullTime() - time.GetPlayTime()), (result.IsStar, result.Score, result.Time));
            Assert.Equal(coins + 10, level.Resolve<CoinManager>().GetCount());
            Assert.Equal(stars + 1, level.Resolve<StarManager>().GetCount());
            // The win also sets the collect-star event in storage.
            Assert.True(level.Resolve<ISaveManager>().GetActiveStorage().GetCollectStarEvent());
        }

        [Fact]
        public void SkipFromThePauseWindow_PassesTheLevelWithoutStarsOrReward()
        {
            using var level = Playing();
            var coins = level.Resolve<CoinManager>().GetCount();
            // Five seconds of play before pausing, so the level is under way when it is skipped.
            level.RunUntil(() => false, 60 * 5);

            Program.Click(level.Resolve<UIGamePauseButton>().GetComponentInChildren<Button>().gameObject);
            Assert.True(level.IsShown<PauseWindow>());
            // Skip wins without running a frame.
            level.Click<PauseWindow>("Skip");

            Assert.Equal(GameState.Victory, level.State);
            Assert.True(level.RunUntil(() => level.IsShown<WinWindow>(), 600));
            var result = LevelHost.Result(level, 0);
            // The score is the resources collected: the five food the level starts with.
            Assert.Equal((0, 5), (result.IsStar, result.Score));
            Assert.Equal(1, level.Resolve<ISaveManager>().GetActiveStorage().GetCurrentLevel());
            // No coins are paid for a skipped level.
            Assert.Equal(coins, level.Resolve<CoinManager>().GetCount());
        }

        [Fact]
        public void DevModeWin_ClosesThePauseWindow_AndWinsWithTheGoalsUnmet()
        {
            using var level = Playing();
            // The pause window is opened first, so the test shows that the win command closes it.
            Program.Click(level.Resolve<UIGamePauseButton>().GetComponentInChildren<Button>().gameObject);

            level.Resolve<SignalBus>().Fire(new DevModeCommandSignal {Command = DevModeCommandSignal.ECommand.Win});

            Assert.False(level.IsShown<PauseWindow>());
            Assert.Equal(GameState.Victory, level.State);
            Assert.True(level.RunUntil(() => level.IsShown<WinWindow>(), 600));
            // Three stars, although no goal was met.
            Assert.Equal(3, LevelHost.Result(level, 0).IsStar);
        }

        [Fact]
        public void Goals_AreHighlightedAfter25SecondsOfPlayWithoutProgress()
        {
            using var level = Playing("LevelSettings/GoalsSettings");
            var bus = level.Resolve<SignalBus>();
            var highlights = 0;
            bus.Subscribe<HighlightGoalsSignal>(() => highlights++);

            level.RunUntil(() => false, 60 * 20);
            bus.Fire(new GoalEventSignal {String = "bell"});
            // The bell event at 20 seconds counts as progress, so 20 more seconds make only 20
            // without progress and no highlight.
            level.RunUntil(() => false, 60 * 20);
            Assert.Equal(0, highlights);
            level.Resolve<GamePauseManager>().GamePaused = true;
            // Ten paused seconds do not count towards the 25.
            level.RunUntil(() => false, 60 * 10);
            Assert.Equal(0, highlights);
            level.Resolve<GamePauseManager>().GamePaused = false;
            // 5 seconds and a frame after unpausing make 25 played seconds since the bell, and the
            // first highlight fires.
            level.RunUntil(() => false, 60 * 5 + 1);
            Assert.Equal(1, highlights);
            level.RunUntil(() => false, 60 * 25 + 1);
            // The count restarts after each highlight, so the next one comes another 25 seconds
            // later.
            Assert.Equal(2, highlights);
        }
    }
}
