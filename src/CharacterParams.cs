using System;
using UnityEngine;

/// <summary>
/// The player character's limits, starting stock and the energy and fullness prices of walking a
/// map path (per unit of length) and of starting a level (per unit of the level's base price).
/// </summary>
[Serializable]
public class CharacterParams
{
    [SerializeField] private int m_maxHealth = 100;
    [SerializeField] private int m_maxFullness = 100;
    [SerializeField] private int m_maxEnergy = 100;
    [SerializeField] private int m_initialAmmo = 20;
    [SerializeField] private int m_initialCoins = 100;

    [SerializeField] private float m_pathEnergyCoef = 1f;
    [SerializeField] private float m_pathFullnessCoef = 1f;
    [SerializeField] private float m_startLevelEnergyCoef = 1f;
    [SerializeField] private float m_startLevelFullnessCoef = 1f;

    public int MaxHealth { get { return m_maxHealth; } }
    public int MaxFullness { get { return m_maxFullness; } }
    public int MaxEnergy { get { return m_maxEnergy; } }
    public int InitialAmmo { get { return m_initialAmmo; } }
    public int InitialCoins { get { return m_initialCoins; } }

    public int GetPathEnergyPrice(float pathLength)
    {
        return Mathf.RoundToInt(pathLength * m_pathEnergyCoef);
    }

    public int GetPathFullnessPrice(float pathLength)
    {
        return Mathf.RoundToInt(pathLength * m_pathFullnessCoef);
    }

    public int GetStartLevelEnergyPrice(int basePrice)
    {
        return Mathf.RoundToInt(basePrice * m_startLevelEnergyCoef);
    }

    public int GetStartLevelFullnessPrice(int basePrice)
    {
        return Mathf.RoundToInt(basePrice * m_startLevelFullnessCoef);
    }
}
