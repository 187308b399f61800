using System;
using UnityEngine;

namespace Assets.Scripts.Advertising.AdvertisingProviders
{
    public class FyberProvider : BaseAdvertisingProvider
    {
        #region Fields
        [SerializeField] private string m_androidAppId;
        [SerializeField] private string m_androidSecurityToken;
        [SerializeField] private string m_iOSAppId;
        [SerializeField] private string m_iOSSecurityToken;

        private SponsorPay.SponsorPayPlugin m_sponsorPayPlugin;
        private bool m_interstitialAvailable;
        private bool m_rewardedVideoAvailable;

        #endregion

        #region Properties

        public bool RewardedVideoAvailable
        {
            get { return m_rewardedVideoAvailable; }
            private set
            {
                m_rewardedVideoAvailable = value;
                RaiseRewardedVideoAvailableChanged(RewardedVideoCurrencyId, RewardedVideoAvailable);
            }
        }

        public string RewardedVideoCurrencyId { get; private set; }

        #endregion

        #region Worker method

        protected override void Awake()
        {
            base.Awake();

            m_sponsorPayPlugin = SponsorPayPluginMonoBehaviour.PluginInstance;
            if (Debug.isDebugBuild)
            {
                m_sponsorPayPlugin.EnableLogging(true);
            }

            m_sponsorPayPlugin.ShowBrandEngageRewardNotification(false);
            m_sponsorPayPlugin.ShowVCSNotifications(false);

            var appId = string.Empty;
            var userId = string.Empty;
            var securityToken = string.Empty;
#if (UNITY_ANDROID)
            appId = m_androidAppId;
            securityToken = m_androidSecurityToken;
#elif (UNITY_IPHONE)
            appId = m_iOSAppId;
            securityToken = m_iOSSecurityToken;
#endif
            m_sponsorPayPlugin.Start(appId, userId, securityToken);
        }

        private void OnEnable()
        {
            m_sponsorPayPlugin.OnNativeExceptionReceived += OnNativeExceptionReceived;
            m_sponsorPayPlugin.OnInterstitialRequestResponseReceived += OnInterstitialRequestResponseReceived;
            m_sponsorPayPlugin.OnInterstitialRequestErrorReceived += OnInterstitialRequestErrorReceived;
            m_sponsorPayPlugin.OnInterstitialStatusCloseReceived += OnInterstitialStatusCloseReceived;
            m_sponsorPayPlugin.OnInterstitialStatusErrorReceived += OnInterstitialStatusErrorReceived;
            m_sponsorPayPlugin.OnBrandEngageRequestResponseReceived += OnBrandEngageRequestResponseReceived;
            m_sponsorPayPlugin.OnBrandEngageRequestErrorReceived += OnBrandEngageRequestErrorReceived;
            m_sponsorPayPlugin.OnBrandEngageResultReceived += OnBrandEngageResultReceived;
            m_sponsorPayPlugin.OnSuccessfulCurrencyRequestReceived += OnSuccessfulCurrencyRequestReceived;
            m_sponsorPayPlugin.OnDeltaOfCoinsRequestFailed += OnDeltaOfCoinsRequestFailed;
        }

        private void OnDisable()
        {
            m_sponsorPayPlugin.OnNativeExceptionReceived -= OnNativeExceptionReceived;
            m_sponsorPayPlugin.OnInterstitialRequestResponseReceived -= OnInterstitialRequestResponseReceived;
            m_sponsorPayPlugin.OnInterstitialRequestErrorReceived -= OnInterstitialRequestErrorReceived;
            m_sponsorPayPlugin.OnInterstitialStatusCloseReceived -= OnInterstitialStatusCloseReceived;
            m_sponsorPayPlugin.OnInterstitialStatusErrorReceived -= OnInterstitialStatusErrorReceived;
            m_sponsorPayPlugin.OnBrandEngageRequestResponseReceived -= OnBrandEngageRequestResponseReceived;
            m_sponsorPayPlugin.OnBrandEngageRequestErrorReceived -= OnBrandEngageRequestErrorReceived;
            m_sponsorPayPlugin.OnBrandEngageResultReceived -= OnBrandEngageResultReceived;
            m_sponsorPayPlugin.OnSuccessfulCurrencyRequestReceived -= OnSuccessfulCurrencyRequestReceived;
            m_sponsorPayPlugin.OnDeltaOfCoinsRequestFailed -= OnDeltaOfCoinsRequestFailed;
        }

