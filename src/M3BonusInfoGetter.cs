/*
 * Returns the M3BonusType component found on a separately assigned object.
 */
using UnityEngine;

public class M3BonusInfoGetter : M3BonusInfo
{
    [SerializeField]
    private GameObject bonusInfoObject;

    public override M3BonusType GetM3BonusType()
    {
        return bonusInfoObject.GetComponent<M3BonusType>();
    }
}
