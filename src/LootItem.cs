/*
 * Defines a loot drop of an item, with a count that is either fixed or random within a range.
 */
using UnityEngine;

public class LootItem : MonoBehaviour
{
	public InventoryItemBase m_item;
	public float m_countFrom;

	[Tooltip("0 or less then \"Count From\" means it is a fixed count (\"From Count\") item")]
	public float m_countTo;

	public float GetCount()
	{
		// The count is fixed when m_countTo is not above m_countFrom or not positive, e.g. 2 to 0
		// gives 2; otherwise it is a random float between them.
		if (m_countTo <= m_countFrom || m_countTo <= 0)
		{
			return m_countFrom;
		}

		return Random.Range(m_countFrom, m_countTo);
	}
}
