/*
 * Maps booster and bonus types onto analytics item categories.
 */
using Game.Managers.BonusManager.Interfaces;

namespace Game.Systems.AnalyticsSystem
{
    public static class AnalyticsHelper
    {
        public static EAnalyticsItemType ConvertType(Managers.BoosterManager.Interfaces.BoosterType boosterType)
        {
            // Only Acceleration maps to SpeedMultiplier; every other booster type falls through to
            // ResourcesMultiplier.
            if (boosterType == Managers.BoosterManager.Interfaces.BoosterType.Acceleration)
            {
                return EAnalyticsItemType.SpeedMultiplier;
            }
            
            return EAnalyticsItemType.ResourcesMultiplier;
        }

        public static EAnalyticsItemType ConvertType(BonusType bonusType)
        {
            // Every bonus type maps to Hammer, whatever the argument.
            return EAnalyticsItemType.Hammer;
        }
    }
}
