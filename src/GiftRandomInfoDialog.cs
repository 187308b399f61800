/*
 * Previews the possible loot of a random gift and passes the purchase to a scroll dialog.
 * SelectGift rebuilds the items panel with one card per distinct item id in the loot list, gun
 * cards for weapon ids strictly between WeaponPistol and OtherBattleHammer, and scrolls to the
 * top. BuyGift, when the gift is free or affordable, hands the gift to the scroll dialog, closes
 * this one and sets a flag that OnClose checks to open the scroll dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GiftRandomInfoDialog : DialogBase
{
    [SerializeField]
    private TextUtils.TextLocalization m_caption;
    [SerializeField]
    private Text m_priceText;
    [SerializeField]
    private Image m_priceImage;
    [SerializeField]
    private GiftItemInfo m_itemInfoPrefab;
    [SerializeField]
    private GiftGunInfo m_gunInfoPrefab;
    [SerializeField]
    private RectTransform m_itemsPanel;
    [SerializeField]
    private GiftRandomScrollDialog m_scrollDialog;

    private GiftRandomItemsList m_currentGift;

    private bool m_openScrollDialogAfterClose;
    private bool m_isFreeOpen;

    public void SelectGift(GiftRandomItemsList gift, string giftCaptionId, string price, bool isFreeOpen)
    {
        m_currentGift = gift;
        m_isFreeOpen = isFreeOpen;

        m_caption.TextID = giftCaptionId;
        m_priceText.text = price;

        m_priceImage.gameObject.SetActive(!m_isFreeOpen);

        while (m_itemsPanel.childCount > 0)
        {
            DestroyImmediate(m_itemsPanel.GetChild(0).gameObject);
        }

        // Only the first loot entry for each item id gets a card; later entries with the same id
        // are skipped.
        HashSet<InventoryItemId> addedItems = new HashSet<InventoryItemId>();
        foreach (LootList.ProbableLootItem item in m_currentGift.LootList.LootItems)
        {
            // Loot counts may be fractional and are rounded, e.g. 2.6 becomes 3.
            GiftItem gi = new GiftItem(item.loot.m_item, Mathf.RoundToInt(item.loot.GetCount()));

            if (addedItems.Contains(gi.m_loot.Id))
                continue;

            addedItems.Add(gi.m_loot.Id);

            if (gi.m_loot.Id > InventoryItemId.WeaponPistol && gi.m_loot.Id < InventoryItemId.OtherBattleHammer)
            {
                GiftGunInfo gunInfo = Instantiate(m_gunInfoPrefab);
                gunInfo.SetWeapon(gi.m_loot.Id);
                // Passing false keeps the prefab's local layout instead of preserving its world
                // position under the panel.
                gunInfo.RectTransform.SetParent(m_itemsPanel, false);
            }
            else
            {
                GiftItemInfo giftItemInfo = Instantiate(m_itemInfoPrefab);
                giftItemInfo.SetItem(gi.m_loot, gi.m_count);
                // Counts are hidden because the random gift's actual amounts are not fixed by this
                // preview.
                giftItemInfo.ShowItemCount = false;
                giftItemInfo.RectTransform.SetParent(m_itemsPanel, false);
            }
        }

        m_itemsPanel.GetComponentInParent<ScrollRect>().verticalNormalizedPosition = 1.0f;
    }

    public void BuyGift()
    {
        // A free open skips the coin check; otherwise coins equal to the price are enough.
        if (GamePlayer.Instance.Coins >= m_currentGift.Price || m_isFreeOpen)
        {
            m_scrollDialog.SelectGift(m_currentGift, m_isFreeOpen);
            Close();
            m_openScrollDialogAfterClose = true;
        }
        else
        {
            GameManager.Instance.HandleNotEnoughCoins(m_currentGift.Price, null);
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
        m_currentGift = null;
        // The flag is cleared before opening so a later close that follows no purchase does not
        // reopen the scroll dialog.
        if (m_openScrollDialogAfterClose)
        {
            m_openScrollDialogAfterClose = false;
            m_scrollDialog.Open();
        }
    }
}
