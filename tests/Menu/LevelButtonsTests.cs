/*
 * Plays the menu's previous-level and random-level buttons end to end. Each test boots a menu at a
 * chosen saved level and presses a button. It then goes through the briefing or the lives window
 * into a loaded level, and ends that level by firing a lost or won signal there. The helpers keep
 * the order the game needs: Menu waits for the level_0 pack before any press, Playing waits for
 * PreGameplay before tapping into Gameplay, and End fires on the loaded level's own bus. Saved
 * storage is read along the way to check which level type and number each press chose.
 */
using System.Linq;
using Game.Helpers.DevModeManager;
using Game.Helpers.Signals;
using Game.Managers.GameManager;
using Game.Managers.GoalManager.Signals;
using Game.Managers.LevelSettingsManager;
using Game.Managers.PackManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Tests.Support;
using Game.Tests.Windows;
using Game.UI.Windows;
using Game.UI.Windows.BriefingWindow;
using Game.UI.Windows.BuyLifeWindow;
using Game.UI.Windows.ComingSoonWindow;
using Game.UI.Windows.FailWindow;
using Game.UI.Windows.Interfaces;
using Game.UI.Windows.RestartWindow;
using Game.UI.Windows.WinWindow;
using Player;
using UnityEngine;
using Xunit;
using Zenject;

namespace Game.Tests.Menu
{
    public class LevelButtonsTests
    {
        /// <summary>
        /// Writes the saved current level in prepare, before the menu scene loads, so the buttons
        /// are built from it, then waits until the pack holding level_0 is on hand.
        /// </summary>
        private static GameHost Menu(int currentLevel)
        {
            GameHost game = MenuScene.Start(g => g.Resolve<ISaveManager>().GetActiveStorage().SetCurrentLevel(currentLevel));
            Assert.True(game.RunUntil(() => game.Resolve<PackManager>().ContainsScene("level_0")));
            return game;
        }

        // All five lives lost in play, then back in a new menu.
        private static void LivesLost(GameHost game)
        {
            GameObject menu = GameObject.Find("MenuCanvas");
            // Ten alternating changes: i = 0, 2, 4, 6, 8 enter Gameplay and each odd i goes to
            // GameOver, giving five rounds lost.
            for (int i = 0; i < 10; i++) game.ChangeState(i % 2 == 0 ? GameState.Gameplay : GameState.GameOver);
            game.ChangeState(GameState.Menu);
            // The old canvas is kept so the wait ends only on a newly loaded menu, not on the one
            // already up.
            Assert.True(game.RunUntil(() => GameObject.Find("MenuCanvas") != null && GameObject.Find("MenuCanvas") != menu));
        }

        // Once a level loads, its loading window's and briefing's buttons and a tap into Gameplay: the scene in play and the level of its settings.
        private static (string, int) Playing(GameHost game)
        {
            Assert.True(game.RunUntil(() => game.State == GameState.PreGameplay));
            Assert.True(game.Play());
            // Single throws unless exactly one loaded scene context belongs to a level_ scene, so
            // a leftover level scene fails the test here.
            SceneContext level = Object.FindObjectsOfType<SceneContext>().Single(c => c.gameObject.scene.name.StartsWith("level_"));
            // Returns the scene name and the level number from that level's own settings, so the
            // tests can check that both agree.
            return (level.gameObject.scene.name, level.Container.Resolve<LevelSettingsManager>().GetLevelSettings().Level);
        }

        // The level in play lost or won: its window shown.
        private static void End<T>(GameHost game, object signal) where T : IWindow
        {
            // Fired on the loaded level's SignalBus rather than the host's, then waited for with a
            // limit of 600.
            LevelHost.LoadedLevel().Resolve<SignalBus>().Fire(signal);
            Assert.True(game.RunUntil(() => game.IsShown<T>(), 600));
        }

