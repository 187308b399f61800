/*
 * Keeps one persistent instance that drives the ad provider on its own object: paces the
 * interstitials by location wins, and relays the rewarded video's events to the game.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Advertising
{
    public class AdvertisingManager : MonoBehaviour
    {
        [SerializeField] private int m_winsPerInterstitial = 3;

        private static AdvertisingManager s_instance;
        private int m_winsCount;

        public static AdvertisingManager Instance { get { return s_instance; } }

        public event Action<string, float> RewardedVideoRewardReceived;
        public event Action<string, bool> RewardedVideoAvailableChanged;
        public event Action<string, bool> RewardedVideoResultReceived;

        private BaseAdvertisingProvider Provider { get { return GetComponent<BaseAdvertisingProvider>(); } }

        private void Awake()
        {
            if (s_instance)
            {
                Debug.LogError("Attempt to initialize singleton " + name + " second time.");
            }
            else
            {
                s_instance = this;
                DontDestroyOnLoad(gameObject);
            }
        }

        public void HandleLocationWin()
        {
            m_winsCount++;
        }

        public bool NeedShowInterstitial()
        {
            return m_winsCount >= m_winsPerInterstitial;
        }

        public bool NeedPrepareInterstitial()
        {
            return m_winsCount + 1 >= m_winsPerInterstitial;
        }

        public void PrepareInterstitial()
        {
            Provider.PrepareInterstitial();
        }

        public void ShowInterstitial(Action afterShowInterstitialAction)
        {
            m_winsCount = 0;
            Provider.ShowInterstitial(afterShowInterstitialAction);
        }

        public void PrepareRewardedVideo(string currencyId)
        {
            Provider.PrepareRewardedVideo(currencyId);
        }

        public void ShowRewardedVideo()
        {
            Provider.ShowRewardedVideo();
        }

        public void ShowNoConnectionError()
        {
            var dialog = DialogManager.Instance.GetDialog<DialogActionConfirm>();
            dialog.MessageID = "ID_ERROR_NO_CONNECTION";
            dialog.ConfirmButtonTextId = "ID_OK";
            dialog.CloseOnConfirm = true;
            dialog.Open();
        }

        internal void OnRewardedVideoAvailableChanged(string currencyId, bool available)
        {
            if (RewardedVideoAvailableChanged != null)
            {
                RewardedVideoAvailableChanged(currencyId, available);
            }
        }

        internal void OnRewardedVideoResultReceived(string currencyId, bool result)
        {
            if (RewardedVideoResultReceived != null)
            {
                RewardedVideoResultReceived(currencyId, result);
            }
        }

        internal void OnRewardedVideoRewardReceived(string currencyId, float amount)
        {
            if (RewardedVideoRewardReceived != null)
            {
                RewardedVideoRewardReceived(currencyId, amount);
            }
        }
    }
}
