/*
 * Restores the player's fullness, energy and health by configured amounts when eaten, but only if
 * a stat the item raises is below its maximum. Otherwise Consume returns false, so Inventory keeps
 * the item instead of spending it.
 */
using UnityEngine;
using ZExtra.SVars;

public class FoodItem : InventoryItemBase
{
    [Header("Restore")]
    [SerializeField]
    private int m_food;
    [SerializeField]
    private int m_energy;
    [SerializeField]
    private int m_health;
    [SerializeField]
    private AudioClip m_consumeAudioClip;

    public int Food { get { return m_food; } }
    public int Energy { get { return m_energy; } }
    public int Health { get { return m_health; } }
    public AudioClip ConsumeAudioClip { get { return m_consumeAudioClip; } }

    public override bool Consume(float count)
    {
        // The item is usable when some stat with a positive amount is not full; e.g. m_food 5 with
        // fullness at max but m_health 10 with health below max still counts as usable.
        var show = (m_food > 0 && GamePlayer.Instance.Fullness < GamePlayer.Instance.CharacterParams.MaxFullness)
            || (m_energy > 0 && GamePlayer.Instance.Energy < GamePlayer.Instance.CharacterParams.MaxEnergy)
            || (m_health > 0 && GamePlayer.Instance.Health < GamePlayer.Instance.CharacterParams.MaxHealth);

        if (show)
        {
            // Once usable, all three stats are raised by count times their amount, rounded, even
            // the ones that were already full.
            GamePlayer.Instance.Fullness += Mathf.RoundToInt(count * m_food);
            GamePlayer.Instance.Energy += Mathf.RoundToInt(count * m_energy);
            GamePlayer.Instance.Health += Mathf.RoundToInt(count * m_health);

            // The use is recorded only on success.
            GamePlayer.Instance.AddInventoryItemUsed(Id);
        }
        return show;
    }
}
