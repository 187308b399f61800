// Stands in for the publisher's HeroCraft SDK (localization, properties, device, analytics, promo, social): prints what it is asked.
using System;
using UnityEngine;

namespace HeroCraftSDK
{
    public static class API
    {
        public static class Localization
        {
            public static void Activate(string languageId)
            {
                Debug.Log("[HeroCraftSDK] localization " + languageId);
            }
        }

        public static class Properties
        {
            public static string Get(string key, string defaultValue)
            {
                Debug.Log("[HeroCraftSDK] property " + key);
                // This stub stores no properties, so every key gives back defaultValue.
                return defaultValue;
            }
        }

        public static class Device
        {
            public static string GetDeviceID()
            {
                // The device id here is the machine's name.
                return Environment.MachineName;
            }
        }

        public static class Analytics
        {
            public static void Track(string eventName, string parameters)
            {
                Debug.Log("[HeroCraftSDK] track " + eventName + (parameters != null ? " " + parameters : ""));
            }
        }

        public static class Promo
        {
            public static void ShowPromocodeForm()
            {
                Debug.Log("[HeroCraftSDK] promocode form");
            }
        }

        public static class SocialNetwork
        {
            /// <summary>
            /// This stub never calls back, and neither do GetScores and ReportAchievement.
            /// </summary>
            public static void ShowAchievements(object profiler, Action<bool> callback)
            {
                Debug.Log("[HeroCraftSDK] show achievements " + profiler);
            }

            public static void GetScores(Data.SocialNetworkTableType table, object profiler, int from, int count, int above, int below, Action<bool> callback)
            {
                Debug.Log(string.Format("[HeroCraftSDK] scores {0} {1} {2} {3}", table, profiler, from, count));
            }

            public static void ReportAchievement(object profiler, string achievementId, double percent, Action<bool> callback)
            {
                Debug.Log(string.Format("[HeroCraftSDK] achievement {0} {1} {2}%", profiler, achievementId, percent));
            }
        }
    }
}

namespace HeroCraftSDK.Data
{
    public enum SocialNetworkTableType
    {
        GLOBAL,
        FRIENDS
    }
}
