/*
 * A coin shop dialog that shows the coin packs from GameData with store prices and buys them
 * through PaymentManager. Start fills in the coin amounts, subscribes to the purchase and
 * product-info events and requests prices; each Open requests them again. Prices are matched to
 * packs by product id. A successful purchase of a known pack adds its coins, logs the gain to
 * analytics and closes the dialog. In premium mode, Open refuses to show the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Analytics;
using UnityEngine;
using UnityEngine.UI;

public class DialogBuyCoins : DialogBase
{
    #region Inspector fields

    /// <summary>
    /// Indexed by pack number, so each array needs at least CoinsPackCount entries.
    /// </summary>
    [SerializeField]
    private Text[] m_packCoinsAmoutsText;
    [SerializeField]
    private Text[] m_packCoinsPricesText;

#endregion

    #region Methods

    protected override void Start()
    {
        base.Start();

        for (int i = 0; i < GameData.Instance.CoinsPackCount; ++i)
        {
            CoinsPack pack = GameData.Instance.GetCoinPack(i);
            m_packCoinsAmoutsText[i].text = pack.CoinsCount.ToString();
        }

        PaymentManager.Instance.PurchaseCompleted += OnPurchaseCompleted;
        PaymentManager.Instance.ProductsInfoReceived += OnProductsInfoReceived;

        RequestProductsInfo();
    }

    private void OnDestroy()
    {
        PaymentManager.Instance.PurchaseCompleted -= OnPurchaseCompleted;
        PaymentManager.Instance.ProductsInfoReceived -= OnProductsInfoReceived;
    }

    /// <summary>
    /// Passed to the purchase call and to the shop-open analytics.
    /// </summary>
    public static string ShopId { get { return "Coins"; } }

    public override void Open(Action onClose)
    {
        // Returns before base.Open, so nothing changes and onClose is never called.
        if (GameManager.IsPremium)
        {
            Debug.LogError("DialogBuyCoins can't open in premium!");
            return;
        }

        Debug.Log("DialogBuyCoins Open");
        RequestProductsInfo();

        base.Open(onClose);

        SendAnaliticsShopOpen();
    }

    /// <summary>
    /// Only starts the purchase; coins are credited in OnPurchaseCompleted.
    /// </summary>
    public void BuyCoinsPack(int coinPackNum)
    {
        var pack = GameData.Instance.GetCoinPack(coinPackNum);

        PaymentManager.Instance.PurchaseProduct(pack.PackId, "coinPack", ShopId);
    }

    private void RequestProductsInfo()
    {
        Debug.Log("DialogBuyCoins RequestProductsInfo");
        PaymentManager.Instance.RequestProductsInfo();
    }

    private void OnProductsInfoReceived(List<PaymentManager.ProductInfo> productsInfo)
    {
        Debug.Log("DialogBuyCoins OnProductsInfoReceived");
        for (int i = 0; i < GameData.Instance.CoinsPackCount; ++i)
        {
            var pack = GameData.Instance.GetCoinPack(i);
            // Matches the product whose ProductName equals the pack id; with no match the price
            // label is left empty, otherwise it shows the price text and the currency code on two
            // lines.
            var productData = productsInfo.Find(p => (p.ProductName == pack.PackId));
            m_packCoinsPricesText[i].text = productData == null ? string.Empty : productData.PriceText + Environment.NewLine + productData.CurrencyCode;
        }
    }

    /// <summary>
    /// Failed purchases and unknown product ids are ignored, and the dialog stays open.
    /// </summary>
    private void OnPurchaseCompleted(string productId, bool success)
    {
        if (success)
        {
            var pack = GameData.Instance.GetCoinPack(productId);
            if (pack != null)
            {
                GamePlayer.Instance.Coins += pack.CoinsCount;

                // Log resource source event in analytics
                SendAnalyticsAddCoins(pack.PackId, pack.CoinsCount);
                Close();
            }
        }
    }

    private void SendAnaliticsShopOpen()
    {
        AnalyticsManager.Instance.Herocraft.ShopOpenEvent(ShopId);
        AnalyticsManager.Instance.GameAnalytics.ShopOpenDesignEvent(ShopId);
    }

    /// <summary>
    /// Logs the coin source to both analytics providers under the pack id.
    /// </summary>
    private void SendAnalyticsAddCoins(string itemId, int coins)
    {
        AnalyticsManager.Instance.Herocraft.ResourceEvent(
            HerocraftProvider.ResourceFlowTypes.Source,
            itemId,
            GameData.ResourceCurrencies.Coins,
            coins);

        AnalyticsManager.Instance.GameAnalytics.ResourceEvent(
            GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource,
            GameData.ResourceCurrencies.Coins,
            coins,
            GameData.ResourceItemTypes.All,
            itemId);
    }

    #endregion
}
