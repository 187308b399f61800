/*
 * A lives shop dialog in which the player spends coins to refill lives to the maximum or to raise
 * the maximum, or watches a rewarded video for one free life. Start subscribes to three
 * rewarded-video events of AdvertisingManager and OnDestroy unsubscribes; the reward and
 * availability handlers act only on the lives currency id. m_rewardedVideoAvailable records
 * whether a video is ready, and UpdateLivesControlsVisibility rebuilds the three items from the
 * player's life counts and that flag after every purchase or ad event. Opening asks for a video,
 * and closing resets the flag and the auto-close option.
 */
using Assets.Scripts.Advertising;
using Assets.Scripts.Analytics;
using System;
using TextUtils;
using UnityEngine;
using UnityEngine.UI;

public class DialogAddLives : DialogBase
{
    #region Constants

    /// <summary>
    /// Used both to request videos and to filter the ad callbacks, so the reward and availability
    /// handlers ignore events for other currencies.
    /// </summary>
    private const string c_livesCurrencyId = "lives";

    #endregion

    #region Inspector fields

    [SerializeField]
    private Text m_priceRefill;
    [SerializeField]
    private Text m_priceIncreaseMax;
    [SerializeField]
    private Text m_message;

    [SerializeField]
    private GameObject m_increaseMaxItem;
    [SerializeField]
    private GameObject m_getFreeLifeItem;
    [SerializeField]
    private GameObject m_refillLives;

    #endregion

    #region Fields

    /// <summary>
    /// Set only by the availability event and cleared on close, so after reopening, the free-life
    /// item stays hidden until the manager reports availability again.
    /// </summary>
    private bool m_rewardedVideoAvailable;

    #endregion

    #region Properties

    /// <summary>
    /// When true, dismissing the reward confirmation also closes this dialog if the player then has
    /// at least one life; OnClose resets it to false.
    /// </summary>
    public bool AutoCloseIfNonZeroLives
    {
        get;
        set;
    }

    #endregion

    #region Methods

    protected override void Start()
    {
        base.Start();

        AdvertisingManager.Instance.RewardedVideoRewardReceived += OnRewardedVideoRewardReceived;
        AdvertisingManager.Instance.RewardedVideoAvailableChanged += OnRewardedVideoAvailableChanged;
        AdvertisingManager.Instance.RewardedVideoResultReceived += OnRewardedVideoResultReceived;
    }

    /// <summary>
    /// base.Open activates the object, so OnEnable refreshes the items before the video request is
    /// made.
    /// </summary>
    public override void Open(Action onClose)
    {
        base.Open(onClose);

        RequestRewardedVideo();
    }

    private void OnEnable()
    {
        UpdateLivesControlsVisibility();
    }

    public void OnDestroy()
    {
        // The Unity object test skips unsubscribing when the manager is null or already destroyed.
        if(AdvertisingManager.Instance)
        {
            AdvertisingManager.Instance.RewardedVideoRewardReceived -= OnRewardedVideoRewardReceived;
            AdvertisingManager.Instance.RewardedVideoAvailableChanged -= OnRewardedVideoAvailableChanged;
            AdvertisingManager.Instance.RewardedVideoResultReceived -= OnRewardedVideoResultReceived;
        }
    }

    /// <summary>
    /// Prices are shown as plain integers; the message row is hidden when messageId is null or
    /// empty.
    /// </summary>
    public void UpdateData(string messageId)
    {
        m_priceRefill.text = GameData.Instance.RefillLivesPrice.ToString();
        m_priceIncreaseMax.text = GameData.Instance.IncreaseMaxLivesPrice.ToString();

        m_message.GetComponent<TextLocalization>().TextID = messageId;
        m_message.gameObject.SetActive(!string.IsNullOrEmpty(messageId));
    }

    /// <summary>
    /// Example: at 3 of 5 lives with a video ready, refill and free life both show; at 5 of 5 both
    /// hide. The increase item shows only while the current maximum is below the increased maximum.
    /// </summary>
    public void UpdateLivesControlsVisibility()
    {
        m_increaseMaxItem.SetActive(GamePlayer.Instance.MaxLivesCount < GamePlayer.Instance.IncreasedMaxLivesCount);
        m_getFreeLifeItem.SetActive(GamePlayer.Instance.GetLivesCount() < GamePlayer.Instance.MaxLivesCount && m_rewardedVideoAvailable);
        m_refillLives.SetActive(GamePlayer.Instance.GetLivesCount() < GamePlayer.Instance.MaxLivesCount);
    }

