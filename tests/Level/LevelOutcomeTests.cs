/*
 * Plays level outcomes through the whole game. AtTheMap opens the menu and selects a level whose
 * scene SmallLevel builds, and the caller then switches to LevelLoading. Playing waits for
 * PreGameplay and switches straight to Gameplay, and Showing waits for a window plus the star's
 * flight. Wins are raised with goal signals on the loaded level's bus and losses with the dev-mode
 * Lost command. The tests then follow the windows' Replay, Play and Map buttons into the next
 * scene.
 */
using Game.Helpers.DevModeManager;
using Game.Managers.CoinManager;
using Game.Managers.GameManager;
using Game.Managers.GoalManager.Signals;
using Game.Managers.LevelCompletedManager;
using Game.Managers.LevelSettingsManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Tests.Support;
using Game.UI.Windows;
using Game.UI.Windows.FailWindow;
using Game.UI.Windows.RestartWindow;
using Game.UI.Windows.WinWindow;
using Xunit;
using Zenject;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

namespace Game.Tests.Level
{
    public class LevelOutcomeTests
    {
        private static GameHost AtTheMap(int level)
        {
            var game = GameHost.ToMenu();
            LevelHost.OnLevelScene(LevelHost.SmallLevel);
            // Only selects the level; each test starts loading by changing the state itself.
            game.SelectLevel(level);
            return game;
        }

        // Up to the briefing, then what the tap does.
        private static int Playing(GameHost game)
        {
            Assert.True(game.RunUntil(() => game.State == GameState.PreGameplay));
            game.ChangeState(GameState.Gameplay);
            // Read from the settings of the level scene now loaded, so a replay can be told apart
            // from the next level.
            return LevelHost.LoadedLevel().Resolve<LevelSettingsManager>().GetCurrentLevel();
        }

        private static bool Showing<T>(GameHost game) where T : UnityEngine.MonoBehaviour, Game.UI.Windows.Interfaces.IWindow
        {
            // Up to 600 frames, ten seconds, for the window to show.
            bool shown = game.RunUntil(() => game.Resolve<WindowManager>().GetWindow<T>().IsShowing(), 600);
            // The win star's flight to the window.
            game.RunUntil(() => false, 60);
            return shown;
        }

        [Fact]
        public void AWin_IsKeptAtItsBest_PaysTheLevelsCoins_AndTheWinWindowReplaysItOrLoadsTheNextLevel()
        {
            using var game = AtTheMap(3);
            var coins = game.Resolve<CoinManager>();
            int before = coins.GetCount();
            game.ChangeState(GameState.LevelLoading);
            Assert.Equal(3, Playing(game));
            // Fired on the loaded level's bus rather than on the game's bus.
            LevelHost.LoadedLevel().Resolve<SignalBus>().Fire(new AllGoalsCompletedSignal());
            Assert.True(Showing<WinWindow>(game));
            // Three stars and the level's 10 coins.
            Assert.Equal((3, before + 10), (LevelHost.Result(game, 3).IsStar, coins.GetCount()));

            game.Click<WinWindow>("Replay");
            // Replay is confirmed in a RestartWindow before the level reloads.
            game.Click<RestartWindow>("Replay");
            Assert.Equal(3, Playing(game));
            LevelHost.LoadedLevel().Resolve<SignalBus>().Fire(new AllGoalsSkipSignal());
            Assert.True(Showing<WinWindow>(game));
            // The skip win leaves the stored three stars in place and pays no coins again.
            Assert.Equal((3, before + 10), (LevelHost.Result(game, 3).IsStar, coins.GetCount()));

            game.Click<WinWindow>("Play");
            Assert.Equal(4, Playing(game));
            Assert.True(SceneManager.GetSceneByName("level_4").isLoaded);
            // Play loads level 4 and unloads level 3.
            Assert.False(SceneManager.GetSceneByName("level_3").isLoaded);
        }

        [Fact]
        public void ALostLevel_IsReplayedFromTheFailWindow_OrLeftForTheMap()
        {
            using var game = AtTheMap(3);
            game.ChangeState(GameState.LevelLoading);
            Playing(game);
            var bus = game.Resolve<SignalBus>();
            // The dev-mode command goes on the game's bus, and the same bus still reaches the
            // level after the replay.
            bus.Fire(new DevModeCommandSignal {Command = DevModeCommandSignal.ECommand.Lost});
            Assert.True(Showing<FailWindow>(game));

            game.Click<FailWindow>("Replay");
            game.Click<RestartWindow>("Replay");
            Assert.Equal(3, Playing(game));
            // The reloaded level starts with the fail window closed.
            Assert.False(game.IsShown<FailWindow>());
            bus.Fire(new DevModeCommandSignal {Command = DevModeCommandSignal.ECommand.Lost});
            Assert.True(Showing<FailWindow>(game));

            game.Click<FailWindow>("Map");
            Assert.Equal(GameState.Map, game.State);
            Assert.True(game.RunUntil(() => SceneManager.GetSceneByName("map_0").isLoaded));
            Assert.False(SceneManager.GetSceneByName("level_3").isLoaded);
            // Both losses are saved, giving level 3 a fail count of 2.
            Assert.Equal(2, game.Resolve<ISaveManager>().GetActiveStorage().GetFailLevelCount(3));
        }
    }
}
