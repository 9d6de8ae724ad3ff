/*
 * Forwards user identity, user properties, level events and revenue to the Amplitude SDK object.
 * The constructor sets the logging flag and initializes the SDK with the API key, and every other
 * method relies on that having run. The level methods build parameter dictionaries and send them
 * through LogEvent. Revenue first converts the price through the currency manager.
 */
using System.Collections.Generic;
using Game.Managers.SaveManager.Interfaces;
using UnityEngine.Analytics;

namespace Game.Systems.AnalyticsSystem
{
    internal sealed class AmplitudeAnalitycsSystem : GenericAnalyticsSystem
    {
        private readonly Amplitude _amplitudeAnalytics;

        private readonly string _apiKey;

        private readonly Managers.CurrencyManager.CurrencyManager _currencyManager;

        public AmplitudeAnalitycsSystem(string apiKey, bool loggingAnalitycs, Managers.CurrencyManager.CurrencyManager currencyManager)
        {
            _apiKey = apiKey;
            _currencyManager = currencyManager;

            _amplitudeAnalytics = Amplitude.Instance;
            _amplitudeAnalytics.logging = loggingAnalitycs;
            _amplitudeAnalytics.init(_apiKey);
        }

        public override void LogRevenue(Managers.CurrencyManager.CurrencyManager.CurrencyType currencyType, string productId, int quantity,
            decimal price, string receipt, string receiptSignature)
        {
            // The price goes into CurrencyManager.GetValue as a float together with the currency
            // type, and the result is cast to double for the SDK; receipt and signature are passed
            // on unchanged.
            _amplitudeAnalytics.logRevenue(productId, quantity, (double)_currencyManager.GetValue(currencyType, (float)price), receipt, receiptSignature);
        }
        
        public override void UpdateUserProperties(Dictionary<string, object> properties)
        {
            _amplitudeAnalytics.setUserProperties(properties);
        }

        public override void SetUserBirthYear(int year)
        {
            _amplitudeAnalytics.setUserProperty("birth_year", year);
        }

        public override void SetUserId(string userId)
        {
            _amplitudeAnalytics.setUserId(userId);
        }

        public override void LevelWon(int levelNumber, int star, int timeLeft, int timeLeftWithReward,
            int timeToLoseStar)
        {
            // Each value is sent under a snake_case key, so the level_won event carries
            // level_number, star and the three time values.
            LogEvent("level_won", new Dictionary<string, object>
            {
                {"level_number", levelNumber},
                {"star", star},
                {"time_left", timeLeft},
                {"time_left_with_reward", timeLeftWithReward},
                {"time_to_lose_star", timeToLoseStar}
            });
        }

        public override void LevelStart(int levelNumber)
        {
            LogEvent("level_start", new Dictionary<string, object> {{"level_number", levelNumber}});
        }

        public override void LevelLosed(int levelNumber, int progress)
        {
            LogEvent("level_losed", new Dictionary<string, object>
            {
                {"level_number", levelNumber},
            });
        }

        public override void SetUserGender(Gender gender)
        {
            // Gender is stored as its enum name string.
            _amplitudeAnalytics.setUserProperty("gender", gender.ToString());
        }

        public override void LogEvent(string eventName, Dictionary<string, object> parameters = null)
        {
            // All level methods funnel through here, so changing this changes how every one of
            // them is sent.
            _amplitudeAnalytics.logEvent(eventName, parameters);
        }
    }
}
