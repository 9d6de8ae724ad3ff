/*
 * Plays the cabinet screen from the menu: decorations are bought with stars earned on levels,
 * through a confirm window, and stay bought for each save profile separately. OnCabinet registers
 * a built cabinet scene that is loaded when the Cabinet state is entered. OpenCabinet starts the
 * menu with that scene and any prepared progress, clicks the cabinet button and waits for the
 * header to appear. The star balance is read from the header text.
 */
using Game.Managers.Cabinet;
using Game.Managers.GameManager;
using Game.Managers.SaveManager.Interfaces;
using Game.Tests.Support;
using Game.UI.Cabinet;
using Game.UI.GameCanvas;
using Game.UI.MainMenu;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Menu
{
    public class CabinetTests
    {
        private static readonly string[] Items = { "Lamp", "Carpet", "Clock" };

        /// <summary>The cabinet scene: the header with the star balance, a buy button per item over its old and new look in the room, the menu button.</summary>
        private static void OnCabinet()
        {
            TestScene.On("cabinet", s =>
            {
                s.Add<Canvas>("CabinetCanvas");
                s.Add<UiCabinetCanvas>("CabinetCanvas");
                GameObject fx = s.At("OpenFX");
                fx.SetActive(false);
                // The controller gets the inactive OpenFX object and the header and balance texts
                // by field name; the purchase test waits for a clone of OpenFX to appear and then
                // go.
                s.Add<CabinetController>("CabinetCanvas/Header", "OpenFX", fx, "_cabinetHeaderText", s.Add<Text>("CabinetCanvas/Header"),
                    "_starBalanceText", s.Add<Text>("CabinetCanvas/Header/Balance"));
                // Each item gets an old and a new look in the room, two units apart per item, and
                // a button whose controller holds both looks (old first) and its price text.
                for (int i = 0; i < Items.Length; i++)
                {
                    var looks = new GameObject[2];
                    foreach (ECabinetComponent state in new[] { ECabinetComponent.Old, ECabinetComponent.New })
                    {
                        GameObject look = s.At($"Room/{Items[i]}{state}");
                        look.transform.position = new Vector3(2 * i, 1, 0);
                        look.AddComponent<SpriteRenderer>();
                        look.AddComponent<CabinetComponent>().ComponentState = state;
                        looks[state == ECabinetComponent.Old ? 0 : 1] = look;
                    }
                    string path = "CabinetCanvas/Items/" + Items[i];
                    s.Add<Button>(path);
                    s.Add<UiCabinetIntemController>(path, "TargetObjects", looks, "Text", s.Add<Text>(path + "/Price"));
                }
                s.Add<UIMenuButton>("CabinetCanvas/Menu", "_button", s.Add<Button>("CabinetCanvas/Menu"));
            });
        }

        private static GameHost OpenCabinet(System.Action<GameHost> prepare = null)
        {
            GameHost game = MenuScene.Start(g =>
            {
                OnCabinet();
                prepare?.Invoke(g);
            });
            Program.Click(GameObject.Find("MenuCanvas/Cabinet"));
            Assert.Equal(GameState.Cabinet, game.State);
            Assert.True(game.RunUntil(() => GameObject.Find("CabinetCanvas/Header/Balance") != null));
            return game;
        }

        /// <summary>
        /// Read afresh on each use, so it follows the balance text after every purchase.
        /// </summary>
        private static string Balance => GameObject.Find("CabinetCanvas/Header/Balance").GetComponent<Text>().text;

        [Fact]
        public void ADecoration_IsBoughtWithEarnedStars_ThroughTheConfirmWindow()
        {
            using GameHost game = OpenCabinet(g => MenuScene.Complete(g, 0, 4, 3));
            // Completing levels 0 to 3 with three stars each earns 4 × 3 = 12 stars; the lamp
            // costs 5, and its new look starts invisible.
            Assert.Equal("12", Balance);
            GameObject lamp = GameObject.Find("CabinetCanvas/Items/Lamp");
            Assert.Equal("5", GameObject.Find("CabinetCanvas/Items/Lamp/Price").GetComponent<Text>().text);
            Assert.Equal(0, GameObject.Find("Room/LampNew").GetComponent<SpriteRenderer>().color.a);

            // Clicking the item only opens the confirm window with the same price; stars are spent
            // on Yes.
            Program.Click(lamp);
            Assert.True(game.IsShown<CabinetConfirmWindow>());
            Assert.Equal("5", game.Find<CabinetConfirmWindow>("Price").GetComponent<Text>().text);
            game.Click<CabinetConfirmWindow>("Yes");

            Assert.False(game.IsShown<CabinetConfirmWindow>());
            // 12 − 5 = 7 stars remain, the bought item's button is deactivated, and an OpenFX
            // clone plays while the new look fades in.
            Assert.Equal("7", Balance);
            Assert.False(lamp.activeSelf);
            Assert.NotNull(GameObject.Find("OpenFX(Clone)"));
            // Within 180 frames the effect is gone and the new look is fully opaque, while the old
            // look is fully transparent.
            Assert.True(game.RunUntil(() => GameObject.Find("OpenFX(Clone)") == null && GameObject.Find("Room/LampNew").GetComponent<SpriteRenderer>().color.a == 1, 180));
            Assert.Equal(0, GameObject.Find("Room/LampOld").GetComponent<SpriteRenderer>().color.a);
            Assert.Equal(5, game.Resolve<CabinetManager>().GetSpendStars());
        }

        [Fact]
        public void TooFewStars_OpenNoConfirmWindow()
        {
            using GameHost game = OpenCabinet(g => MenuScene.Complete(g, 0, 3, 3));

            Program.Click(GameObject.Find("CabinetCanvas/Items/Carpet"));

            // With 3 × 3 = 9 stars the carpet opens no window, stays locked, and the balance is
            // unchanged.
            Assert.False(game.IsShown<CabinetConfirmWindow>());
            Assert.False(game.Resolve<CabinetManager>().IsUnlocked("Carpet"));
            Assert.Equal("9", Balance);
        }

        [Fact]
        public void BoughtDecorations_StayBoughtForTheirProfileOnly()
        {
            using GameHost game = OpenCabinet(g => MenuScene.Complete(g, 0, 4, 3));
            Program.Click(GameObject.Find("CabinetCanvas/Items/Lamp"));
            game.Click<CabinetConfirmWindow>("Yes");

            // After the restart the cabinet scene is registered again, and the common
            // first_start_app flag is set before the menu is reached.
            game.Restart();
            OnCabinet();
            game.Resolve<ISaveManager>().GetCommonStorage().Set("first_start_app", true);
            game.RunUntil(() => game.State == GameState.Menu);
            game.ChangeState(GameState.Cabinet);
            Assert.True(game.RunUntil(() => GameObject.Find("CabinetCanvas/Header/Balance") != null));
            Assert.Equal("7", Balance);
            // GameObject.Find returns only active objects, so the lamp's deactivated button reads
            // as null: the purchase survived the restart, with the balance still 7.
            Assert.Null(GameObject.Find("CabinetCanvas/Items/Lamp"));

            var saves = game.Resolve<ISaveManager>();
            // A newly created profile made active has no purchases and no stars, so the lamp
            // button is back and the balance is 0.
            saves.SetActiveStorage(saves.CreateStorage("Ann").FileName);
            Program.Click(GameObject.Find("CabinetCanvas/Menu"));
            game.RunUntil(() => game.State == GameState.Menu);
            game.ChangeState(GameState.Cabinet);
            Assert.True(game.RunUntil(() => GameObject.Find("CabinetCanvas/Header/Balance") != null && GameObject.Find("CabinetCanvas/Items/Lamp") != null));
            Assert.Equal("0", Balance);
        }
    }
}
