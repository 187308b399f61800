/*
 * Inspector-configured gift bundles: GiftItem pairs an item with a count, and GiftItemsList holds
 * an array of them with a product id and a premium base price, the shape GameProgress.AddGifts
 * takes.
 */
using UnityEngine;
using System;

[Serializable]
public class GiftItem
{
	public InventoryItemBase m_loot;
	public int m_count;

	public GiftItem(InventoryItemBase loot, int count)
	{
		m_loot = loot;
		m_count = count;
	}
}

public class GiftItemsList : MonoBehaviour
{
	[SerializeField]
	private GiftItem[] m_items;

	[SerializeField]
	private string m_productId;

	[SerializeField]
	private int m_basePricePremium;

	public GiftItem[] Items { get { return m_items; } }
	public string ProductId { get { return m_productId; } }
	public int BasePricePremium { get { return m_basePricePremium; } }
}
