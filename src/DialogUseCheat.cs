/*
 * Offers a defeated player the chance to pay coins and return to the level, with a countdown that
 * closes the dialog when it runs out. UpdateData must be called before Open: it fills the price
 * and timer labels and stores the timeout and cheat callbacks. Open restarts the one-second
 * countdown and colours the price by whether the player can afford it. Paying runs the cheat
 * callback and closes without reporting a timeout. Being short of coins pauses the countdown while
 * the not-enough-coins flow runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using Assets.Scripts.Analytics;
using TextUtils;

public class DialogUseCheat : DialogBase
{
    [SerializeField]
    private Color m_priceNormalColor = Color.yellow;
    [SerializeField]
    private Color m_notEnoughColor = Color.red;

    [SerializeField]
    private Text m_priceText;
    [SerializeField]
    private Text m_notEnoughText;
    [SerializeField]
    private Text m_timerText;

    private int m_timer;
    private bool m_isTimerPaused;
    private IEnumerator m_timerCoroutine;
    /// <summary>
    /// Invoked by Close and cleared as it runs; BackToLevel clears it first so a paid close does
    /// not also count as a timeout.
    /// </summary>
    private Action m_onTimerComplete;

    private Action m_onCheat;

    public void UpdateData(Action onTimerComplete, Action onCheat)
    {
        m_priceText.text = GameData.Instance.DefeatCheatPrice.ToString();
        m_timerText.text = GameData.Instance.DefeatCheatTimer.ToString();
        m_onTimerComplete = onTimerComplete;
        m_onCheat = onCheat;
    }

    public override void Open(Action onClose)
    {
        base.Open(onClose);
        m_timer = GameData.Instance.DefeatCheatTimer;
        m_timerText.transform.parent.gameObject.SetActive(true);
        StartTimer();

        SetNotEnoughCoins();
    }

    private void SetNotEnoughCoins()
    {
        // The shortfall is price minus coins. For example, a price of 50 with 30 coins gives 20,
        // which goes into the text token and turns the price red; zero or less means the price is
        // affordable.
        var moneyToEnough = (int)((ZExtra.SVars.SInt)GameData.Instance.DefeatCheatPrice - GamePlayer.Instance.Coins);
        if (moneyToEnough <= 0)
        {
            m_priceText.color = m_priceNormalColor;
        }
        else
        {
            TextTokenManager.GlobalInsance.SetToken("%NOT_ENOUGH_COINS_AMOUNT%", moneyToEnough);
            m_priceText.color = m_notEnoughColor;
        }

        m_notEnoughText.gameObject.SetActive(moneyToEnough > 0);
    }

    private void StartTimer()
    {
        StopTimer();
        m_isTimerPaused = false;
        // The enumerator is kept so StopTimer can stop exactly this coroutine later.
        m_timerCoroutine = CoStartTimer();
        StartCoroutine(m_timerCoroutine);
    }
     
    private void StopTimer()
    {
        if(m_timerCoroutine != null)
        {
            var timerCoroutine = m_timerCoroutine;
            // The field is cleared before stopping so a second StopTimer call does nothing.
            m_timerCoroutine = null;
            StopCoroutine(timerCoroutine);
        }
    }

    private IEnumerator CoStartTimer()
    {
        while (m_timer > 0)
        {
            yield return new WaitForSeconds(1);
            // While paused, the label is still redrawn each second but the count does not drop.
            if (!m_isTimerPaused)
            {
                m_timer--;
            }
            m_timerText.text = m_timer.ToString();
        }
        // Reaching zero closes the dialog, which fires the timeout callback.
        Close();
    }

    public override void Close()
    {
        base.Close();
        StopTimer();
        if (m_onTimerComplete != null)
        {
            // Cleared before invoking so the callback runs at most once, even if Close is reached
            // again.
            var onTimerComplete = m_onTimerComplete;
            m_onTimerComplete = null;
            onTimerComplete();
        }
    }

    public void BackToLevel()
    {
        if (GamePlayer.Instance.Coins >= GameData.Instance.DefeatCheatPrice)
        {
            GamePlayer.Instance.Coins -= GameData.Instance.DefeatCheatPrice;
            SendAnalyticsResourceSink("use_cheat", GameData.Instance.DefeatCheatPrice);
            if (m_onCheat != null)
            {
                m_onCheat();
            }
            m_onTimerComplete = null;
            Close();
        }
        else
        {
            // While the shortfall is handled, the countdown freezes. The callback resumes it if
            // the player is still short; otherwise it hides the timer and leaves the count frozen
            // so the player can pay.
            PauseTimer();
            GameManager.Instance.HandleNotEnoughCoins(GameData.Instance.DefeatCheatPrice, () =>
            {
                if (GamePlayer.Instance.Coins < GameData.Instance.DefeatCheatPrice)
                {
                    UnpauseTimer();
                }
                else
                {
                    m_timerText.transform.parent.gameObject.SetActive(false);
                }
                SetNotEnoughCoins();
            });
        }
    }

    private void PauseTimer()
    {
        m_isTimerPaused = true;
    }

    private void UnpauseTimer()
    {
        m_isTimerPaused = false;
    }

    private void SendAnalyticsResourceSink(string itemId, int coins)
    {
        // Reports the coin spend as a resource sink to both analytics providers, tagged with the
        // item id and the current location.
        AnalyticsManager.Instance.Herocraft.ResourceEvent(
            Assets.Scripts.Analytics.HerocraftProvider.ResourceFlowTypes.Sink,
            itemId,
            GameData.ResourceCurrencies.Coins,
            coins,
            GameManager.Instance.CurrentLocation);

        AnalyticsManager.Instance.GameAnalytics.ResourceEvent(
            GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink,
            GameData.ResourceCurrencies.Coins,
            coins,
            GameData.ResourceItemTypes.All,
            itemId);
    }
}
