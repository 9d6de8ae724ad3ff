/*
 * Drives the menu's dev-mode switches and the dev Restart command. A toggle sets the dev flag,
 * which brings up buttons that add coins, stars, bonuses and boosters. A hints toggle shows a flag
 * that was set before the menu loaded. A Restart signal closes the pause window and reloads the
 * level. Each test boots its own host, adds extra objects through TestScene.On before the menu
 * scene loads, and turns on ShowDevModeSwitcher in the configure callback.
 */
using Game.Helpers;
using Game.Helpers.DevModeManager;
using Game.Managers.BonusManager;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BoosterManager;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.CoinManager;
using Game.Managers.GameManager;
using Game.Managers.StarManager;
using Game.Tests.Support;
using Game.UI.Buttons;
using Game.UI.Windows;
using Game.UI.Windows.PauseWindow;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Game.Tests.Menu
{
    public class DevModeTests
    {
        [Fact]
        public void TheDevSwitch_ShowsTheDevButtons_WhichGiveCoinsStarsBonusesAndBoosters()
        {
            // Filled in by the scene builder, so it stays null until the menu scene has actually
            // loaded; the test flips it afterwards.
            Toggle toggle = null;
            using GameHost game = MenuScene.Start(g => TestScene.On("menu", s =>
            {
                toggle = s.Add<Toggle>("MenuCanvas/Dev/Switch");
                // The switcher and the Bonuses command button are added on top of the standard
                // build; the Gems and Stars buttons come from MenuScene.Build.
                s.Add<DevModeSwitcher>("MenuCanvas/Dev/Switch", "_toggle", toggle, "_buttonType", DevModeButtons.DevMode);
                s.Add<UIDevCommandButton>("MenuCanvas/Dev/Bonuses", "Button", s.Add<Button>("MenuCanvas/Dev/Bonuses"), "Command", DevModeCommandSignal.ECommand.Bonuses);
            }), () => PackServer.Installer<DevModeManagerInstaller>().ShowDevModeSwitcher = true);
            // GameObject.Find skips inactive objects, so null here means the dev buttons are
            // hidden while the switch is off.
            Assert.Null(GameObject.Find("MenuCanvas/Dev/Gems"));
            Assert.Null(GameObject.Find("MenuCanvas/Dev/Bonuses"));

            // Setting isOn raises the toggle's value-changed event; the flag check below shows the
            // switcher turns that into dev mode.
            toggle.isOn = true;

            Assert.True(game.Resolve<DevModeManager>().DevModeFlag);
            int coins = game.Resolve<CoinManager>().GetCount();
            Program.Click(GameObject.Find("MenuCanvas/Dev/Gems"));
            Program.Click(GameObject.Find("MenuCanvas/Dev/Stars"));
            // Gems is checked as a gain of 1000 over the starting coins, while stars are compared
            // to an absolute 5 rather than a delta.
            Assert.Equal((coins + 1000, 5), (game.Resolve<CoinManager>().GetCount(), game.Resolve<StarManager>().GetCount()));
            int hammers = game.Resolve<BonusManager>().GetBonus(BonusType.MultifunctionalHammer).Settings.CountBonus;
            int speed = game.Resolve<BoosterManager>().GetBooster(BoosterType.Acceleration).Settings.CountBooster;
            // A single Bonuses command raises both the hammer bonus and the acceleration booster
            // by 10, measured against the counts read just before.
            Program.Click(GameObject.Find("MenuCanvas/Dev/Bonuses"));
            Assert.Equal(hammers + 10, game.Resolve<BonusManager>().GetBonus(BonusType.MultifunctionalHammer).Settings.CountBonus);
            Assert.Equal(speed + 10, game.Resolve<BoosterManager>().GetBooster(BoosterType.Acceleration).Settings.CountBooster);

            // Turning the switch off hides the dev buttons again.
            toggle.isOn = false;
            Assert.Null(GameObject.Find("MenuCanvas/Dev/Gems"));
        }

        [Fact]
        public void TheHintsSwitch_OfAMenuOpenedWithHintsOff_LeavesDevModeOff()
        {
            using GameHost game = MenuScene.Start(g =>
            {
                // As after F11: tutorials and hints off, dev mode still off.
                g.Resolve<DevModeManager>().DisableTutorsAndHintsFlag = true;
                TestScene.On("menu", s => s.Add<DevModeSwitcher>("MenuCanvas/Dev/Hints", "_toggle", s.Add<Toggle>("MenuCanvas/Dev/Hints"), "_buttonType", DevModeButtons.HintsAndTutors));
            }, () => PackServer.Installer<DevModeManagerInstaller>().ShowDevModeSwitcher = true);

            // The hints toggle comes up on because the flag was set in prepare, before the menu
            // was built; dev mode stays off, so the dev buttons stay hidden.
            Assert.True(GameObject.Find("MenuCanvas/Dev/Hints").GetComponent<Toggle>().isOn);
            Assert.False(game.Resolve<DevModeManager>().DevModeFlag);
            Assert.Null(GameObject.Find("MenuCanvas/Dev/Gems"));
        }

        [Fact]
        public void TheDevRestart_ClosesThePauseWindow_AndLoadsTheLevelAgain()
        {
            // The pause window is opened by hand so the test can see the Restart command close it.
            using var level = LevelHost.Playing(build: LevelHost.SmallLevel);
            level.Resolve<WindowManager>().Show<PauseWindow>();

            // The command goes straight onto the bus, with no button involved.
            level.Resolve<SignalBus>().Fire(new DevModeCommandSignal { Command = DevModeCommandSignal.ECommand.Restart });

            Assert.False(level.IsShown<PauseWindow>());
            // LevelLoading is reached as soon as the signal fires; PreGameplay comes only after
            // the reload, so it is awaited with a limit of 600.
            Assert.Equal(GameState.LevelLoading, level.State);
            Assert.True(level.RunUntil(() => level.State == GameState.PreGameplay, 600));
        }
    }
}
