// Stand-in for com.adjust.sdk.Adjust (Adjust attribution SDK): logs start and tracked events, sends nothing.
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    /// <summary>
    /// No network and no native bridge: start and trackEvent are logged with the prefix "[Adjust]"
    /// and kept for tests in StandInConfig / StandInTrackedEvents (cleared on EngineLoop.Resetting).
    /// </summary>
    public class Adjust
    {
        private static readonly List<AdjustEvent> TrackedEvents = new List<AdjustEvent>();

        static Adjust()
        {
            EngineLoop.Resetting += StandInReset;
        }

        /// <summary>Stand-in only: the config of the last start call, or null.</summary>
        public static AdjustConfig StandInConfig { get; private set; }

        /// <summary>Stand-in only: copies of the events as they were when tracked, oldest first.</summary>
        public static IReadOnlyList<AdjustEvent> StandInTrackedEvents
        {
            get { return TrackedEvents.AsReadOnly(); }
        }

        /// <summary>Stand-in only: forgets the start and the tracked events.</summary>
        public static void StandInReset()
        {
            StandInConfig = null;
            TrackedEvents.Clear();
        }

        public static void start(AdjustConfig adjustConfig)
        {
            if (adjustConfig == null)
            {
                Debug.LogError("[Adjust] start: missing config");
                return;
            }

            StandInConfig = adjustConfig;
            adjustConfig.Log($"[Adjust] start appToken={adjustConfig.AppToken} environment={adjustConfig.Environment}");
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            if (adjustEvent == null)
            {
                Debug.LogError("[Adjust] trackEvent: missing event");
                return;
            }

            var copy = adjustEvent.Copy();
            TrackedEvents.Add(copy);
            var message = "[Adjust] trackEvent " + copy.Describe();
            if (StandInConfig != null)
            {
                StandInConfig.Log(message);
            }
            else
            {
                Debug.Log(message + " (before start)");
            }
        }
    }
}
