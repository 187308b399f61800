// Stands in for the MobileAppTracking SDK: prints the sessions and events it is asked to measure.
using System.Linq;
using UnityEngine;

namespace MATSDK
{
    public class MATItem
    {
        public string name;
        public int? quantity;
        public double? unitPrice;
        public double? revenue;
    }

    public class MATEvent
    {
        public string name;
        public MATItem[] eventItems;
        public double? revenue;
        public string currencyCode;
        public string advertiserRefId;

        public MATEvent(string name)
        {
            this.name = name;
        }
    }

    public static class MATBinding
    {
        public static void Init(string advertiserId, string conversionKey) { Debug.Log("[MAT] init " + advertiserId); }
        public static void SetDelegate(bool enable) { }
        public static void SetDebugMode(bool debug) { }
        public static void SetAllowDuplicates(bool allow) { }
        public static void SetUserId(string userId) { Debug.Log("[MAT] user " + userId); }
        public static void MeasureSession() { Debug.Log("[MAT] session"); }

        /// <summary>
        /// Only logs the event's name, its items as name x quantity, revenue and currency, where
        /// the SDK would send them to its tracking service.
        /// </summary>
        public static void MeasureEvent(MATEvent matEvent)
        {
            string items = matEvent.eventItems == null ? "" : string.Join(",", matEvent.eventItems.Select(i => i.name + "x" + i.quantity));
            Debug.Log(string.Format("[MAT] event {0} {1} {2} {3}", matEvent.name, items, matEvent.revenue, matEvent.currencyCode));
        }
    }
}
