/*
 * Drives the bonus and menu windows through their buttons on a running game: wallpaper picking,
 * the cabinet purchase confirm, paged dialogues and the menu chest tutorial. Each test opens a
 * game at the menu or in the menu scene and shows a window through the window manager. It then
 * clicks named children and checks window state, texts, signals and stored progress. Settle is
 * called between steps whose effects the windows apply later, and before clicking windows that
 * were just shown.
 */
using System.Collections.Generic;
using System.Linq;
using Game.FSMCustom;
using Game.Managers.Cabinet;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.DialogueSystem;
using Game.Tests.Support;
using Game.UI.Buttons.Signals;
using Game.UI.LevelChest;
using Game.UI.Windows.DialogueWindow;
using Game.UI.Windows.Interfaces;
using Game.UI.Windows.MenuTutorialWindow;
using Game.UI.Windows.Wallpapers;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Game.Tests.Windows
{
    public class BonusWindowsTests
    {
        [Fact]
        public void Wallpaper_PickedAndConfirmed_TheWindowsOnlyCallFailsTheWayTheCodeCatchesIt()
        {
            using var game = WindowKit.AtMenu();
            var windows = game.Windows();
            // Cleared so that the log assertion below only sees lines from this wallpaper flow.
            game.Log.Clear();

            windows.Show<WallpaperBonusWindow>();
            game.Click<WallpaperBonusWindow>("Wallpaper2");
            game.Click<WallpaperBonusWindow>("Yes");
            Assert.True(game.IsShown<WallpaperConfirmWindow>());
            Assert.Equal("Set this picture as your desktop wallpaper?", game.Text<WallpaperConfirmWindow>("Confirm"));
            game.Settle();
            game.Click<WallpaperConfirmWindow>("Yes");

            Assert.False(game.IsShown<WallpaperConfirmWindow>());
            // The confirm closes either way. The log must carry the chosen picture's path or an
            // exception message, and either line passes.
            Assert.Contains(game.Log, l => l.Contains("Wallpapers/2.jpg") || l.Contains("Exception"));
            game.Click<WallpaperBonusWindow>("Exit");
            // Exit on the bonus window leaves no window open, so the confirm did not linger behind
            // it.
            Assert.Empty(windows.OpenedWindows);
        }

        [Fact]
        public void CabinetConfirm_ShowsTheItemAndPrice_RefusesWhatTheStarsDoNotPayFor()
        {
            using var game = WindowKit.AtMenu();
            var cabinet = game.Resolve<CabinetManager>();

            game.Windows().Show<CabinetConfirmWindow>("armchair", 3);
            Assert.Equal("3", game.Text<CabinetConfirmWindow>("Price"));
            // With too few stars to pay the price of 3, Yes keeps the confirm open and the item
            // stays locked.
            game.Click<CabinetConfirmWindow>("Yes");
            Assert.True(game.IsShown<CabinetConfirmWindow>());
            Assert.False(cabinet.IsUnlocked("armchair"));
            game.Click<CabinetConfirmWindow>("No");
            Assert.False(game.IsShown<CabinetConfirmWindow>());
        }

        [Fact]
        public void Dialogue_PagesThroughItsNodes_ThenTheOpeningActionFinishes()
        {
            using var game = WindowKit.AtMenu();
            // Registers a two-node dialogue under the id camp in the installer's asset before the
            // action looks it up.
            PackServer.Installer<DialogueSystemInstaller>().DialogueAsset.Dialogues.Add(new Dialogue {Id = "camp", Nodes = new[]
                {
                    new DialogueNode {LocalKit = "ui.window.pause.pause", Character = ECharacter.Left, Background = "Camp", LeftCharacter = "Ann", RightCharacter = "Bob"},
                    new DialogueNode {LocalKit = "ui.mainmenu.profiles", Character = ECharacter.Right, Background = "Camp", LeftCharacter = "Ann", RightCharacter = "Bob"}
                }});
            var action = new OpenDialogue();
            action.DialogueId.Value = "camp";
            // The action needs the window manager set as its option before OnEnter can open the
            // dialogue window.
            action.SetOption(game.Windows());

            action.OnEnter();
            Text text = game.Find<DialogueWindow>("DialogueText/Text").GetComponent<Text>();
            // The first node speaks for the left character, so the text is mirrored with an x
            // scale of -1; the right-hand node restores 1. Node keys resolve through localisation,
            // for example ui.window.pause.pause to Pause.
            Assert.Equal(("Pause", -1f), (text.text, text.transform.localScale.x));
            game.Click<DialogueWindow>("Next");
            Assert.Equal(("Profiles", 1f), (text.text, text.transform.localScale.x));
            // NextOnText on the last node closes the window, but the action reports Finished only
            // after a settle.
            game.Click<DialogueWindow>("NextOnText");
            Assert.False(game.IsShown<DialogueWindow>());
            Assert.False(action.Finished);
            game.Settle();
            Assert.True(action.Finished);
        }

        [Fact]
        public void MenuTutorial_PointsAtTheChestOnce_CloseGivesItBackAndEnablesPlay()
        {
            using var game = Menu.MenuScene.Start();
            var windows = game.Windows();
            var storage = game.Resolve<ISaveManager>().GetActiveStorage();
            var play = new List<bool>();
            game.Resolve<SignalBus>().Subscribe<EnablePlayButtonSignal>(s => play.Add(s.Flag));
            // The menu holds exactly one chest, active or not. Its parent is kept so the test can
            // check that the chest is put back.
            UILevelChest chest = GameObject.Find("MenuCanvas").GetComponentsInChildren<UILevelChest>(true).Single();
            Transform home = chest.transform.parent;

            windows.Show<MenuTutorialWindow>("ui.window.chest.open", chest);
            Assert.Equal("Open", game.Text<MenuTutorialWindow>("Text"));
            // While the tutorial is up, the chest is moved under the window's Safe node.
            Assert.Equal(game.Find<MenuTutorialWindow>("Safe").transform, chest.transform.parent);
            game.Settle();
            Assert.True(storage.GetIsTutorialAlreadyVisible("ui.window.chest.open"));
            // After settling, the tutorial is stored as seen and the play button has been disabled
            // once.
            Assert.Equal(new[] {false}, play);

            game.Click<MenuTutorialWindow>("Close");
            Assert.Equal(home, chest.transform.parent);
            // Close returns the chest to its parent and enables play again, which gives the
            // false-then-true sequence.
            Assert.Equal(new[] {false, true}, play);
            Assert.False(game.IsShown<MenuTutorialWindow>());
        }
    }
}
