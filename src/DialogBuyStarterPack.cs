/*
 * Starter pack offer dialog that picks a pack for the running platform, shows its store price and
 * buys it. Start subscribes to the payment manager's product-info and purchase events, and every
 * Open requests product info again. A successful purchase grants the pack's items, sends
 * OnBoughtEvent, marks the offer bought, logs the opening count and closes. Closing resets
 * OnBoughtEvent and sends AdditionalDialogBuyGiftClosed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class DialogBuyStarterPack : DialogIapAutoOffer
{
    [Serializable]
    public class PlatformsPacks : KeyValuePairClass<RuntimePlatform, GiftItemsList> { }

    [SerializeField]
    private GiftItemsList m_pack;

    [SerializeField]
    private PlatformsPacks[] m_specificPlatformsPacks;

    [SerializeField]
    private Text m_priceText;

    private GiftItemsList m_starterPack;

    /// <summary>
    /// Callers may change this for one opening. Close restores GiftBought.
    /// </summary>
    private SimpleEvents m_onBoughtEvent = SimpleEvents.GiftBought;

    protected override void Awake()
    {
        base.Awake();
        // Takes the first entry for the running platform and falls back to m_pack when none
        // matches.
        PlatformsPacks platformsPack = Array.Find(m_specificPlatformsPacks, i => i.Key == Application.platform);

        m_starterPack = platformsPack != null ? platformsPack.Value : m_pack;
    }

    public SimpleEvents OnBoughtEvent
    {
        get { return m_onBoughtEvent; }
        set { m_onBoughtEvent = value; }
    }

    protected override string OfferTriggerLocPlayedKey { get { return "StarterPack.TriggerLocationPlayed"; } }

    protected override string OpeningOfferCountKey { get { return "StarterPack.OpeningCount"; } }

    protected override string IsOfferBoughtKey { get { return "StarterPack.IsBought"; } }

    public override void Open(System.Action onClose)
    {
        base.Open(onClose);
        PaymentManager.Instance.RequestProductsInfo();
    }

    protected override void Start()
    {
        base.Start();
        PaymentManager.Instance.PurchaseCompleted += OnPurchaseCompleted;
        PaymentManager.Instance.ProductsInfoReceived += OnProductsInfoReceived;
        PaymentManager.Instance.RequestProductsInfo();
    }

    void OnDestroy()
    {
        PaymentManager.Instance.PurchaseCompleted -= OnPurchaseCompleted;
        PaymentManager.Instance.ProductsInfoReceived -= OnProductsInfoReceived;
    }
     
    void OnProductsInfoReceived(List<PaymentManager.ProductInfo> productsInfo)
    {
        PaymentManager.ProductInfo info = productsInfo.Find(p => p.ProductName == m_starterPack.ProductId);
        // The label shows the price and then the currency code on a second line, or stays empty if
        // the product is not listed.
        m_priceText.text = info == null ? string.Empty : info.PriceText + Environment.NewLine + info.CurrencyCode;
    }

    public void OnBuyButtonClick()
    {
        PaymentManager.Instance.PurchaseProduct(m_starterPack.ProductId, "giftPack", "starterPack");
    }

    void OnPurchaseCompleted(string productId, bool success)
    {
        // Failed purchases and purchases of other products are ignored.
        if(success && productId == m_starterPack.ProductId)
        {
            GameProgress.Instance.AddGifts(m_starterPack.ProductId, m_starterPack.Items);
            EventManager.SendSimpleEvent(OnBoughtEvent);
            IsOfferBought = true;

            AnalyticsManager.Instance.GameAnalytics.DesignEvent("buyStarterPackOpenCount", OpeningOfferCount.ToString(CultureInfo.InvariantCulture));

            Close();
        }
    }

    public override void Close()
    {
        base.Close();
        // Reset so that a custom event set for one opening does not carry over to the next.
        OnBoughtEvent = SimpleEvents.GiftBought;
    }
    protected override void OnClose()
    {
        base.OnClose();
        EventManager.SendSimpleEvent(SimpleEvents.AdditionalDialogBuyGiftClosed);
    }
}
