/*
 * Empty marker fired after remote settings have updated product prices.
 */
namespace Game.Systems.PremiumMarket
{
    public class PremiumMarketUpdatedSignal
    {
    }
}
