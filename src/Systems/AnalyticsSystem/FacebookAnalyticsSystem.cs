/*
 * Sends selected game events to the Facebook SDK as app events, but only once the SDK is
 * initialized.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine.Analytics;

namespace Game.Systems.AnalyticsSystem
{
    internal class FacebookAnalyticsSystem : GenericAnalyticsSystem
    {
        public override void LogEvent(string eventName, Dictionary<string, object> parameters = null)
        {
            // Calls made before FB is initialized are dropped, not queued.
            if (FB.IsInitialized)
            {
                FB.LogAppEvent(
                    eventName,
                    parameters: parameters
                );
            }
        }

        public override void Rate(int stars)
        {
            // The star count is part of the event name, as in "Rate: 4", and no parameters are
            // sent.
            LogEvent($"Rate: {stars}");
        }

        public override void CurrencyPurchase(int currencyAdded, string productId)
        {
            LogEvent($"purchase: {productId}");
        }

        public override void LevelWon(int levelNumber, int star, int timeLeft, int timeLeftWithReward,
            int timeToLoseStar)
        {
            // Only levels 15 and 30 are reported, as level_15_won or level_30_won; the other
            // arguments are ignored.
            if (levelNumber == 15 || levelNumber == 30)
            {
                LogEvent($"level_{levelNumber}_won");
            }
        }
    }
}
