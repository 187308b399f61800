/*
 * Consuming adds the configured ammo amount times count, rounded to the nearest integer, to the
 * player's ammo, and always succeeds.
 */
using UnityEngine;
using ZExtra.SVars;

public class AmmoItem : InventoryItemBase
{
    [SerializeField]
    private int m_count = 1;

    public override bool Consume(float count)
    {
	GamePlayer.Instance.Ammo += Mathf.RoundToInt(m_count * count);
        return true;
    }
}
