// Stand-in for Facebook.Unity.FB (Facebook SDK for Unity): init and app events, logged and kept, nothing sent.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    /// <summary>
    /// Init succeeds at once (the callback runs inside the call) and needs no network; app events
    /// are logged with the prefix "[Facebook]" and kept in StandInAppEvents. Everything is cleared on
    /// EngineLoop.Resetting.
    /// </summary>
    public static class FB
    {
        private static readonly List<StandInAppEvent> AppEvents = new List<StandInAppEvent>();

        static FB()
        {
            EngineLoop.Resetting += StandInReset;
        }

        public static bool IsInitialized { get; private set; }

        /// <summary>Stand-in only: how many times ActivateApp was called.</summary>
        public static int StandInActivateAppCount { get; private set; }

        /// <summary>Stand-in only: the app events logged so far, oldest first.</summary>
        public static IReadOnlyList<StandInAppEvent> StandInAppEvents
        {
            get { return AppEvents.AsReadOnly(); }
        }

        /// <summary>Stand-in only: back to not initialized, with no events.</summary>
        public static void StandInReset()
        {
            IsInitialized = false;
            StandInActivateAppCount = 0;
            AppEvents.Clear();
        }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            Debug.Log("[Facebook] Init");
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
            if (!IsInitialized)
            {
                Debug.LogWarning("[Facebook] ActivateApp before Init is ignored");
                return;
            }

            StandInActivateAppCount++;
            Debug.Log("[Facebook] ActivateApp");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null,
            Dictionary<string, object> parameters = null)
        {
            if (!IsInitialized)
            {
                Debug.LogWarning($"[Facebook] LogAppEvent {logEvent} before Init is ignored");
                return;
            }

            var appEvent = new StandInAppEvent(logEvent, valueToSum,
                parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters));
            AppEvents.Add(appEvent);
            var text = "[Facebook] LogAppEvent " + logEvent;
            if (valueToSum.HasValue)
            {
                text += " valueToSum=" + valueToSum.Value.ToString(CultureInfo.InvariantCulture);
            }

            if (appEvent.Parameters.Count > 0)
            {
                text += " " + string.Join(",", appEvent.Parameters.Select(p => p.Key + "=" + p.Value));
            }

            Debug.Log(text);
        }
    }

    /// <summary>Stand-in only: one logged app event.</summary>
    public sealed class StandInAppEvent
    {
        public StandInAppEvent(string name, float? valueToSum, Dictionary<string, object> parameters)
        {
            Name = name;
            Parameters = parameters;
        }

        public string Name { get; }
        public Dictionary<string, object> Parameters { get; }
    }
}