    /// <summary>
    /// With enough coins the price is deducted, logged as a sink and lives are refilled; otherwise
    /// GameManager handles the shortfall with the needed price. Either way the items are
    /// recomputed.
    /// </summary>
    public void RefillLives()
    {
        if (GamePlayer.Instance.Coins >= GameData.Instance.RefillLivesPrice)
        {
            GamePlayer.Instance.Coins -= GameData.Instance.RefillLivesPrice;

            // Logging resource sink in analitycs
            SendAnalyticsResourceSink("refill_max", GameData.Instance.RefillLivesPrice);

            GamePlayer.Instance.RefillLivesToMax();
        }
        else
        {
            GameManager.Instance.HandleNotEnoughCoins(GameData.Instance.RefillLivesPrice);
        }

        UpdateLivesControlsVisibility();
    }

    /// <summary>
    /// Same pattern as RefillLives; the item is hidden directly on success before the full
    /// visibility refresh.
    /// </summary>
    public void IncreaseMax()
    {
        if (GamePlayer.Instance.Coins >= GameData.Instance.IncreaseMaxLivesPrice)
        {
            GamePlayer.Instance.Coins -= GameData.Instance.IncreaseMaxLivesPrice;

            // Logging resource sink in analitycs
            SendAnalyticsResourceSink("refill_5", GameData.Instance.IncreaseMaxLivesPrice);

            GamePlayer.Instance.SetIncreasedMaxLives();
            m_increaseMaxItem.SetActive(false);
        }
        else
        {
            GameManager.Instance.HandleNotEnoughCoins(GameData.Instance.IncreaseMaxLivesPrice);
        }

        UpdateLivesControlsVisibility();
    }

    /// <summary>
    /// Only starts the video; the life is granted later in OnRewardedVideoRewardReceived.
    /// </summary>
    public void AddLifeForFree()
    {
        if (GamePlayer.Instance.GetLivesCount() < GamePlayer.Instance.MaxLivesCount)
            AdvertisingManager.Instance.ShowRewardedVideo();
    }

    /// <summary>
    /// The reward amount is ignored; each lives reward adds exactly one life.
    /// </summary>
    private void OnRewardedVideoRewardReceived(string currencyId, float amount)
    {
        if (currencyId == c_livesCurrencyId)
        {
            const int cCount = 1;

            var confirmDialog = DialogManager.Instance.GetDialog<DialogActionConfirm>();
            confirmDialog.MessageID = "ID_LIVES_EARNED_REWARD_VIDEO";
            confirmDialog.ConfirmButtonTextId = "ID_OK";
            confirmDialog.CloseOnConfirm = true;

            // Added before the confirmation opens, so its close callback sees the new count.
            GamePlayer.Instance.AddLives(cCount);
            confirmDialog.Open(() =>
            {
                if (AutoCloseIfNonZeroLives && GamePlayer.Instance.GetLivesCount() > 0)
                    Close();
            });

            UpdateLivesControlsVisibility();
            // Asks for the next video right away if the player is still below the maximum.
            RequestRewardedVideo();
        }
    }

    /// <summary>
    /// Logs the same coin sink to both analytics providers, with the item id naming the purchase
    /// ("refill_max" or "refill_5").
    /// </summary>
    private void SendAnalyticsResourceSink(string itemId, int coins)
    {
        AnalyticsManager.Instance.Herocraft.ResourceEvent(
            HerocraftProvider.ResourceFlowTypes.Sink,
            itemId,
            GameData.ResourceCurrencies.Coins,
            coins);

        AnalyticsManager.Instance.GameAnalytics.ResourceEvent(
            GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink,
            GameData.ResourceCurrencies.Coins,
            coins,
            GameData.ResourceItemTypes.All,
            itemId);
    }

    protected override void OnClose()
    {
        AutoCloseIfNonZeroLives = false;
        m_rewardedVideoAvailable = false;

        base.OnClose();
    }

    /// <summary>
    /// Availability for other currencies is ignored.
    /// </summary>
    private void OnRewardedVideoAvailableChanged(string currencyId, bool available)
    {
        if(currencyId == c_livesCurrencyId)
        {
            m_rewardedVideoAvailable = available;
            UpdateLivesControlsVisibility();
        }
    }

    public void RequestRewardedVideo()
    {
        // No request at full lives or while a video is already marked ready.
        if (GamePlayer.Instance.GetLivesCount() < GamePlayer.Instance.MaxLivesCount && !m_rewardedVideoAvailable)
            AdvertisingManager.Instance.PrepareRewardedVideo(c_livesCurrencyId);
    }

    /// <summary>
    /// Ignores its arguments and only refreshes the items.
    /// </summary>
    private void OnRewardedVideoResultReceived(string currencyId, bool available)
    {
        UpdateLivesControlsVisibility();
    }

    #endregion
}
