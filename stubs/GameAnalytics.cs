// Stand-in for the GameAnalytics SDK (an analytics service): design events are printed, not sent.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void NewDesignEvent(string eventName, float eventValue) => Debug.Log($"Analytics {eventName} = {eventValue}");
    }
}