        [Fact]
        public void PreviousLevelButton_ThroughTheBriefing_PlaysTheLevelBefore_UntilWon_ThenTheCurrentOne()
        {
            using GameHost game = Menu(7);
            // Level scenes loaded from here on are built as LevelHost.SmallLevel.
            LevelHost.OnLevelScene(LevelHost.SmallLevel);
            ISaveStorage storage = game.Resolve<ISaveManager>().GetActiveStorage();
            GameObject previous = GameObject.Find("MenuCanvas/PreviousLevel");

            // One press is expected to open the briefing, hide the button, record the Previous
            // type and set the first-event flag in storage.
            Program.Click(previous);

            Assert.True(game.IsShown<BriefingWindow>());
            Assert.False(previous.activeSelf);
            Assert.Equal(ELevelType.Previous, storage.GetTypeLevel());
            Assert.True(storage.GetFirstEvent());
            game.Click<BriefingWindow>("Play");
            // With current level 7, the previous button plays level_6, and its settings also say
            // 6.
            Assert.Equal(("level_6", 6), Playing(game));
            End<FailWindow>(game, new DevModeCommandSignal { Command = DevModeCommandSignal.ECommand.Lost });
            // A replay after a loss passes through the restart window and still plays level 6.
            game.Click<FailWindow>("Replay");
            game.Click<RestartWindow>("Replay");
            Assert.Equal(("level_6", 6), Playing(game));
            End<WinWindow>(game, new AllGoalsCompletedSignal());
            // Winning the previous level leaves the saved current level at 7 instead of advancing
            // it.
            Assert.Equal(7, storage.GetCurrentLevel());
            game.Click<WinWindow>("Replay");
            game.Click<RestartWindow>("Replay");
            Assert.Equal(("level_6", 6), Playing(game));
            End<WinWindow>(game, new AllGoalsCompletedSignal());
            // Play from the win window leaves previous-level mode and loads the current level 7.
            game.Click<WinWindow>("Play");
            Assert.Equal(("level_7", 7), Playing(game));
        }

        [Fact]
        public void PreviousLevelButton_PastTheLastLevel_SaysMoreIsComing_IsHiddenBeforeTheFirst_AndWantsALife()
        {
            // At saved level 79 the press shows the coming-soon window instead of the briefing.
            using (GameHost game = Menu(79))
            {
                Program.Click(GameObject.Find("MenuCanvas/PreviousLevel"));
                Assert.True(game.IsShown<ComingSoonWindow>());
                Assert.False(game.IsShown<BriefingWindow>());
            }
            using (Menu(0))
            {
                // At level 0 there is no level before it, so the button is not active.
                Assert.Null(GameObject.Find("MenuCanvas/PreviousLevel"));
            }
            // With no life left each button's press still decides the level that the briefing after NotLifeWindow's Restore plays.
            LevelHost.OnLevelScene(LevelHost.SmallLevel);
            using (GameHost game = Menu(7))
            {
                // With all lives gone, the press opens NotLifeWindow instead of the briefing;
                // Restore then opens the briefing for the level the press chose.
                LivesLost(game);
                Program.Click(GameObject.Find("MenuCanvas/PreviousLevel"));
                Assert.True(game.IsShown<NotLifeWindow>());
                Assert.False(game.IsShown<BriefingWindow>());
                game.Click<NotLifeWindow>("Restore");
                // The label is chapter level/15+1 and number level%15+1: level 6 gives 0+1 = 1 and
                // 6+1 = 7, hence Level 1.7.
                Assert.Equal("Level 1.7", game.Text<BriefingWindow>("LevelNum"));
                game.Click<BriefingWindow>("Play");
                Assert.Equal(("level_6", 6), Playing(game));
            }
            using (GameHost game = Menu(78))
            {
                ISaveStorage storage = game.Resolve<ISaveManager>().GetActiveStorage();
                LivesLost(game);
                // Dev mode is switched on through its signal, which is what shows the random
                // button at level 78.
                game.Resolve<SignalBus>().Fire(new DevModeChangedSignal { Flag = true });
                // Presses repeat, at most 50 times, until NotLifeWindow is up and the pick is 15
                // or more, so the pick lies outside chapter 0.
                for (int i = 0; i < 50 && !(game.IsShown<NotLifeWindow>() && storage.GetRandomLevel() >= 15); i++) Program.Click(GameObject.Find("MenuCanvas/RandomLevel"));
                int level = storage.GetRandomLevel();
                game.Click<NotLifeWindow>("Restore");
                // For example, a pick of 17 gives 17/15+1 = 2 and 17%15+1 = 3, so the label reads
                // Level 2.3.
                Assert.Equal($"Level {level / 15 + 1}.{level % 15 + 1}", game.Text<BriefingWindow>("LevelNum"));
                game.Click<BriefingWindow>("Play");
                Assert.Equal(("level_" + level, level), Playing(game));
            }
        }