        public override void PrepareInterstitial()
        {
            m_interstitialAvailable = false;

            m_sponsorPayPlugin.RequestInterstitialAds();
        }

        public override void ShowInterstitial(Action afterShowInterstitialAction = null)
        {
            base.ShowInterstitial(afterShowInterstitialAction);

            if (m_interstitialAvailable)
            {
                m_interstitialAvailable = false;

                m_sponsorPayPlugin.ShowInterstitialAd();
                AnalyticsManager.Instance.Herocraft.AdsShownEvent();
            }
            else
            {
                Debug.LogErrorFormat("{0} - no ads available!", m_typeName);
                PerformAfterShowInterstitialAction();
            }
        }

        public override void PrepareRewardedVideo(string currencyId)
        {
            RewardedVideoCurrencyId = currencyId;
            RewardedVideoAvailable = false;

            m_sponsorPayPlugin.RequestBrandEngageOffers(null, null, true, currencyId, null);
        }

        public override void ShowRewardedVideo()
        {
            if (RewardedVideoAvailable)
            {
                RewardedVideoAvailable = false;

                m_sponsorPayPlugin.StartBrandEngage();
            }
        }

        #endregion

        #region Listeners

        private void OnNativeExceptionReceived(string message)
        {
            Debug.LogErrorFormat("{0} - native exception received: {1}", m_typeName, message);
            PerformAfterShowInterstitialAction();
        }

        // Interstitial
        private void OnInterstitialRequestResponseReceived(bool adsAvailable)
        {
            m_interstitialAvailable = adsAvailable;
        }

        private void OnInterstitialRequestErrorReceived(string message)
        {
            Debug.LogErrorFormat("{0} - interstitial error received: {1}", m_typeName, message);
            PerformAfterShowInterstitialAction();
        }

        private void OnInterstitialStatusErrorReceived(string message)
        {
            Debug.LogErrorFormat("{0} - on interstitial status error received: {1}", m_typeName, message);
            PerformAfterShowInterstitialAction();
        }

        private void OnInterstitialStatusCloseReceived(string closeReason)
        {
            PerformAfterShowInterstitialAction();
        }

        // MBE
        private void OnBrandEngageRequestResponseReceived(bool offersAvailable)
        {
            RewardedVideoAvailable = offersAvailable;
        }

        private void OnBrandEngageRequestErrorReceived(string message)
        {
            Debug.LogErrorFormat("{0} - brand engage error received: {1}", m_typeName, message);
        }

        private void OnBrandEngageResultReceived(string message)
        {
            Debug.LogFormat("{0} - MBE result received: {1}", m_typeName, message);

            bool result;
            switch (message)
            {
                case "CLOSE_FINISHED":
                    result = true;
                    AnalyticsManager.Instance.Herocraft.AdsShownEvent();
                    break;
                case "ERROR":
                    result = false;
                    AdvertisingManager.Instance.ShowNoConnectionError();
                    break;
                default:
                    result = false;
                    break;
            }

            RaiseRewardedVideoResultReceived(RewardedVideoCurrencyId, result);
            RewardedVideoCurrencyId = string.Empty;
        }

        private void OnSuccessfulCurrencyRequestReceived(SponsorPay.SuccessfulCurrencyResponse response)
        {
            Debug.LogFormat("{0} - successful currency request received: CurrencyId = {1}, CurrencyName = {2}, DeltaOfCoins = {3}, LatestTransactionId = {4}",
                m_typeName, response.CurrencyId, response.CurrencyName, response.DeltaOfCoins, response.LatestTransactionId);

            RaiseRewardedVideoRewardReceived(response.CurrencyId, Convert.ToSingle(response.DeltaOfCoins));
        }

        private void OnDeltaOfCoinsRequestFailed(SponsorPay.RequestError error)
        {
            Debug.LogErrorFormat("{0} - delta of coins request failed: type = {1}, code = {2}, message = {3}", m_typeName, error.Type, error.Code, error.Message);
        }

        #endregion
    }
}
