/*
 * Runs each level window in the game that WindowKit.AtMenu boots, with a first profile made. A
 * window is opened in one of two ways: Show on the WindowManager, or a ChangeState that opens it.
 * The tests then click the window's buttons and check its texts, the active child objects, the
 * game state, the pause state and the signals caught on the SignalBus. Each test owns its GameHost
 * in a using, so it is disposed at the end. Where a window is hidden and shown again, Settle runs
 * first so its fade has ended.
 */
using System.Collections.Generic;
using Game.Entities.Enums;
using Game.Managers.CoinManager;
using Game.Managers.GameManager;
using Game.Managers.GoalManager.Interfaces;
using Game.Managers.GoalManager.Signals;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.TimeManager.Signals;
using Game.UI.Buttons.Signals;
using Game.UI.Windows;
using Game.UI.Windows.BriefingWindow;
using Game.UI.Windows.ExitWindow;
using Game.UI.Windows.FailPromoWindow;
using Game.UI.Windows.FailWindow;
using Game.UI.Windows.GenericPopupWindow;
using Game.UI.Windows.LeaderBoardWindow;
using Game.UI.Windows.LoadingLevelWindow;
using Game.UI.Windows.PauseWindow;
using Game.UI.Windows.PreGameplayWindow;
using Game.UI.Windows.PremiumMarketWindow;
using Game.UI.Windows.RestartWindow;
using Game.UI.Windows.SettingsWindow;
using Game.UI.Windows.WinWindow;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Game.Tests.Windows
{
    public class LevelWindowsTests
    {
        /// <summary>A goal as the level's goal manager announces it.</summary>
        private sealed class Goal : IGoal
        {
            /// <summary>
            /// Only the total count differs between instances. The current count is always 0 and no
            /// target is ever complete, so the briefing test tells its goals apart by the total
            /// alone.
            /// </summary>
            private readonly int _count;
            public Goal(int count) => _count = count;
            public int GetTotalCount() => _count;
            public int GetCurrentCount() => 0;
            public bool IsComplete() => false;
            public bool IsCompleteTarget(IGoalTarget target) => false;
            public bool HasTarget(IGoalTarget target) => false;
            public IGoalTarget[] GetGoalTargets() => new IGoalTarget[0];
            public string GetGoalIcon() => "wood";
            public string GetId() => "wood";
        }

        [Fact]
        public void LevelStart_LoadingHintAndTapToContinue_TheBriefing_ThenThePreGameplayHint()
        {
            using var game = WindowKit.AtMenu();

            // LevelLoading opens the loading window at once, before any frame has run.
            game.ChangeState(GameState.LevelLoading);
            Assert.True(game.IsShown<LoadingLevelWindow>());
            // The hint is picked from "Hint 1" to "Hint 10"; the pattern rejects 0 and anything
            // above 10.
            Assert.Matches(@"^Hint ([1-9]|10)$", game.Text<LoadingLevelWindow>("Description"));
            // A Continue before the level has loaded leaves the window showing, as the next assert
            // checks.
            game.Click<LoadingLevelWindow>("Continue");
            Assert.True(game.Windows().GetWindow<LoadingLevelWindow>().IsShowing());

            // Once the load is done the state is PreGameplay, and the briefing appears under the
            // loading window.
            Assert.True(game.RunUntil(() => game.IsShown<BriefingWindow>()));
            Assert.Equal(GameState.PreGameplay, game.State);
            Assert.Equal("Click anywhere to start", game.Text<LoadingLevelWindow>("Loading"));
            // The bar followed the scene's load to its end.
            Assert.Equal(1, game.Find<LoadingLevelWindow>("ProgressBar").GetComponent<Image>().fillAmount);
            Assert.Equal("Level 1.1", game.Text<BriefingWindow>("LevelNum"));
            // The same Continue now closes the loading window. Its fade needs the Settle before
            // IsShowing turns false.
            game.Click<LoadingLevelWindow>("Continue");
            game.Settle();
            Assert.False(game.Windows().GetWindow<LoadingLevelWindow>().IsShowing());

            game.Click<BriefingWindow>("Play");
            Assert.True(game.IsShown<PreGameplayWindow>());
            Assert.False(game.IsShown<BriefingWindow>());
            Assert.Equal("Click anywhere to start", game.Text<PreGameplayWindow>("Text"));
            // The Settle lets the briefing fade out. The press is then held across frames, and the
            // game must reach Gameplay within 10 of them.
            game.Settle();
            Input.PressMouse(0);
            Assert.True(game.RunUntil(() => game.State == GameState.Gameplay, 10));
            Input.ReleaseMouse(0);
            Assert.False(game.IsShown<PreGameplayWindow>());
            // At Gameplay with every window closed, the game is not paused.
            Assert.False(game.Resolve<GamePauseManager>().IsPaused());
            Assert.Empty(game.Windows().OpenedWindows);
        }

        [Fact]
        public void Briefing_ListsTheGoalsTheLevelAnnounced_CancelGoesToTheMapAndEnablesThePlayButton()
        {
            using var game = WindowKit.AtMenu();
            var bus = game.Resolve<SignalBus>();
            var flags = new List<bool>();
            bus.Subscribe<EnablePlayButtonSignal>(s => flags.Add(s.Flag));
            // Signal order matters here: the goal of 7 comes before
            // LevelSettingsInitializedSignal, and the goals of 5 and 0 come after it.
            bus.Fire(new GoalCreatedSignal {IGoal = new Goal(7)});
            bus.Fire(new LevelSettingsInitializedSignal());
            bus.Fire(new GoalCreatedSignal {IGoal = new Goal(5)});
            bus.Fire(new GoalCreatedSignal {IGoal = new Goal(0)});

            game.Windows().Show<BriefingWindow>();
            // Traced: only 5 and 0 are listed, so the goal of 7 fired before the settings signal
            // is dropped. The goal of 0 gets an empty count, and no third row is active.
            Assert.Equal(("5", "", false), (game.Text<BriefingWindow>("Goals/Goal1/Count"), game.Text<BriefingWindow>("Goals/Goal2/Count"), game.Find<BriefingWindow>("Goals/Goal3").activeSelf));
            game.Click<BriefingWindow>("Cancel");

            Assert.Equal(GameState.Map, game.State);
            Assert.False(game.IsShown<BriefingWindow>());
            // Cancel fires EnablePlayButtonSignal exactly once, with true.
            Assert.Equal(new[] {true}, flags);
        }

        [Fact]
        public void Pause_ResumesOpensSettingsSkipsAndAsksBeforeRestartOrExit()
        {
            using var game = WindowKit.AtMenu();
            var windows = game.Windows();
            var pause = game.Resolve<GamePauseManager>();
            int skips = 0;
            // Counts AllGoalsSkipSignal so that Skip can be checked to fire exactly once.
            game.Resolve<SignalBus>().Subscribe<AllGoalsSkipSignal>(() => skips++);
            // Gameplay is needed so that closing the last window really unpauses. Outside Gameplay
            // the pause stays on, as WindowManagerTests shows.
            game.ChangeState(GameState.Gameplay);

            windows.Show<PauseWindow>();
            Assert.True(pause.IsPaused());
            // The pause window's own Pause button both closes it and ends the pause.
            game.Click<PauseWindow>("Pause");
            Assert.False(game.IsShown<PauseWindow>());
            Assert.False(pause.IsPaused());
            game.Settle();

            windows.Show<PauseWindow>();
            game.Click<PauseWindow>("Settings");
            Assert.True(game.IsShown<SettingsWindow>());
            game.Click<SettingsWindow>("Save");
            // Restart opens a confirm window naming the current level. Its Exit closes only that
            // window, and the pause window stays open for the next click.
            game.Click<PauseWindow>("Restart");
            Assert.Equal("Level 1.1", game.Text<RestartWindow>("Level"));
            game.Click<RestartWindow>("Exit");
            Assert.False(game.IsShown<RestartWindow>());
            // Exit asks before leaving; No returns to the pause window, which is still shown.
            game.Click<PauseWindow>("Exit");
            Assert.True(game.IsShown<ExitSimpleWindow>());
            Assert.Equal("Leave the level?", game.Text<ExitSimpleWindow>("Label"));
            game.Click<ExitSimpleWindow>("No");
            Assert.True(game.IsShown<PauseWindow>());
            // Skip fires the skip signal once and closes the pause window.
            game.Click<PauseWindow>("Skip");
            Assert.Equal(1, skips);
            Assert.False(game.IsShown<PauseWindow>());
            game.Settle();

            windows.Show<PauseWindow>();
            game.Click<PauseWindow>("Exit");
            // Yes in the exit confirm leads to the Map within 5 frames, with no window left open.
            game.Click<ExitSimpleWindow>("Yes");
            Assert.True(game.RunUntil(() => game.State == GameState.Map, 5));
            Assert.Empty(windows.OpenedWindows);
        }

        [Fact]
        public void RestartConfirm_ReplayStoresTheLevelAndLoadsIt_ExitConfirmFromTheMenuQuits()
        {
            using var game = WindowKit.AtMenu();
            var storage = game.Resolve<ISaveManager>().GetActiveStorage();

            // The argument 4 is shown as "Level 1.5". Replay stores that same 4 as the profile's
            // current level and starts LevelLoading.
            game.Windows().Show<RestartWindow>(4);
            Assert.Equal("Level 1.5", game.Text<RestartWindow>("Level"));
            game.Click<RestartWindow>("Replay");
            Assert.Equal(4, storage.GetCurrentLevel());
            Assert.Equal(GameState.LevelLoading, game.State);
            Assert.False(game.IsShown<RestartWindow>());

            // With the Game exit type, Yes quits the program. HasQuit is checked false first so
            // that the click is what sets it.
            game.Windows().Show<ExitSimpleWindow>(ExitWindow.EExitType.Game);
            Assert.False(EngineLoop.HasQuit);
            game.Click<ExitSimpleWindow>("Yes");
            Assert.True(EngineLoop.HasQuit);
        }

        [Fact]
        public void FailResult_ShowsTheScore_ReplayAsksFirst_LeaderboardAndMap()
        {
            using var game = WindowKit.AtMenu();
            var windows = game.Windows();
            game.ChangeState(GameState.GameOver);

            // CompliteTime of 75 plays no part in the texts checked here: Score and Resources show
            // 12 and 7 as given.
            windows.Show<FailWindow>(new FailWindowParams {CompliteTime = 75, LevelScore = 12, Resources = 7, CurrentLevel = 1, Puzzle = true});
            Assert.Equal(("12", "7", "Level failed"), (game.Text<FailWindow>("Score"), game.Text<FailWindow>("Resources"), game.Text<FailWindow>("Passed")));
            Assert.True(game.Find<FailWindow>("Puzzle").activeSelf);
            // Replay does not reload at once; it opens the restart confirm, which Exit closes
            // again.
            game.Click<FailWindow>("Replay");
            Assert.True(game.IsShown<RestartWindow>());
            game.Click<RestartWindow>("Exit");
            game.Click<FailWindow>("LeaderBoard");
            Assert.True(game.IsShown<LeaderBoardWindow>());
            windows.Hide<LeaderBoardWindow>();
            // Map leaves for the map state and closes every window, the fail window included.
            game.Click<FailWindow>("Map");
            Assert.Equal(GameState.Map, game.State);
            Assert.Empty(windows.OpenedWindows);
        }

        [Fact]
        public void FailResult_ShowsThePuzzleForEachLevelThatHasOne()
        {
            using var game = WindowKit.AtMenu();
            var windows = game.Windows();

            windows.Show<FailWindow>(new FailWindowParams {CurrentLevel = 1, Puzzle = false});
            Assert.False(game.Find<FailWindow>("Puzzle").activeSelf);
            // The Settle lets the first fail window fade out before it is shown with the second
            // parameters.
            windows.Hide<FailWindow>();
            game.Settle();
            windows.Show<FailWindow>(new FailWindowParams {CurrentLevel = 2, Puzzle = true});
            Assert.True(game.Find<FailWindow>("Puzzle").activeSelf);
        }

        [Fact]
        public void WinResult_StarsAppearInTurn_NextLevelOrMapAtTheChapterEnd()
        {
            using var game = WindowKit.AtMenu();
            var windows = game.Windows();
            game.ChangeState(GameState.Victory);
            // The log is cleared so that only exceptions raised by the win window fail the check
            // below.
            game.Log.Clear();

            windows.Show<WinWindow>(new WinWindowParams {CompliteTime = 60, LevelScore = 30, Resources = 8, CurrentLevel = 1, Star = EStar.TwoStars});
            // Worked: LevelScore 30 and Resources 8 give a Score of 38, their sum, while TimeLeft
            // shows the 30.
            Assert.Equal(("38", "30", "8"), (game.Text<WinWindow>("Score"), game.Text<WinWindow>("TimeLeft"), game.Text<WinWindow>("Resources")));
            // Stars start hidden and appear only as the window finishes showing. TwoStars then
            // lights Star1 and Star2 but not Star3.
            Assert.False(game.Find<WinWindow>("Star1").activeSelf);
            Assert.True(game.RunUntil(() => windows.GetWindow<WinWindow>().IsShowing()));
            Assert.DoesNotContain(game.Log, line => line.Contains("Exception"));
            Assert.Equal((true, true, false), (game.Find<WinWindow>("Star1").activeSelf, game.Find<WinWindow>("Star2").activeSelf, game.Find<WinWindow>("Star3").activeSelf));
            game.Click<WinWindow>("Replay");
            Assert.Equal("Level 1.1", game.Text<RestartWindow>("Level"));
            game.Click<RestartWindow>("Exit");
            game.Click<WinWindow>("LeaderBoard");
            Assert.True(game.IsShown<LeaderBoardWindow>());
            windows.Hide<LeaderBoardWindow>();
            // The pad key whose icon the leaderboard button shows (Reject) opens it too, and closes it again from there.
            var pad = new InControl.InputDevice("Pad");
            // The gamepad setting is turned on before the device is attached.
            game.Resolve<Game.Systems.ControlSettings.ControllSettings>().Gamepad = true;
            InControl.InputManager.AttachDevice(pad);
            // Each press and release is followed by a Settle, so the two fall in separate frames
            // and the window's fade can end.
            void Reject()
            {
                pad.Press(InControl.InputControlType.Action2);
                game.Settle();
                pad.Release(InControl.InputControlType.Action2);
                game.Settle();
            }
            Reject();
            Assert.True(game.IsShown<LeaderBoardWindow>());
            Reject();
            Assert.False(game.IsShown<LeaderBoardWindow>());
            game.Click<WinWindow>("Play");
            // Play from the win window of CurrentLevel 1 loads the next level.
            Assert.Equal(GameState.LevelLoading, game.State);
            game.Settle();

            game.ChangeState(GameState.Victory);
            // At CurrentLevel 15, Play goes to the Map instead of loading a level.
            windows.Show<WinWindow>(new WinWindowParams {CurrentLevel = 15, Star = EStar.OneStar});
            game.Click<WinWindow>("Play");
            Assert.Equal(GameState.Map, game.State);
        }

        [Fact]
        public void FailPromo_ThirtySecondsForGems_TooFewGemsOffersTheGemShop_CloseEndsTheLevel()
        {
            using var game = WindowKit.AtMenu();
            var windows = game.Windows();
            var coins = game.Resolve<CoinManager>();
            var added = new List<float>();
            game.Resolve<SignalBus>().Subscribe<IncreaseLevelTimeSignal>(s => added.Add(s.Value));
            game.ChangeState(GameState.Gameplay);

            // With argument 2 the price reads 400. Clicking Promo then opens a popup within 60
            // frames instead of adding time, which shows this profile cannot pay it.
            windows.Show<FailPromoWindow>(2);
            Assert.Equal("400", game.Find<FailPromoWindow>("Price").GetComponent<TMPro.TextMeshProUGUI>().text);
            game.Click<FailPromoWindow>("Promo");
            Assert.True(game.RunUntil(() => game.IsShown<GenericPopupWindow>(), 60));
            // The popup's Exit leads to the premium market, and no level time has been added.
            game.Click<GenericPopupWindow>("Exit");
            Assert.True(game.IsShown<PremiumMarketWindow>());
            windows.Hide<PremiumMarketWindow>();
            Assert.Empty(added);

            // With argument 1 the offer costs 100. One click adds 30 seconds through
            // IncreaseLevelTimeSignal, removes 100 from the count and closes the window.
            int before = coins.GetCount();
            windows.Show<FailPromoWindow>(1);
            game.Click<FailPromoWindow>("Promo");
            Assert.Equal(new[] {30f}, added);
            Assert.Equal(before - 100, coins.GetCount());
            Assert.False(game.IsShown<FailPromoWindow>());
            game.Settle();

            windows.Show<FailPromoWindow>(1);
            // Close refuses the offer and ends the level in GameOver.
            game.Click<FailPromoWindow>("Close");
            Assert.Equal(GameState.GameOver, game.State);
        }
    }
}
