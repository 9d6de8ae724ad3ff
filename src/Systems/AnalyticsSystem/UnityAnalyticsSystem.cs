/*
 * Sends every event built by GenericAnalyticsSystem to Unity Analytics through
 * AnalyticsEvent.Custom; the AnalyticsResult it returns is discarded.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

namespace Game.Systems.AnalyticsSystem
{
    internal sealed class UnityAnalyticsSystem : GenericAnalyticsSystem
    {
        public override void LogEvent(string eventName, Dictionary<string, object> parameters = null)
        {
            AnalyticsEvent.Custom(eventName, parameters);
        }
    }
}
