using Game.Helpers.Signals;
using Game.Managers.GameManager;
using Game.Managers.LevelSettingsManager;
using Game.Managers.PackManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Tests.Support;
using Game.UI.Windows;
using Game.UI.Windows.BriefingWindow;
using Game.UI.Windows.ComingSoonWindow;
using Player;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests.Menu
{
    public class LevelButtonsTests
    {
        private static GameHost Menu(int currentLevel)
        {
            GameHost game = MenuScene.Start(g => g.Resolve<ISaveManager>().GetActiveStorage().SetCurrentLevel(currentLevel));
            Assert.True(game.RunUntil(() => game.Resolve<PackManager>().ContainsScene("level_0")));
            return game;
        }

        [Fact]
        public void PreviousLevelButton_OpensTheBriefingToReplayTheLevelBefore()
        {
            using GameHost game = Menu(5);
            ISaveStorage storage = game.Resolve<ISaveManager>().GetActiveStorage();
            GameObject previous = GameObject.Find("MenuCanvas/PreviousLevel");

            Program.Click(previous);

            Assert.True(game.IsShown<BriefingWindow>());
            Assert.Equal(ELevelType.Previous, storage.GetTypeLevel());
            Assert.True(storage.GetFirstEvent());
        }

        [Fact]
        public void PreviousLevelButton_PastTheLastLevel_SaysMoreIsComing_AndIsHiddenBeforeTheFirst()
        {
            using (GameHost game = Menu(79))
            {
                Program.Click(GameObject.Find("MenuCanvas/PreviousLevel"));
                Assert.True(game.IsShown<ComingSoonWindow>());
                Assert.False(game.IsShown<BriefingWindow>());
            }
            using (Menu(0))
            {
                Assert.Null(GameObject.Find("MenuCanvas/PreviousLevel"));
            }
        }

        [Fact]
        public void RandomLevelButton_ShownInDevModePastTheLastLevel_PicksALoadedLevelToPlay()
        {
            using GameHost game = Menu(78);
            ISaveStorage storage = game.Resolve<ISaveManager>().GetActiveStorage();
            Assert.Null(GameObject.Find("MenuCanvas/RandomLevel"));
            game.Resolve<SignalBus>().Fire(new DevModeChangedSignal { Flag = true });
            GameObject random = GameObject.Find("MenuCanvas/RandomLevel");
            Assert.NotNull(random);

            for (int i = 0; i < 20 && !game.IsShown<BriefingWindow>(); i++) Program.Click(random);

            Assert.True(game.IsShown<BriefingWindow>());
            Assert.Equal(ELevelType.Random, storage.GetTypeLevel());
            Assert.InRange(storage.GetRandomLevel(), 1, 59);
            game.Resolve<WindowManager>().Hide<BriefingWindow>();
            GameObject menu = GameObject.Find("MenuCanvas");
            game.ChangeState(GameState.Map);
            game.ChangeState(GameState.Menu);
            Assert.True(game.RunUntil(() => GameObject.Find("MenuCanvas") != null && GameObject.Find("MenuCanvas") != menu));
            Assert.NotNull(GameObject.Find("MenuCanvas/RandomLevel"));
        }
    }
}
