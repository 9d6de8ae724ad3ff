/*
 * Screens tracked for analytics visits and time spent, implicitly numbered 0 to 13, so reordering
 * changes their integer values.
 */
namespace Game.Systems.AnalyticsSystem
{
    public enum EScreenType
    {
        Briefing,
        BuyBonus,
        BuyBooster,
        BuyLife,
        PremiumMarket,
        ChestStar,
        ChestLevel,
        MenuTutorial,
        PurchaseError,
        ChestLevelPopup,
        ChestStarPopup,
        Settings,
        Update,
        NoGemsPopup
    }
}
