/*
 * Inventory item that adds a configurable move-back-on-hit flag, read through MoveBackOnHit.
 */
using UnityEngine;

public class WeaponItem : InventoryItemBase
{
	[SerializeField]
	private bool m_moveBackOnHit;

	public bool MoveBackOnHit
	{
		get { return m_moveBackOnHit; }
	}
}
