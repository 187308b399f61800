/*
 * Daily bonus that grants one random loot item, drawn from a premium or regular loot list
 * according to premium status at the time of each call.
 */
using System.Linq;
using UnityEngine;

public class DailyBonusRandomItems : BaseDailyBonusItems
{
    [SerializeField] private LootList m_lootList;
    [SerializeField] private LootList m_lootListPremium;

    public override GiftItem[] AllItems
    {
        get
        {
            // For display only: lists every possible loot item with a count of 0.
            return GetLootList().LootItems.Select(i => new GiftItem(i.loot.m_item, 0)).ToArray();
        }
    }

    public override GiftItem[] GenerateGiftItems
    {
        get 
        {
            // Each read draws a new random item, so two reads can grant different gifts.
            LootItem item = GetLootList().GenerateItem();
            // The generated count is rounded to a whole number.
            var ret = new GiftItem(item.m_item, Mathf.RoundToInt(item.GetCount()));
            return new GiftItem[] { ret };
        }
    }

    public override bool IsRandomGiftItemsGenerating
    {
        get { return true; }
    }

    private LootList GetLootList()
    {
        return GameManager.IsPremium ? m_lootListPremium : m_lootList;
    }
}
