/*
 * Presents a fixed gift pack and sells it either for in-game coins or through a store payment.
 * SelectGift and SelectGiftPremium set the price display and mode, then rebuild the info panel
 * with one card per gift item, using a gun card for weapon ids strictly between WeaponPistol and
 * OtherBattleHammer and a generic card otherwise. BuyGift either spends coins, reports analytics
 * and grants the items at once, or starts a payment whose completion callback grants the static
 * gift for the reported product. Closing broadcasts a closed event and drops the current gift.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GiftInfoDialog : DialogBase
{
    [SerializeField]
    private RectTransform m_infoPanel;
    [SerializeField]
    private TextUtils.TextLocalization m_caption;
    [SerializeField]
    private Text m_priceText;
    [SerializeField]
    private Image m_priceIcon;
    [SerializeField]
    private GiftItemInfo m_giftInfoPrefab;
    [SerializeField]
    private GiftGunInfo m_gunInfoPrefab;
    [SerializeField]
    private ScrollRect m_scrollRect;

    private GiftItemsList m_currentGift;
    /// <summary>
    /// Read only when m_isPremium is true; SelectGift leaves the previous value untouched.
    /// </summary>
    private int m_pricePremium;
    private bool m_isPremium;

    public void SelectGift(GiftItemsList gift, string giftCaptionId, string priceText)
    {
        m_priceText.text = priceText;
        m_priceIcon.gameObject.SetActive(false);
        m_isPremium = false;
        SelectGiftCommon(gift, giftCaptionId);
    }

    public void SelectGiftPremium(GiftItemsList gift, string giftCaptionId, int pricePremium)
    {
        m_priceText.text = pricePremium.ToString();
        m_priceIcon.gameObject.SetActive(true);
        m_pricePremium = pricePremium;
        m_isPremium = true;
        SelectGiftCommon(gift, giftCaptionId);
    }

    private void SelectGiftCommon(GiftItemsList gift, string giftCaptionId)
    {
        m_currentGift = gift;
        m_caption.TextID = giftCaptionId;

        // DestroyImmediate makes childCount drop at once; a deferred Destroy would leave the count
        // unchanged and this loop would not end.
        while (m_infoPanel.childCount > 0)
        {
            DestroyImmediate(m_infoPanel.GetChild(0).gameObject);
        }

        foreach (GiftItem giftItem in m_currentGift.Items)
        {
            GameObject go;
            // Bounds are strict, so WeaponPistol and OtherBattleHammer themselves get the generic
            // item card.
            if (giftItem.m_loot.Id > InventoryItemId.WeaponPistol && giftItem.m_loot.Id < InventoryItemId.OtherBattleHammer)
            {
                //Gun
                go = Instantiate(m_gunInfoPrefab.gameObject);

            }
            else
            {
                go = Instantiate(m_giftInfoPrefab.gameObject);
            }

            // SetParent keeps the world transform by default, so local scale is reset to one
            // afterwards.
            go.transform.SetParent(m_infoPanel);
            go.transform.localScale = Vector3.one;

            if (giftItem.m_loot.Id > InventoryItemId.WeaponPistol && giftItem.m_loot.Id < InventoryItemId.OtherBattleHammer)
            {
                go.GetComponent<GiftGunInfo>().SetWeapon(giftItem.m_loot.Id);
            }
            else
            {
                go.GetComponent<GiftItemInfo>().SetItem(giftItem.m_loot, giftItem.m_count);
            }
        }
    }

    private void OnEnable()
    {
        StartCoroutine(ScrollUpItems());
    }

    private IEnumerator ScrollUpItems()
    {
        // Waiting one frame lets the layout take in the new cards before scrolling; a normalized
        // position of 1 is the top.
        yield return null;
        m_scrollRect.verticalNormalizedPosition = 1;
    }

    protected override void Start()
    {
        base.Start();
        // OnPurchaseCompleted looks the gift up by product id, so any successful static gift
        // purchase reported here grants its items and closes this dialog.
        PaymentManager.Instance.PurchaseCompleted += OnPurchaseCompleted;
    }

    private void OnDestroy()
    {
        PaymentManager.Instance.PurchaseCompleted -= OnPurchaseCompleted;
    }

    public void BuyGift()
    {
        if (m_isPremium)
        {
            // Equal coins are enough: a price of 100 with 100 coins buys and leaves 0.
            if (m_pricePremium > GamePlayer.Instance.Coins)
            {
                GameManager.Instance.HandleNotEnoughCoins(m_pricePremium, null);
            }
            else
            {
                GameProgress.Instance.AddGifts(m_currentGift.ProductId, m_currentGift.Items);
                GamePlayer.Instance.Coins -= m_pricePremium;

                AnalyticsManager.Instance.Herocraft.ResourceEvent(Assets.Scripts.Analytics.HerocraftProvider.ResourceFlowTypes.Sink, m_currentGift.ProductId, GameData.ResourceCurrencies.Coins, m_pricePremium, null);
                AnalyticsManager.Instance.GameAnalytics.ResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSink, GameData.ResourceCurrencies.Coins, m_pricePremium, GameData.ResourceItemTypes.All, m_currentGift.ProductId);

                EventManager.SendSimpleEvent(SimpleEvents.GiftBought);
                Close();
            }
        }
        else
        {
            // This only starts the store purchase; items are granted later in OnPurchaseCompleted.
            PaymentManager.Instance.PurchaseProduct(m_currentGift.ProductId, "giftPack", DialogBuyGift.ShopId);
        }
    }

    private void OnPurchaseCompleted(string productId, bool success)
    {
        if (success)
        {
            // The gift comes from the store's product id rather than m_currentGift, which OnClose
            // sets to null; an unknown id grants nothing.
            GiftItemsList gift = GameData.Instance.GetStaticGift(productId);
            if (gift != null)
            {
                GameProgress.Instance.AddGifts(gift.ProductId, gift.Items);
                EventManager.SendSimpleEvent(SimpleEvents.GiftBought);
                Close();
            }
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
        EventManager.SendSimpleEvent(SimpleEvents.AdditionalDialogBuyGiftClosed);
        m_currentGift = null;
    }
}
