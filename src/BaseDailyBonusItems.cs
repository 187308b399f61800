/*
 * Abstract gift source for one bonus day: the items to preview, the items to grant, whether the
 * grant is random, and an end-of-week flag.
 */
using UnityEngine;

public abstract class BaseDailyBonusItems : MonoBehaviour
{
    [SerializeField] private bool m_isEndWeekBonus;

    public bool IsEndWeekBonus
    {
        get { return m_isEndWeekBonus; }
    }

    public abstract GiftItem[] AllItems { get; }
    public abstract GiftItem[] GenerateGiftItems { get; }

    public abstract bool IsRandomGiftItemsGenerating { get; }
}
