/*
 * Serializable data for premium products and their bonus and booster contents, stored in
 * PremiumMarketInstaller's Products array. PremiumMarket overwrites Price and PriceTitle at
 * runtime from store and remote data.
 */
using System;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.BoosterManager.Interfaces;
using Game.UI.Windows;

namespace Game.Systems.PremiumMarket
{
    [Serializable]
    public class PremiumBonusSubProduct
    {
        public BonusType BonusType;
        public int Count;
    }
    
    [Serializable]
    public class PremiumBoosterSubProduct
    {
        public BoosterType BoosterType;
        public int Count;
    }

    [Serializable]
    public class PremiumProduct
    {
        public bool IsHardGem;
        public string Id;
        public string AnalyticsId;
        public UI.Windows.PremiumMarketWindow.EPremiumMarketType ProductType;
        public string Name;
        public int UnlockLevel;

        public int Price;
        public string PriceTitle;

        public PremiumProduct()
        {
            // Price still holds its default of 0 here, so PriceTitle starts as "0".
            PriceTitle = Price.ToString();
        }

        public bool IsPack()
        {
            return false;
        }
    }
}