        [Fact]
        public void RandomLevelButton_ShownInDevModePastTheLastLevel_PicksALoadedLevelToPlay_AndPlaysIt()
        {
            using GameHost game = Menu(78);
            ISaveStorage storage = game.Resolve<ISaveManager>().GetActiveStorage();
            // Without dev mode the random button is not found.
            Assert.Null(GameObject.Find("MenuCanvas/RandomLevel"));
            game.Resolve<SignalBus>().Fire(new DevModeChangedSignal { Flag = true });
            GameObject random = GameObject.Find("MenuCanvas/RandomLevel");
            Assert.NotNull(random);

            // Up to 20 presses until the briefing appears; a single press is not relied on to open
            // it.
            for (int i = 0; i < 20 && !game.IsShown<BriefingWindow>(); i++) Program.Click(random);

            Assert.True(game.IsShown<BriefingWindow>());
            Assert.Equal(ELevelType.Random, storage.GetTypeLevel());
            // The pick stays within 1 to 59.
            Assert.InRange(storage.GetRandomLevel(), 1, 59);
            // Going to Map and back rebuilds the menu; the button is still found, so dev mode
            // outlasts a menu reload.
            game.Resolve<WindowManager>().Hide<BriefingWindow>();
            GameObject menu = GameObject.Find("MenuCanvas");
            game.ChangeState(GameState.Map);
            game.ChangeState(GameState.Menu);
            Assert.True(game.RunUntil(() => GameObject.Find("MenuCanvas") != null && GameObject.Find("MenuCanvas") != menu));
            random = GameObject.Find("MenuCanvas/RandomLevel");
            Assert.NotNull(random);

            // It plays the random level, numbered in its own chapter (one past the saved chapter 0); a map stand pressed twice later plays the current level.
            LevelHost.OnLevelScene(LevelHost.SmallLevel);
            // Map scenes for chapter 0 get their test build, so the fail window's Map button has a
            // map to land on.
            MapScene.On(0);
            // Same bounded loop as above: it stops once the briefing is shown for a pick of 15 or
            // more.
            for (int i = 0; i < 50 && !(game.IsShown<BriefingWindow>() && storage.GetRandomLevel() >= 15); i++) Program.Click(random);
            int level = storage.GetRandomLevel();
            Assert.Equal($"Level {level / 15 + 1}.{level % 15 + 1}", game.Text<BriefingWindow>("LevelNum"));
            game.Click<BriefingWindow>("Play");
            Assert.Equal(("level_" + level, level), Playing(game));
            End<FailWindow>(game, new DevModeCommandSignal { Command = DevModeCommandSignal.ECommand.Lost });
            // From the fail window to the map, where the first press on stand Level3 selects it
            // and the second starts it, playing level 3 rather than the random pick.
            game.Click<FailWindow>("Map");
            const string stand = "MapCanvas/Scroll/Content/Level3";
            Assert.True(game.RunUntil(() => GameObject.Find(stand) != null));
            Program.Click(GameObject.Find(stand));
            Program.Click(GameObject.Find(stand));
            Assert.Equal(("level_3", 3), Playing(game));
        }
    }
}
