/*
 * Exercises the shop windows in a running GameHost. For the premium market it covers a store that
 * answers unpaid, no store at all, and a purchase completed from the test. It also covers buying
 * boosters, bonuses and lives for coins, with the gem shop opened when coins run short, plus the
 * booster unlock notice and both chest windows. Each test resolves managers from the host and
 * drives windows only through their named buttons. Every assertion then ties a click to a change
 * in coins, item counts, fired signals or which windows are shown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Game.Managers.ChestManager;
using Game.Managers.BonusManager;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BoosterManager;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.CoinManager;
using Game.Managers.GameManager;
using Game.Managers.LevelSettingsManager;
using Game.Managers.LifesManager;
using Game.Managers.LifesManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using Game.Managers.StarManager;
using Game.Tests.Support;
using Game.UI.BonusDisplay;
using Game.UI.Windows.BriefingWindow;
using Game.UI.Windows.BuyBonusWindow;
using Game.UI.Windows.BuyBoosterWindow;
using Game.UI.Windows.BuyLifeWindow;
using Game.UI.Windows.ChestLevelWindow;
using Game.UI.Windows.ChestStarWindow;
using Game.UI.Windows.GenericPopupWindow;
using Game.UI.Windows.Interfaces;
using Game.UI.Windows.PremiumMarketWindow;
using Game.UI.Windows.TutorialWindow.Signals;
using Game.UI.Windows.UnlockBoosterWindow;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Game.Tests.Windows
{
    public class ShopWindowsTests
    {
        [Fact]
        public void PremiumShop_FullGame_StoreAnswersUnpaid_OnlyATestsPurchaseUnlocks_RestoreAsksTheStore()
        {
            using var game = WindowKit.AtMenu();
            var windows = game.Windows();
            var unlocks = game.Signals<FullGameUnlockSignal>();
            // Clearing the log first means the RestorePurchases check below can only match an
            // entry written during this test.
            game.Log.Clear();
            // The price text and the purchase flow are checked only once the market reports it is
            // initialised.
            Assert.True(game.RunUntil(() => game.Resolve<Game.Systems.PremiumMarket.PremiumMarket>().IsInitialized()));

            windows.Show<PremiumMarketWindow>();
            Assert.Equal("Buy the full game for $0.99", game.Text<PremiumMarketWindow>("Price"));
            game.Click<PremiumMarketWindow>("Buy");
            // The store answers the purchase without payment: an error window opens over the shop,
            // which stays open, and no unlock signal fires.
            Assert.True(game.RunUntil(() => game.IsShown<ErrorWindow>(), 30));
            Assert.Equal("Purchase failed", game.Text<ErrorWindow>("Header"));
            Assert.True(game.IsShown<PremiumMarketWindow>());
            Assert.Empty(unlocks);
            windows.Hide<ErrorWindow>();

            game.Click<PremiumMarketWindow>("Restore");
            Assert.Contains(game.Log, l => l.StartsWith("RestorePurchases"));

            game.Click<PremiumMarketWindow>("Buy");
            // Only completing the "full_game" purchase unlocks: exactly one signal fires, the
            // saved full-game flag is set and the shop closes.
            StandInStore.CompletePurchaseForTest("full_game");
            Assert.Single(unlocks);
            Assert.True(game.Resolve<ISaveManager>().GetCommonStorage().GetFullGameStatus());
            Assert.False(game.IsShown<PremiumMarketWindow>());
        }

        [Fact]
        public void PremiumShop_WithoutAStore_SaysSoAndCloses_AndALevelsOfferOpensOncePerSession()
        {
            // The handler is added to EngineLoop.Resetting so the failure is set while the host is
            // being built, and removed right after so hosts built later are not given the same
            // failure.
            System.Action noStore = () => StandInStore.InitializationFailure = InitializationFailureReason.PurchasingUnavailable;
            EngineLoop.Resetting += noStore;
            using var game = WindowKit.AtMenu();
            EngineLoop.Resetting -= noStore;
            var windows = game.Windows();

            windows.Show<PremiumMarketWindow>();
            // With no store the price line shows a plain "Full version" label, and Buy reports "No
            // connection" and then closes the shop once settled.
            Assert.Equal("Full version", game.Text<PremiumMarketWindow>("Price"));
            game.Click<PremiumMarketWindow>("Buy");
            Assert.Equal("No connection", game.Text<ErrorWindow>("Header"));
            game.Settle();
            Assert.False(game.IsShown<PremiumMarketWindow>());
            windows.Hide<ErrorWindow>();

            // The HardGems offer shows the first time; once it is closed, a second Show in the
            // same session leaves it hidden.
            windows.Show<PremiumMarketWindow>(EPremiumMarketType.HardGems);
            game.Settle();
            Assert.True(game.IsShown<PremiumMarketWindow>());
            game.Click<PremiumMarketWindow>("Close");
            windows.Show<PremiumMarketWindow>(EPremiumMarketType.HardGems);
            game.Settle();
            Assert.False(game.IsShown<PremiumMarketWindow>());
        }

        [Fact]
        public void BuyForCoins_BoosterAndBonus_CoinsTaken_ItemCredited_TooFewCoinsOpensTheGemShop()
        {
            using var game = WindowKit.AtMenu();
            var windows = game.Windows();
            var coins = game.Resolve<CoinManager>();
            IBooster booster = game.Resolve<BoosterManager>().GetBooster(BoosterType.Acceleration);
            IBonus bonus = game.Resolve<BonusManager>().GetBonus(BonusType.MultifunctionalHammer);
            int boosters = booster.Settings.CountBooster, bonuses = bonus.Settings.CountBonus;
            // Sets the balance to exactly 200 whatever it was, e.g. 30 coins gets 170 added, which
            // pays for two 100-coin purchases and leaves nothing for a third.
            coins.Increase(100 - coins.GetCount() + 100);

            windows.Show<BuyBoosterWindow>(BoosterType.Acceleration);
            Assert.Equal(("x1", "100"), (game.Text<BuyBoosterWindow>("Count"), game.Text<BuyBoosterWindow>("Price")));
            game.Click<BuyBoosterWindow>("Buy");
            Assert.Equal((100, boosters + 1), (coins.GetCount(), booster.Settings.CountBooster));
            Assert.False(game.IsShown<BuyBoosterWindow>());

            // The bonus purchase goes through a UIBonusDisplay registered with
            // BonusDisplayRegisterSignal. The display is built here by hand: a RectTransform
            // panel, a sub-container whose SignalBus has ToggleBonusSlotSignal declared, then
            // Construct and Initialize.
            var panel = new GameObject("BonusDisplay", typeof(RectTransform));
            var display = panel.AddComponent<UIBonusDisplay>();
            DiContainer hud = game.Container.CreateSubContainer();
            hud.DeclareSignal<ToggleBonusSlotSignal>();
            display.Construct(null, game.Resolve<BonusManager>(), hud.Resolve<SignalBus>(), (RectTransform) panel.transform, game.Resolve<LevelSettingsManager>());
            display.Initialize();
            game.Resolve<SignalBus>().Fire(new BonusDisplayRegisterSignal {UIBonusDisplay = display});
            windows.Show<BuyBonusWindow>(BonusType.MultifunctionalHammer);
            game.Click<BuyBonusWindow>("Buy");
            Assert.Equal(0, coins.GetCount());
            // Coins drop at once, but the bonus count is awaited because it rises later.
            Assert.True(game.RunUntil(() => bonus.Settings.CountBonus == bonuses + 1));
            Assert.False(game.IsShown<BuyBonusWindow>());

            windows.Show<BuyBoosterWindow>(BoosterType.Acceleration);
            game.Click<BuyBoosterWindow>("Buy");
            // With no coins left the gem shop opens on top of the buy window, which stays open,
            // and no booster is credited.
            Assert.True(game.IsShown<PremiumMarketWindow>());
            Assert.True(game.IsShown<BuyBoosterWindow>());
            Assert.Equal(boosters + 1, booster.Settings.CountBooster);
        }

        [Fact]
        public void BuyLife_RefillsForCoins_OrOffersTheGemShop_NotLifeTurnsToPlayWhenALifeIsBack()
        {
            using var game = WindowKit.AtMenu();
            var windows = game.Windows();
            var lives = game.Resolve<LifesManager>();
            var coins = game.Resolve<CoinManager>();
            // Going through GameOver and back to Menu takes a life, so the life windows have
            // something to refill.
            game.ChangeState(GameState.GameOver);
            game.ChangeState(GameState.Menu);
            Assert.False(lives.IsFull);

            coins.Decrease(coins.GetCount());
            windows.Show<BuyLifeWindow>();
            Assert.Equal("50", game.Text<BuyLifeWindow>("Price"));
            game.Click<BuyLifeWindow>("Restore");
            // With zero coins Restore opens a popup, and leaving it leads to the gem shop while
            // lives stay short.
            Assert.True(game.RunUntil(() => game.IsShown<GenericPopupWindow>(), 60));
            game.Click<GenericPopupWindow>("Exit");
            Assert.True(game.IsShown<PremiumMarketWindow>());
            windows.Hide<PremiumMarketWindow>();
            Assert.False(lives.IsFull);

            // Adding exactly the 50-coin price lets the refill fill lives, empty the balance and
            // close the window.
            coins.Increase(50);
            game.Click<BuyLifeWindow>("Restore");
            Assert.True(lives.IsFull);
            Assert.Equal(0, coins.GetCount());
            Assert.False(game.IsShown<BuyLifeWindow>());

            windows.Show<NotLifeWindow>();
            Assert.Equal((false, true), (game.Find<NotLifeWindow>("Play").activeSelf, game.Find<NotLifeWindow>("Restore").activeSelf));
            // A life coming back through LifesChangedSignal swaps the buttons, showing Play and
            // hiding Restore, and Play moves on to the briefing.
            game.Resolve<SignalBus>().Fire(new LifesChangedSignal {Count = 1});
            Assert.Equal((true, false), (game.Find<NotLifeWindow>("Play").activeSelf, game.Find<NotLifeWindow>("Restore").activeSelf));
            game.Click<NotLifeWindow>("Play");
            Assert.False(game.IsShown<NotLifeWindow>());
            Assert.True(game.IsShown<BriefingWindow>());
        }

        [Fact]
        public void UnlockBooster_AnnouncesTheBooster()
        {
            using var game = WindowKit.AtMenu();
            game.Windows().Show<UnlockBoosterWindow>(BoosterType.StartPack, 1);
            Assert.Equal("New booster", game.Find<UnlockBoosterWindow>("Header").GetComponent<TMPro.TextMeshProUGUI>().text);
            // The label is compared with its raw text key.
            Assert.Equal("ui.window.buybooster.label.startpack", game.Text<UnlockBoosterWindow>("Label"));
            game.Click<UnlockBoosterWindow>("Get");
            Assert.False(game.IsShown<UnlockBoosterWindow>());
        }

        [Fact]
        public void Chests_OpenRollsTheItems_GetAppliesThem_StarChestSpendsTheStars()
        {
            using var game = Menu.MenuScene.Start();
            var windows = game.Windows();
            var coins = game.Resolve<CoinManager>();
            var stars = game.Resolve<StarManager>();
            // Reads the window's private _currentChestItems list by reflection and sums the Count
            // of coin items, giving the coins Get should pay out.
            int ChestCoins(object window) => ((List<ChestSetItem>) window.GetType().GetField("_currentChestItems", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window))
                .Where(i => i.ItemType == ChestSetItemType.Coin).Sum(i => i.Count);

            windows.Show<ChestLevelWindow>();
            // Get stays hidden until Open has rolled the items, so the expected total is taken
            // only after it appears.
            Assert.False(game.Find<ChestLevelWindow>("Get").activeSelf);
            game.Click<ChestLevelWindow>("Open");
            Assert.True(game.RunUntil(() => game.Find<ChestLevelWindow>("Get").activeSelf));
            int expected = coins.GetCount() + ChestCoins(windows.GetWindow<ChestLevelWindow>());
            game.Click<ChestLevelWindow>("Get");
            Assert.False(game.IsShown<ChestLevelWindow>());
            Assert.True(game.RunUntil(() => coins.GetCount() == expected));

            stars.Increase(stars.GetMaxCount());
            // Stars are filled to the maximum, and showing the star chest spends them down to
            // zero.
            windows.Show<ChestStarWindow>();
            Assert.True(game.RunUntil(() => stars.GetCount() == 0, 60));
            game.Click<ChestStarWindow>("Open");
            Assert.True(game.RunUntil(() => game.Find<ChestStarWindow>("Get").activeSelf));
            expected = coins.GetCount() + ChestCoins(windows.GetWindow<ChestStarWindow>());
            // A second tap while the window fades out pays nothing more.
            game.Click<ChestStarWindow>("Get");
            game.Click<ChestStarWindow>("Get");
            Assert.True(game.RunUntil(() => coins.GetCount() == expected));
            // RunUntil returns false when its condition never holds, so this proves no further
            // coins arrive during the whole wait.
            Assert.False(game.RunUntil(() => coins.GetCount() > expected, 600));
        }
    }
}
