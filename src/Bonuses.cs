/*
 * Collects the M3BonusType components found among the rotating elements' children in Awake, and
 * can rotate the ring so that a chosen bonus comes to angle 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class Bonuses : MonoBehaviour
{
    public List<M3BonusType> M3BonusesTypes { get; private set; }

    [SerializeField]
    private RotatingElements m_rotatingElements = null;

    private void Awake()
    {
        M3BonusesTypes = new List<M3BonusType>();
        foreach (Transform child in m_rotatingElements.transform.GetChildren())
        {
            M3BonusType m3BonusType = child.GetComponent<M3BonusType>();
            // Children without an M3BonusType component are skipped.
            if (m3BonusType)
            {
                M3BonusesTypes.Add(m3BonusType);
            }
        }
    }

    public void RotateToBonusType(M3BonusType m3BonusType)
    {
        m_rotatingElements.RotateToTargetAngle(0, m3BonusType.gameObject, true);
    }
}
