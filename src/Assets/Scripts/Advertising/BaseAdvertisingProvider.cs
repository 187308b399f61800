/*
 * Base of an ad network's provider that sits beside AdvertisingManager: keeps the action to run
 * after an interstitial and passes the rewarded video's news on to the manager.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Advertising
{
    public abstract class BaseAdvertisingProvider : MonoBehaviour
    {
        protected string m_typeName;
        private Action m_afterShowInterstitialAction;

        protected virtual void Awake()
        {
            m_typeName = GetType().Name;
        }

        public virtual void PrepareInterstitial()
        {
        }

        public virtual void ShowInterstitial(Action afterShowInterstitialAction = null)
        {
            m_afterShowInterstitialAction = afterShowInterstitialAction;
        }

        public virtual void PrepareRewardedVideo(string currencyId)
        {
        }

        public virtual void ShowRewardedVideo()
        {
        }

        protected void PerformAfterShowInterstitialAction()
        {
            Action action = m_afterShowInterstitialAction;
            m_afterShowInterstitialAction = null;
            if (action != null)
            {
                action();
            }
        }

        protected void RaiseRewardedVideoAvailableChanged(string currencyId, bool available)
        {
            AdvertisingManager.Instance.OnRewardedVideoAvailableChanged(currencyId, available);
        }

        protected void RaiseRewardedVideoResultReceived(string currencyId, bool result)
        {
            AdvertisingManager.Instance.OnRewardedVideoResultReceived(currencyId, result);
        }

        protected void RaiseRewardedVideoRewardReceived(string currencyId, float amount)
        {
            AdvertisingManager.Instance.OnRewardedVideoRewardReceived(currencyId, amount);
        }
    }
}
