/*
 * Checks coin purchases in CoinMarket: the price is taken from CoinManager and each purchase is
 * logged as an Unity Analytics event. A purchase the coins can't cover returns false, and no coins
 * are taken and nothing is logged.
 */
using System.Linq;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BoosterManager.Interfaces;
using Game.Managers.CoinManager;
using Game.Systems.AnalyticsSystem;
using Game.Systems.CoinMarket;
using Game.Tests.Support;
using UnityEngine.Analytics;
using Xunit;

namespace Game.Tests.Sdk
{
    /// <summary>The coin shop in the running project context; a new profile starts with 100 coins (CoinManagerInstaller).</summary>
    public class CoinMarketTests
    {
        [Fact]
        public void Hammer_BoughtForCoins_TakesItsPriceAndIsLogged()
        {
            using var game = GameHost.ToMenu();

            // The hammer costs 100, all the starting coins.
            Assert.True(game.Resolve<CoinMarket>().PurchaseBonus(BonusType.MultifunctionalHammer));

            Assert.Equal(0, game.Resolve<CoinManager>().GetCount());
            var purchase = AnalyticsEvent.StandInEvents.Single(e => e.Name == "item_purchase").Data;
            // The event carries the item type, a count of 1 and the price as a float.
            Assert.Equal((EAnalyticsItemType.Hammer, 1, 100f), (purchase["item_type"], purchase["count"], purchase["price"]));
        }

        [Fact]
        public void ExtraTime_CostsMoreEachTry_AndALifeCostsAFlatPrice()
        {
            using var game = GameHost.ToMenu();
            var market = game.Resolve<CoinMarket>();
            var coins = game.Resolve<CoinManager>();
            coins.Increase(1000);

            // Extra time costs 100 for the first try and 300 more for each later try: 100, 400,
            // 700.
            Assert.Equal(new[] {100, 400, 700}, new[] {1, 2, 3}.Select(market.GetAdditionalLevelTimePrice));
            Assert.True(market.PurchaseAdditionalLevelTime(3));
            Assert.True(market.PurchaseLife(0, 0));

            // 100 + 1000 coins, less 700 for the third try and a flat 50 for the life, leaves 350.
            Assert.Equal(1100 - 700 - 50, coins.GetCount());
            // Buying extra time logs item_purchase then spent_item, and buying a life logs
            // item_purchase then purchase_lifes.
            Assert.Equal(new[] {"item_purchase", "spent_item", "item_purchase", "purchase_lifes"}, AnalyticsEvent.StandInEvents.Select(e => e.Name));
            Assert.Equal(EAnalyticsItemType.BoostExtraTime, AnalyticsEvent.StandInEvents[0].Data["item_type"]);
            Assert.Equal(700f, AnalyticsEvent.StandInEvents[0].Data["price"]);
            Assert.Equal(EAnalyticsItemType.LifeRestore, AnalyticsEvent.StandInEvents[2].Data["item_type"]);
            Assert.Equal(50f, AnalyticsEvent.StandInEvents[3].Data["price"]);
        }

        [Fact]
        public void ShortOfCoins_NothingIsTakenOrLogged()
        {
            using var game = GameHost.ToMenu();
            var market = game.Resolve<CoinMarket>();

            // The acceleration booster uses up all 100 coins, so every purchase after it is short.
            Assert.True(market.PurchaseBooster(BoosterType.Acceleration));
            Assert.False(market.PurchaseLife(1, 30));
            Assert.False(market.PurchaseBonus(BonusType.CancelTask));
            Assert.False(market.PurchaseAdditionalLevelTime(1));

            Assert.Equal(0, game.Resolve<CoinManager>().GetCount());
            var purchase = Assert.Single(AnalyticsEvent.StandInEvents);
            // The only event logged is the booster's.
            Assert.Equal(EAnalyticsItemType.SpeedMultiplier, purchase.Data["item_type"]);
        }
    }
}
