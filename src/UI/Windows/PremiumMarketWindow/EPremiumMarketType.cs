/*
 * Premium market kinds, implicitly numbered 0 to 4.
 */
namespace Game.UI.Windows.PremiumMarketWindow
{
    public enum EPremiumMarketType
    {
        Packs,
        Boosters,
        HardGems,
        SaleFullGameVersion,
        FullGameVersion
    }
}
