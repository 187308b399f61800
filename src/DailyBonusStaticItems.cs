/*
 * Daily bonus with fixed gifts: preview and grant return the same array, chosen each call from the
 * premium or regular set.
 */
using UnityEngine;

public class DailyBonusStaticItems : BaseDailyBonusItems
{
    [SerializeField] private GiftItem[] m_items;
    [SerializeField] private GiftItem[] m_itemsPremium;

    public override GiftItem[] AllItems
    {
        get { return GetItems(); }
    }

    public override GiftItem[] GenerateGiftItems
    {
        get { return GetItems(); }
    }

    public override bool IsRandomGiftItemsGenerating
    {
        get { return false; }
    }

    private GiftItem[] GetItems()
    {
        return GameManager.IsPremium ? m_itemsPremium : m_items;
    }
}
