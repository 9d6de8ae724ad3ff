/*
 * Reports ratings and revenue to the Adjust SDK, while every other analytics call it overrides
 * does nothing. The constructor starts the SDK once with the given app token. After that, Rate and
 * LogRevenue send prebuilt events held in fields, and LogRevenue picks its event from the product
 * id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.adjust.sdk;
using Game.Managers.CurrencyManager;
using UnityEngine.Analytics;

namespace Game.Systems.AnalyticsSystem
{
    internal sealed class AdjustAnalyticsSytem : GenericAnalyticsSystem
    {
        private readonly Adjust _adjustAnalytics;

        private AdjustEvent _purchaseEvent = new AdjustEvent("ADJUST_EVENT_TOKEN_A");
        private AdjustEvent _purchaseDiscountedEvent = new AdjustEvent("ADJUST_EVENT_TOKEN_B");

        private AdjustEvent _reviewEvent = new AdjustEvent("ADJUST_EVENT_TOKEN_B");

        /// <summary>
        /// Starts Adjust in the production environment with verbose logging, and the log delegate
        /// sends each SDK log message to the Unity console.
        /// </summary>
        public AdjustAnalyticsSytem(string appToken, bool logingAnalytics) : base()
        {
            AdjustConfig config = new AdjustConfig(appToken, AdjustEnvironment.Production, true);

            config.setLogLevel(AdjustLogLevel.Verbose);
            config.setLogDelegate((mesg) => UnityEngine.Debug.Log(mesg));

            Adjust.start(config);
        }

        public override void Rate(int stars)
        {
            // The stars value is sent as a string callback parameter, so 4 becomes "4".
            _reviewEvent.addCallbackParameter("stars", $"{stars}");
            Adjust.trackEvent(_reviewEvent);
        }

        public override void CurrencyPurchase(int currencyAdded, string productId)
        {
        }

        public override void LogRevenue(CurrencyManager.CurrencyType currencyType, string productId, int quantity,
            decimal price, string receipt, string receiptSignature)
        {
            // Product ids are split on underscores and matched by whole segment. So
            // "gems_pack_discounted" selects the discounted event, while "gems_discounted2" does
            // not; a null productId throws here.
            var adjustEvent = productId.Split('_').Contains("discounted") ? _purchaseDiscountedEvent : _purchaseEvent;

            // The currency enum's name is passed as the revenue currency code, and the decimal
            // price is narrowed to double.
            adjustEvent.setRevenue((double) price, currencyType.ToString());
            Adjust.trackEvent(adjustEvent);
        }

        public override void UpdateUserProperties(Dictionary<string, object> properties)
        {
        }

        public override void SetUserId(string userId)
        {
        }

        public override void LevelWon(int levelNumber, int star, int timeLeft, int timeLeftWithReward,
            int timeToLoseStar)
        {
        }

        public override void SetUserGender(Gender gender)
        {
        }

        public override void LogEvent(string eventName, Dictionary<string, object> parameters = null)
        {
        }
    }
}
