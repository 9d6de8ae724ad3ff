/*
 * Checks real-money purchases through PremiumMarket and InAppManager against the Unity Purchasing
 * store. Purchase starts a buy the way the shop window does and returns a one-slot array that the
 * callbacks fill later. A paid purchase unlocks the full game and logs revenue. Purchases the
 * store refuses report their failure reason, and a store that fails to start is retried while
 * purchases fail at once.
 */
using System.Collections.Generic;
using System.Linq;
using com.adjust.sdk;
using Game.Managers.SaveManager.Interfaces;
using Game.Systems.PremiumMarket;
using Game.Tests.Support;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Zenject;

namespace Game.Tests.Sdk
{
    public class StoreTests
    {
        /// <summary>
        /// Boots to the menu and requires the store to be ready; the caller owns and disposes the
        /// host.
        /// </summary>
        private static GameHost BootWithStore()
        {
            var game = GameHost.ToMenu();
            Assert.True(game.Resolve<PremiumMarket>().IsInitialized());
            return game;
        }

        /// <summary>Buys through the market as the shop window does; "paid", "failed" or null while waiting.</summary>
        private static string[] Purchase(GameHost game, string productId)
        {
            var market = game.Resolve<PremiumMarket>();
            // An array lets the callbacks record the outcome after the method returns; the slot
            // stays null until either runs.
            var outcome = new string[1];
            market.PurchaseProduct(market.GetProduct(productId), () => outcome[0] = "paid", () => outcome[0] = "failed");
            return outcome;
        }

        [Fact]
        public void FullGame_PaidByTheTest_IsUnlockedAndItsRevenueLogged()
        {
            using var game = BootWithStore();
            var unlocks = 0;
            game.Resolve<SignalBus>().Subscribe<FullGameUnlockSignal>(() => unlocks++);
            var product = game.Resolve<PremiumMarket>().GetProduct("full_game");
            // The price is held as 99 while the title shows $0.99, and revenue below is sent as
            // 0.99.
            Assert.Equal(99, product.Price);
            Assert.Equal("$0.99", product.PriceTitle);

            var outcome = Purchase(game, "full_game");
            Assert.Equal(PurchaseProcessingResult.Complete, StandInStore.CompletePurchaseForTest("full_game"));
            // Three frames let the completed purchase reach the callbacks, the signal and the
            // storage.
            EngineLoop.Frames(3);

            Assert.Equal("paid", outcome[0]);
            Assert.Equal(1, unlocks);
            Assert.True(game.Resolve<ISaveManager>().GetCommonStorage().GetFullGameStatus());
            var revenue = Assert.Single(Amplitude.Instance.StandInRevenues);
            Assert.Equal(("full_game", 0.99), (revenue.ProductId, System.Math.Round(revenue.Price, 2)));
            var adjust = Assert.Single(Adjust.StandInTrackedEvents);
            // Adjust gets one revenue event of 0.99 USD.
            Assert.Equal(("ADJUST_EVENT_TOKEN_A", 0.99, "USD"), (adjust.EventToken, adjust.Revenue.Value, adjust.Currency));
        }

        [Fact]
        public void Purchases_TheStoreDoesNotPayFor_FailWithTheirReason()
        {
            using var game = BootWithStore();
            // Clears the boot log so the check at the end sees only lines written by this test.
            game.Log.Clear();
            var inApp = game.Resolve<InAppManager>();
            var reasons = new List<BuyRequestFailureReason>();
            inApp.RestorePurchases();

            // The store never pays for the discounted product, so this buy fails.
            var outcome = Purchase(game, "full_game_discounted");
            StandInStore.PurchaseFailureAnswer = PurchaseFailureReason.UserCancelled;
            // The success callback adds Unknown, so a success would break the expected list.
            inApp.BuyProductID("full_game", _ => reasons.Add(BuyRequestFailureReason.Unknown), reasons.Add);
            // gems_100 is not a store product; it fails with ProductNotAvailable before the
            // cancelled buy reports, and no purchase is started for it.
            inApp.BuyProductID("gems_100", _ => { }, reasons.Add);
            Assert.True(game.RunUntil(() => outcome[0] != null && reasons.Count == 2));

            Assert.Equal("failed", outcome[0]);
            Assert.Equal(new[] {BuyRequestFailureReason.ProductNotAvailable, BuyRequestFailureReason.UserCancelled}, reasons);
            Assert.False(game.Resolve<ISaveManager>().GetCommonStorage().GetFullGameStatus());
            Assert.Empty(Amplitude.Instance.StandInRevenues);
            // Only the two known products reach the store.
            Assert.Equal(new[] {"full_game_discounted", "full_game"}, StandInStore.InitiatedPurchases);
            Assert.Contains(game.Log, l => l.StartsWith("RestorePurchases FAIL. Not supported on this platform"));
        }

        [Fact]
        public void StoreThatFailsToStart_IsRetriedEveryTenSeconds_AndPurchasesFailMeanwhile()
        {
            using var game = new GameHost();
            // Every store start now fails, so the market keeps retrying.
            StandInStore.InitializationFailure = InitializationFailureReason.PurchasingUnavailable;
            game.Log.Clear();
            var starts = new List<int>();
            for (var frame = 0; frame < 1300; frame++)
            {
                EngineLoop.Frame();
                // Counts the frames at which a store start is logged; removing the line stops it
                // being counted twice.
                if (game.Log.Remove("[Store] Initialize with 2 product(s): full_game, full_game_discounted")) starts.Add(frame);
            }

            var market = game.Resolve<PremiumMarket>();
            Assert.Equal(3, starts.Count);
            // The starts are about 600 frames apart, the ten-second retry at 60 frames a second.
            Assert.InRange(starts[1] - starts[0], 600, 605);
            Assert.False(market.IsInitialized());

            var outcome = Purchase(game, "full_game");
            // While the store isn't ready the buy fails at once and never reaches the store.
            Assert.Equal("failed", outcome[0]);
            Assert.Empty(StandInStore.InitiatedPurchases);

            StandInStore.InitializationFailure = null;
            // Once starts succeed, the next retry brings the store up within 700 frames.
            Assert.True(game.RunUntil(() => market.IsInitialized(), 700));
        }
    }
}
