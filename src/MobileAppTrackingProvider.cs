/*
 * Starts mobile app tracking on Awake with the device id as the user id, measures a session at
 * startup and at every resume, and reports each purchase as a single-item event.
 */
using MATSDK;
using System;
using System.Linq;
using UnityEngine;

public class MobileAppTrackingProvider : MonoBehaviour
{    
    #region Worker methods

    private void Awake()
    {
        MATBinding.Init("YOUR_ADVERTISER_ID", "YOUR_CONVERSION_KEY");
        if (Debug.isDebugBuild)
        {
            MATBinding.SetDelegate(true);
            MATBinding.SetDebugMode(true);
            MATBinding.SetAllowDuplicates(true);
        }

        MATBinding.SetUserId(HeroCraftSDK.API.Device.GetDeviceID());

        MATBinding.MeasureSession();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            MATBinding.MeasureSession();
        }
    }

    #endregion

    public void PurchaseEvent(string name, double price, string currencyCode)
    {
        var item = new MATItem
        {
            name = name,
            quantity = 1,
            unitPrice = price,
            revenue = 1 * price
        };
        var items = new MATItem[] { item };
        // The event revenue is the sum of the item revenues, which with one item of quantity 1
        // equals the price; a new GUID on each call gives every purchase its own reference id.
        var e = new MATEvent("purchase")
        {
            eventItems = items,
            revenue = items.Sum(i => i.revenue),
            currencyCode = currencyCode,
            advertiserRefId = Guid.NewGuid().ToString()
        };

        MATBinding.MeasureEvent(e);
    }

}
