// Stands in for the GameAnalytics SDK: prints each event it is sent.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GA_Progression
    {
        public enum GAProgressionStatus
        {
            GAProgressionStatusStart,
            GAProgressionStatusComplete,
            GAProgressionStatusFail
        }
    }

    public static class GA_Resource
    {
        public enum GAResourceFlowType
        {
            GAResourceFlowTypeSource,
            GAResourceFlowTypeSink
        }
    }

    /// <summary>
    /// Each method here only writes a line with Debug.Log; the GameAnalytics SDK instead records
    /// the event and sends it to its servers.
    /// </summary>
    public static class GameAnalytics
    {
        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            Debug.Log(string.Format("[GameAnalytics] business {0} {1} {2} {3} {4}", currency, amount, itemType, itemId, cartType));
        }

        public static void NewResourceEvent(GA_Resource.GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Debug.Log(string.Format("[GameAnalytics] resource {0} {1} {2} {3} {4}", flowType, currency, amount, itemType, itemId));
        }

        public static void NewProgressionEvent(GA_Progression.GAProgressionStatus status, string progression01, string progression02, string progression03)
        {
            Debug.Log(string.Format("[GameAnalytics] progression {0} {1}:{2}:{3}", status, progression01, progression02, progression03));
        }

        public static void NewDesignEvent(string eventName)
        {
            Debug.Log("[GameAnalytics] design " + eventName);
        }
    }
}
