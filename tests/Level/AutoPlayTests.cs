using Game.Entities.Enums;
using Game.Managers.GameManager;
using Game.Managers.LevelCompletedManager;
using Game.Managers.ResourceManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Tests.Support;
using Game.UI.Windows.WinWindow;
using Xunit;

namespace Game.Tests.Level
{
    public class AutoPlayTests
    {
        [Fact]
        public void TheGamesAutoPlayer_GathersTheWoodGoalOfASmallLevel_AndWins()
        {
            using var level = new LevelHost(build: LevelHost.SmallLevel);
            Assert.True(level.Load());
            Assert.True(level.Play());

            Assert.True(level.AutoPlay(60 * 60));

            Assert.Equal(GameState.Victory, level.State);
            Assert.Equal(10, level.Resolve<ResourceManager>().GetResourceCount(EResourceType.Wood));
            Assert.True(level.RunUntil(() => level.IsShown<WinWindow>(), 600));
            var saves = level.Resolve<ISaveManager>();
            var result = level.Resolve<LevelCompletedManager>().GetProfileInfo(saves.GetActiveStorageReference().DisplayName).ProfileData[0];
            Assert.Equal(3, result.IsStar);
            Assert.Equal(1, saves.GetActiveStorage().GetCurrentLevel());
        }
    }
}
