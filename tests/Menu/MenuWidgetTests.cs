/*
 * Tests of the main menu's widgets. Each test starts a fresh menu through MenuScene.Start,
 * optionally with a callback that prepares managers or saved storage before the menu appears, and
 * `using` disposes the host at the end. Widgets are found by their scene path and read through
 * their Text or Image components. They are driven by Program.Click, by managers or storage
 * resolved from the host, or by game state changes followed by engine frames. Assertions compare
 * displayed text with fixed values or localized strings, and check which window the host reports
 * as shown.
 */
using Game.Managers.CoinManager;
using Game.Managers.GameManager;
using Game.Managers.LifesManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.StarManager;
using Game.Systems.LocalizationSystem;
using Game.Tests.Support;
using Game.UI.Windows;
using Game.UI.Windows.AchievementDisplay;
using Game.UI.Windows.BuyLifeWindow;
using Game.UI.Windows.ChestLevelWindow;
using Game.UI.Windows.ChestStarWindow;
using Game.UI.Windows.DifficultySwitchWindow;
using Game.UI.Windows.ExitWindow;
using Game.UI.Windows.LeaderBoardWindow;
using Game.UI.Windows.PauseWindow;
using Game.UI.Windows.PremiumMarketWindow;
using Game.UI.Windows.ProfileWindow;
using Game.UI.Windows.SettingsWindow;
using Game.UI.Windows.Wallpapers;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Menu
{
    public class MenuWidgetTests
    {
        /// <summary>
        /// GameObject.Find returns null for a path that is missing or inactive, so the tests can
        /// assert that a hidden widget is absent.
        /// </summary>
        private static GameObject At(string path) => GameObject.Find(path);

        /// <summary>
        /// Throws if the object or its Text is missing, so it is only used where the widget must
        /// exist.
        /// </summary>
        private static string TextAt(string path) => At(path).GetComponent<Text>().text;

        /// <summary>
        /// Expected strings come from the host's own localization system with the same format
        /// arguments, so assertions follow the active language rather than fixed wording.
        /// </summary>
        private static string Localized(GameHost game, string key, params string[] args) => game.Resolve<LocalizationSystem>()._(key, args);

        [Fact]
        public void CoinDisplay_ShowsTheBalance_FollowsIt_AndOpensTheMarket()
        {
            using GameHost game = MenuScene.Start();

            // The starting balance is 100. Raising it by 25 must update the count to 125 with no
            // frame run in between, so the display reacts to the manager at once.
            Assert.Equal("100", TextAt("MenuCanvas/Safe/CoinDisplay/Count"));
            game.Resolve<CoinManager>().Increase(25);
            Assert.Equal("125", TextAt("MenuCanvas/Safe/CoinDisplay/Count"));
            Program.Click(At("MenuCanvas/Safe/CoinDisplay/Add"));
            Assert.True(game.IsShown<PremiumMarketWindow>());
        }

        [Fact]
        public void LifeWidgets_ShowTheCountTheTimerAndInfinity_AndRestoreOpensTheLifeShop()
        {
            using GameHost game = MenuScene.Start();
            // With full lives the count reads 5, the localized "full" label is shown and no timer
            // exists. Restore opens no shop while nothing is missing.
            Assert.Equal("5", TextAt("MenuCanvas/Safe/LifeCounter/Count"));
            Assert.Equal(Localized(game, "ui.mainmenu.fullheart"), TextAt("MenuCanvas/Safe/LifeCounter/Full"));
            Assert.Null(At("MenuCanvas/Safe/LifeCounter/Timer"));
            Program.Click(At("MenuCanvas/Safe/LifeCounter/Restore"));
            Assert.False(game.IsShown<BuyLifeWindow>());

            // A game over costs one life, and after one frame the count is 4, the timer reads
            // 29:59 and the full label is gone. Plus then opens the life shop.
            game.ChangeState(GameState.GameOver);
            EngineLoop.Frame();
            Assert.Equal("4", TextAt("MenuCanvas/Safe/LifeCounter/Count"));
            Assert.Equal("29:59", TextAt("MenuCanvas/Safe/LifeCounter/Timer"));
            Assert.Null(At("MenuCanvas/Safe/LifeCounter/Full"));
            Program.Click(At("MenuCanvas/Safe/LifeCounter/Plus"));
            Assert.True(game.IsShown<BuyLifeWindow>());

            // Two hours of infinite lives clear the count text, show the infinity icon and switch
            // the timer to an hours format, 01:59:59 after one frame.
            game.Resolve<LifesManager>().AddInfinityLifeHours(2);
            EngineLoop.Frame();
            Assert.Equal("", TextAt("MenuCanvas/Safe/LifeCounter/Count"));
            Assert.NotNull(At("MenuCanvas/Safe/LifeCounter/Infinity"));
            Assert.Equal("01:59:59", TextAt("MenuCanvas/Safe/LifeCounter/Timer"));
        }

        [Fact]
        public void LevelChest_OpensOnceEveryTenCompletedLevels()
        {
            using GameHost game = MenuScene.Start(g => MenuScene.Complete(g, 0, 5));
            // Before enough levels are done, the chest shows the localized "need level 10" text
            // and has no open button.
            Assert.Equal(Localized(game, "ui.window.chest.needlevel", "10"), TextAt("MenuCanvas/Safe/LevelChest/Count"));
            Assert.Null(At("MenuCanvas/Safe/LevelChest/OpenButton"));

            // More completions, a saved current level and a trip to the map and back to the menu
            // rebuild the widget. RunUntil then waits for the open button to appear.
            MenuScene.Complete(game, 5, 9);
            game.Resolve<ISaveManager>().GetActiveStorage().SetCurrentLevel(3);
            game.ChangeState(GameState.Map);
            game.ChangeState(GameState.Menu);
            Assert.True(game.RunUntil(() => At("MenuCanvas/Safe/LevelChest/OpenButton") != null));
            Assert.Equal(Localized(game, "ui.window.chest.get"), TextAt("MenuCanvas/Safe/LevelChest/Count"));

            // Opening the chest shows its window, removes the button and moves the target to level
            // 20, so a chest is earned once per ten levels.
            Program.Click(At("MenuCanvas/Safe/LevelChest/OpenButton"));
            Assert.True(game.IsShown<ChestLevelWindow>());
            Assert.Null(At("MenuCanvas/Safe/LevelChest/OpenButton"));
            Assert.Equal(Localized(game, "ui.window.chest.needlevel", "20"), TextAt("MenuCanvas/Safe/LevelChest/Count"));
        }

        [Fact]
        public void StarChest_FliesInANewStar_AndOpensAtTheMaximum()
        {
            using GameHost game = MenuScene.Start(g =>
            {
                // Three stars are given with the collect-star event pending, so the counter first
                // shows 2/10 and the new star flies in within 120 frames to reach 3/10.
                g.Resolve<StarManager>().Increase(3);
                g.Resolve<ISaveManager>().GetActiveStorage().SetCollectStarEvent(true);
            });
            ISaveStorage storage = game.Resolve<ISaveManager>().GetActiveStorage();
            Assert.Equal("2/10", TextAt("MenuCanvas/Safe/StarChest/Count"));
            Assert.True(game.RunUntil(() => TextAt("MenuCanvas/Safe/StarChest/Count") == "3/10", 120));
            // The fly-in clears the pending event and sets the first-star event. The fill is 3/10
            // = 0.3, checked to three decimals.
            Assert.False(storage.GetCollectStarEvent());
            Assert.True(storage.GetFirstStarEvent());
            Assert.Equal(0.3f, At("MenuCanvas/Safe/StarChest/Fill").GetComponent<Image>().fillAmount, 3);

            // Seven more stars reach 10, which replaces the count with the localized "open" text
            // and makes the open button clickable.
            game.Resolve<StarManager>().Increase(7);
            Assert.Equal(Localized(game, "ui.window.chest.open"), TextAt("MenuCanvas/Safe/StarChest/Count"));
            Program.Click(At("MenuCanvas/Safe/StarChest/OpenButton"));
            Assert.True(game.IsShown<ChestStarWindow>());
        }

        [Fact]
        public void MenuButtons_OpenTheirWindows()
        {
            using GameHost game = MenuScene.Start(g => g.Resolve<ISaveManager>().GetActiveStorage().SetCurrentLevel(6));
            var windows = game.Resolve<WindowManager>();
            // Clicks a button, asserts its window is shown (with the button path as the failure
            // message), hides it, then waits up to 60 frames for no window to be open, so each
            // click starts from a clear menu.
            void Opens<T>(string button) where T : Game.UI.Windows.Interfaces.IWindow
            {
                Program.Click(At(button));
                Assert.True(game.IsShown<T>(), button);
                windows.Hide<T>();
                game.RunUntil(() => windows.OpenedWindows.Count == 0, 60);
            }

            // Settings sits on the instantiated MainMenuButtons prefab; the other buttons sit
            // directly on MenuCanvas.
            Opens<SettingsWindow>("MainMenuButtons(Clone)/Settings");
            Opens<UiAchievementsWindow>("MenuCanvas/Achievements");
            Opens<LeaderBoardWindow>("MenuCanvas/LeaderBoard");
            Opens<WallpaperBonusWindow>("MenuCanvas/Wallpapers");
            Opens<ExitSimpleWindow>("MenuCanvas/Exit");
            Opens<DifficultySwitchWindow>("MenuCanvas/Difficulty");
            Opens<PremiumMarketWindow>("MenuCanvas/Market");
        }

        [Fact]
        public void SoundToggles_FollowTheAudioSettings()
        {
            using GameHost game = MenuScene.Start();
            // The pause window is shown directly, and its icons are looked up inside that window's
            // instance.
            game.Resolve<WindowManager>().Show<PauseWindow>();
            Image music = game.Find<PauseWindow>("Music/IconM").GetComponent<Image>();
            Image sound = game.Find<PauseWindow>("Sound/IconS").GetComponent<Image>();
            Assert.Equal(("MusicOn", "SoundOn"), (music.sprite.name, sound.sprite.name));

            // Each icon swaps as soon as its own flag changes, with no frame run. Turning sound
            // off and music back on changes both icons independently.
            var settings = game.Resolve<Game.Systems.AudioSettings.AudioSettings>();
            settings.MusicEnabled = false;
            Assert.Equal(("MusicOff", "SoundOn"), (music.sprite.name, sound.sprite.name));
            settings.SoundEnabled = false;
            settings.MusicEnabled = true;
            Assert.Equal(("MusicOn", "SoundOff"), (music.sprite.name, sound.sprite.name));
        }

        [Fact]
        public void ProfileButton_ShowsTheActiveProfile_AndFollowsANewOne()
        {
            using GameHost game = MenuScene.Start();
            // The default profile shows the localized player name on the profile button.
            Assert.Equal(Localized(game, "ui.menu.player"), TextAt("MainMenuButtons(Clone)/Profile/Name"));

            // A profile named "Ann" is created through the profile window and then the
            // create-profile window's input field. The button's name must follow the new active
            // profile.
            Program.Click(At("MainMenuButtons(Clone)/Profile"));
            Assert.True(game.IsShown<ProfileWindow>());
            game.Click<ProfileWindow>("Create");
            game.Find<CreateProfileWindow>("Name").GetComponent<InputField>().text = "Ann";
            game.Click<CreateProfileWindow>("Create");

            Assert.Equal("Ann", TextAt("MainMenuButtons(Clone)/Profile/Name"));
        }

        [Fact]
        public void LogoAndBackground_AreChosenFromTheFilesAndTheProgress()
        {
            using GameHost game = MenuScene.Start();

            // The logo texture width, the ribbon texture height and the background sprite's name
            // show which image files and which background were picked.
            Assert.Equal(4, At("MenuCanvas/Logo").GetComponent<Image>().sprite.texture.width);
            Assert.Equal(1, At("MenuCanvas/Logo/Ribbon").GetComponent<Image>().sprite.texture.height);
            Assert.Equal("Meadow", At("MenuCanvas/MenuBackground").GetComponent<Image>().sprite.name);
        }
    }
}
