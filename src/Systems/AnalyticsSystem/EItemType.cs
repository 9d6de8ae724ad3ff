/*
 * Analytics item kinds, and reasons an item was obtained. Both enums number their members from 0
 * in declaration order.
 */
namespace Game.Systems.AnalyticsSystem
{
    public enum EAnalyticsItemType
    {
        SpeedMultiplier,
        ResourcesMultiplier,
        Hammer,
        BoostExtraTime,
        LifeRestore
    }

    public enum EBuyItemReason
    {
        Market,
        ChestStar,
        ChestLevel,
        LevelWon,
        ExtraTimePromo
    }
}
