/*
 * Configures a random gift offer: a product id, a loot list and a price that switches to the
 * premium price when GameManager.IsPremium is set.
 */
using UnityEngine;

public class GiftRandomItemsList : MonoBehaviour
{
	[SerializeField]
	private string m_productId;

	[SerializeField]
	private int m_price;

	[SerializeField]
	private int m_pricePremium;

	[SerializeField]
	private LootList m_lootList;

	public string ProductId { get { return m_productId; } }
	public int Price { get { return !GameManager.IsPremium ? m_price : m_pricePremium; } }
	public LootList LootList { get { return m_lootList; } }
}
