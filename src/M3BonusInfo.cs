/*
 * Abstract component that exposes the M3BonusType belonging to a bonus.
 */
using UnityEngine;

public abstract class M3BonusInfo : MonoBehaviour
{
    public abstract M3BonusType GetM3BonusType();
}
