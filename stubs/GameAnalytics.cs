// Stand-in for the GameAnalytics SDK (an analytics service): design events are kept and printed,
// not sent.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static readonly List<(string name, float value)> DesignEvents = new List<(string, float)>();

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            DesignEvents.Add((eventName, eventValue));
            Debug.Log($"Analytics {eventName} = {eventValue}");
        }
    }
}
