// Stand-in for UnityEngine.Analytics.AnalyticsEvent (Unity Analytics): custom events, logged and kept, nothing sent.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
    /// <summary>
    /// Custom events are logged with the prefix "[UnityAnalytics]" and kept in StandInEvents
    /// (cleared on EngineLoop.Resetting).
    /// </summary>
    public static class AnalyticsEvent
    {
        private static readonly List<StandInCustomEvent> Events = new List<StandInCustomEvent>();

        static AnalyticsEvent()
        {
            EngineLoop.Resetting += StandInReset;
        }

        /// <summary>Stand-in only: the custom events sent so far, oldest first.</summary>
        public static IReadOnlyList<StandInCustomEvent> StandInEvents
        {
            get { return Events.AsReadOnly(); }
        }

        /// <summary>Stand-in only: forgets the events.</summary>
        public static void StandInReset()
        {
            Events.Clear();
        }

        public static AnalyticsResult Custom(string eventName, IDictionary<string, object> eventData = null)
        {
            var data = eventData == null
                ? new Dictionary<string, object>()
                : new Dictionary<string, object>(eventData);
            Events.Add(new StandInCustomEvent(eventName, data));
            var pairs = data.Select(p => p.Key + "=" + System.Convert.ToString(p.Value, CultureInfo.InvariantCulture));
            Debug.Log("[UnityAnalytics] Custom " + eventName + (data.Count > 0 ? " " + string.Join(",", pairs) : ""));
            return AnalyticsResult.Ok;
        }
    }

    /// <summary>Stand-in only: one custom event.</summary>
    public sealed class StandInCustomEvent
    {
        public StandInCustomEvent(string name, Dictionary<string, object> data)
        {
            Name = name;
            Data = data;
        }

        public string Name { get; }
        public Dictionary<string, object> Data { get; }
    }
}
