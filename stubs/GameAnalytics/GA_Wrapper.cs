// Stand-in for GameAnalytics' GA_Wrapper: records each event and prints it ("GA: ...").
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK.Wrapper
{
    public class GA_Wrapper
    {
        // Every event sent, as printed.
        public static readonly List<string> Events = new List<string>();

        public static void AddDesignEvent(string eventName)
        {
            Record("design " + eventName);
        }

        public static void AddDesignEvent(string eventName, float value)
        {
            Record("design " + eventName + " " + value);
        }

        public static void AddResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Record(string.Format("resource {0} {1} {2} {3} {4}", flowType, currency, amount, itemType, itemId));
        }

        public static void AddProgressionEvent(GAProgressionStatus status, string progression01, string progression02 = null, string progression03 = null)
        {
            Record(string.Join(" ", "progression", status, progression01, progression02, progression03).TrimEnd());
        }

        private static void Record(string line)
        {
            // Nothing goes to GameAnalytics. Unlike the real wrapper, events are only kept in the
            // list and logged.
            Events.Add(line);
            Debug.Log("GA: " + line);
        }
    }
}
