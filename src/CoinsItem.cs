/*
 * Consuming adds the configured coin amount times count, rounded, to the player's coins, and
 * always succeeds.
 */
using UnityEngine;
using ZExtra.SVars;

public class CoinsItem : InventoryItemBase
{
	[SerializeField]
	private int m_count = 1;

	public override bool Consume(float count)
	{
	    GamePlayer.Instance.Coins += Mathf.RoundToInt(m_count * count);
	    return true;
	}
}
