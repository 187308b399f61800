// Stands in for the SponsorPay (Fyber) ad plugin: it has no ad to offer and says so through its events.
using UnityEngine;

namespace SponsorPay
{
    public class SuccessfulCurrencyResponse
    {
        public string CurrencyId;
        public string CurrencyName;
        public double DeltaOfCoins;
        public string LatestTransactionId;
    }

    public class RequestError
    {
        public string Type;
        public string Code;
        public string Message;
    }

    public class SponsorPayPlugin
    {
        public event NativeExceptionHandler OnNativeExceptionReceived;
        public event InterstitialRequestResponseReceivedHandler OnInterstitialRequestResponseReceived;
        public event InterstitialRequestErrorReceivedHandler OnInterstitialRequestErrorReceived;
        public event InterstitialStatusCloseHandler OnInterstitialStatusCloseReceived;
        public event InterstitialStatusErrorHandler OnInterstitialStatusErrorReceived;
        public event BrandEngageRequestResponseReceivedHandler OnBrandEngageRequestResponseReceived;
        public event BrandEngageRequestErrorReceivedHandler OnBrandEngageRequestErrorReceived;
        public event BrandEngageResultHandler OnBrandEngageResultReceived;
        public event SuccessfulCurrencyResponseReceivedHandler OnSuccessfulCurrencyRequestReceived;
        public event ErrorHandler OnDeltaOfCoinsRequestFailed;


        public void EnableLogging(bool enable) { }
        public void ShowBrandEngageRewardNotification(bool show) { }
        public void ShowVCSNotifications(bool show) { }

        public void Start(string appId, string userId, string securityToken)
        {
            Log("start " + appId);
        }

        public void RequestInterstitialAds()
        {
            Log("interstitial request: no ads");
            // Raises the response event at once, inside this call, with no ads; the plugin answers
            // later, after asking its servers.
            if (OnInterstitialRequestResponseReceived != null)
                OnInterstitialRequestResponseReceived(false);
        }

        public void ShowInterstitialAd()
        {
            if (OnInterstitialStatusErrorReceived != null)
                OnInterstitialStatusErrorReceived("no interstitial to show");
        }

        public void RequestBrandEngageOffers(string currencyName, bool? showPayoffNotification, bool queryVCS, string currencyId, string placementId)
        {
            Log("video request " + currencyId + ": no offers");
            if (OnBrandEngageRequestResponseReceived != null)
                OnBrandEngageRequestResponseReceived(false);
        }

        public void StartBrandEngage()
        {
            // Reports ERROR at once and plays no video, unlike the plugin, which shows the offer
            // before reporting a result.
            if (OnBrandEngageResultReceived != null)
                OnBrandEngageResultReceived("ERROR");
        }

        private void Log(string message)
        {
            Debug.Log("[SponsorPay] " + message);
        }
    }
}

public class SponsorPayPluginMonoBehaviour : MonoBehaviour
{
    private static SponsorPay.SponsorPayPlugin s_plugin;

    public static SponsorPay.SponsorPayPlugin PluginInstance
    {
        get { return s_plugin ?? (s_plugin = new SponsorPay.SponsorPayPlugin()); }
    }
}
