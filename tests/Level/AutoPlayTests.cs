/*
 * Runs the game's own auto-player on the small level. It must report success within a frame limit,
 * and the game state, the stock, the win window, the stored result and the saved progress are then
 * checked. The second test shortens the level time so the auto-player meets a game over first. It
 * records every GameStateChangedSignal to check that the level is revived and won.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Entities.Enums;
using Game.Managers.GameManager;
using Game.Managers.GameManager.Signals;
using Game.Managers.ResourceManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Tests.Support;
using Game.UI.Windows.WinWindow;
using Xunit;
using Zenject;

namespace Game.Tests.Level
{
    public class AutoPlayTests
    {
        [Fact]
        public void TheGamesAutoPlayer_GathersTheWoodGoalOfASmallLevel_AndWins()
        {
            using var level = LevelHost.Playing(build: LevelHost.SmallLevel);

            // 60 * 60 frames is one minute at 60 frames a second.
            Assert.True(level.AutoPlay(60 * 60));

            Assert.Equal(GameState.Victory, level.State);
            Assert.Equal(10, level.Resolve<ResourceManager>().GetResourceCount(EResourceType.Wood));
            Assert.True(level.RunUntil(() => level.IsShown<WinWindow>(), 600));
            Assert.Equal(3, LevelHost.Result(level, 0).IsStar);
            // Winning level 0 moves the saved current level to 1.
            Assert.Equal(1, level.Resolve<ISaveManager>().GetActiveStorage().GetCurrentLevel());
        }

        [Fact]
        public void WhenTheTimeRunsOut_TheAutoPlayerBuysFifteenSeconds_AndStillWins()
        {
            // TightSettings: 3 s (3.45 on the default difficulty) for the same wood goal.
            using var level = LevelHost.Playing("LevelSettings/TightSettings", LevelHost.SmallLevel);
            var states = new List<GameState>();
            level.Resolve<SignalBus>().Subscribe<GameStateChangedSignal>(s => states.Add(s.NewGameState));

            Assert.True(level.AutoPlay(60 * 60));

            // The order under way at the time out is given again after the revival.
            Assert.Equal(new[] {GameState.GameOver, GameState.Gameplay, GameState.Victory}, states);
            // Wood collected over the whole level, before and after the revival, comes to exactly
            // the goal of 10.
            Assert.Equal(10, level.Resolve<ResourceManager>().GetCollected().Single(s => s.ResourceType == EResourceType.Wood).ResourceCount);
            // The game over is saved as one fail for level 0, even though the level is then won.
            Assert.Equal(1, level.Resolve<ISaveManager>().GetActiveStorage().GetFailLevelCount(0));
        }
    }
}
