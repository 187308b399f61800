/*
 * The player's side of a combat level: the column the player stands in, the turn and its action
 * points, health and ammo (the player's own, kept in GamePlayer), the weapons the inventory holds,
 * the hit, crit and retreat chances and the attack. A critical hit (damage -1) kills, on either
 * side; turns of invulnerability absorb every hit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CombatPlayer : MonoBehaviour
{
    [SerializeField] private int m_startColumn = 0;
    [SerializeField] private int m_maxActionPoints = 10;
    [Tooltip("Part of the hit and crit chances lost per column beyond the first")]
    [SerializeField] private float m_distancePenalty = 0.1f;
    [Tooltip("The roll moves the hit and crit chances by up to this, either way")]
    [SerializeField] private float m_randomFactor = 0.05f;
    [Tooltip("Chance to retreat with an enemy in the next column")]
    [SerializeField] private float m_retreatProbability = 0.5f;
    [Tooltip("Retreat chance gained per column between the player and the nearest enemy")]
    [SerializeField] private float m_retreatPerColumn = 0.2f;
    [Tooltip("Turns of invulnerability given when the player goes on after a defeat")]
    [SerializeField] private int m_continueInvulnerabilityTurns = 2;

    private int m_column;
    private int m_actionPoints;
    private int m_invulnerabilityTurns;
    private bool m_isTurn;
    private List<CombatWeapon> m_weapons;
    private int m_weaponIndex;

    public event Action<int> HealthChanged;
    public event Action<int> InvulnerabilityTurnsChanged;
    public event Action<float> DamageAbsorbInvulnerability;

    public int Column { get { return m_column; } }
    public bool IsTurn { get { return m_isTurn; } }
    public int MaxActionPoints { get { return m_maxActionPoints; } }
    public int ActionPoints { get { return m_actionPoints; } set { m_actionPoints = value; } }
    public int Ammo { get { return GamePlayer.Instance.Ammo; } set { GamePlayer.Instance.Ammo = value; } }
    public int MaxHealth { get { return GamePlayer.Instance.CharacterParams.MaxHealth; } }
    public CombatWeapon CurrentWeapon { get { return m_weapons.Count > 0 ? m_weapons[m_weaponIndex] : null; } }
    public Dictionary<CombatWeapon, int> UsedWeapons { get; private set; }
    public int UsedAmmo { get; private set; }

    public int Health
    {
        get { return GamePlayer.Instance.Health; }
        set
        {
            GamePlayer.Instance.Health = value;
            if (HealthChanged != null)
            {
                HealthChanged(Health);
            }
        }
    }

    private int InvulnerabilityTurns
    {
        get { return m_invulnerabilityTurns; }
        set
        {
            m_invulnerabilityTurns = value;
            if (InvulnerabilityTurnsChanged != null)
            {
                InvulnerabilityTurnsChanged(value);
            }
        }
    }

    private void Awake()
    {
        m_weapons = Inventory.Instance.GetGroup(InventoryItemGroup.Weapon).Where(r => r.count > 0)
            .Select(r => r.item.GetComponent<CombatWeapon>()).Where(w => w != null).ToList();
        StartFight();
    }

    private void StartFight()
    {
        m_column = m_startColumn;
        m_actionPoints = m_maxActionPoints;
        m_isTurn = true;
        UsedWeapons = new Dictionary<CombatWeapon, int>();
        UsedAmmo = 0;
    }

    public void RestartCombat(CombatManager.RestartModes mode)
    {
        Health = MaxHealth;
        if (mode == CombatManager.RestartModes.Full)
        {
            StartFight();
            InvulnerabilityTurns = 0;
        }
        else
        {
            InvulnerabilityTurns = m_continueInvulnerabilityTurns;
        }
    }

    public void MoveRight()
    {
        m_column++;
    }

    public void MoveLeft()
    {
        m_column--;
    }

    public void SpendActionPoints(int actionPoints)
    {
        m_actionPoints -= actionPoints;
    }

    public void StartTurn()
    {
        m_isTurn = true;
        m_actionPoints = m_maxActionPoints;
        if (m_invulnerabilityTurns > 0)
        {
            InvulnerabilityTurns = m_invulnerabilityTurns - 1;
        }
    }

    public void EndTurn()
    {
        m_isTurn = false;
    }

    public void SwitchToNextWeapon(bool reverse)
    {
        if (m_weapons.Count > 0)
        {
            m_weaponIndex = (m_weaponIndex + (reverse ? m_weapons.Count - 1 : 1)) % m_weapons.Count;
        }
    }

    public bool IsOutOfWeaponRange(CombatEnemy enemy)
    {
        return enemy.Column - m_column > CurrentWeapon.Range;
    }

    private float DistanceFactor(CombatEnemy enemy)
    {
        return 1f - (enemy.Column - m_column - 1) * m_distancePenalty;
    }

    public float CalculateHitProbabilityWithoutRandomFactors(CombatEnemy enemy)
    {
        return Mathf.Clamp01(CurrentWeapon.HitProbability * DistanceFactor(enemy));
    }

    public float CalculateCritHitProbabilityWithoutRandomFactors(CombatEnemy enemy)
    {
        return Mathf.Clamp01(CurrentWeapon.CritHit * DistanceFactor(enemy));
    }

    public float CalculateRetreatProbability()
    {
        var nearest = CombatManager.Instance.Enemies.Where(e => e.Health > 0f).Select(e => e.Column - m_column).DefaultIfEmpty(int.MaxValue).Min();
        return nearest == int.MaxValue ? 1f : Mathf.Clamp01(m_retreatProbability + (nearest - 1) * m_retreatPerColumn);
    }

    private bool Roll(float probability)
    {
        return UnityEngine.Random.value < probability + UnityEngine.Random.Range(-m_randomFactor, m_randomFactor);
    }

    public void Attack(CombatEnemy enemy)
    {
        var weapon = CurrentWeapon;
        if (!m_isTurn)
        {
            return;
        }
        if (m_actionPoints < weapon.ActionPoints || Ammo < weapon.ShotAmmoCost)
        {
            HudMessenger.Instance.AddMessage(Singleton<TextUtils.LocalizationManager, SingletoPolicyCreate>.Instance.GetString(
                m_actionPoints < weapon.ActionPoints ? "ID_COMBAT_NO_AP" : "ID_COMBAT_NO_AMMO").stringValue);
            return;
        }

        SpendActionPoints(weapon.ActionPoints);
        Ammo -= weapon.ShotAmmoCost;
        UsedAmmo += weapon.ShotAmmoCost;
        int used;
        UsedWeapons.TryGetValue(weapon, out used);
        UsedWeapons[weapon] = used + 1;
        GamePlayer.Instance.AddInventoryItemUsed(weapon.WeaponItem.Id);
        EventManager.SendSimpleEvent(SimpleEvents.CombatPlayerAttack);

        if (Roll(CalculateHitProbabilityWithoutRandomFactors(enemy)))
        {
            bool isCrit = Roll(CalculateCritHitProbabilityWithoutRandomFactors(enemy));
            if (isCrit)
            {
                HudMessenger.Instance.ShowHeadshot();
            }
            enemy.ApplyDamage(isCrit ? -1f : weapon.Damage, weapon);
        }
        else
        {
            HudMessenger.Instance.ShowMiss();
        }
    }

    public void ApplyDamage(float damage, CombatManager.EnemyId enemyId)
    {
        if (m_invulnerabilityTurns > 0)
        {
            if (DamageAbsorbInvulnerability != null)
            {
                DamageAbsorbInvulnerability(damage);
            }
            return;
        }

        if (damage < 0f && enemyId == CombatManager.EnemyId.Zombie)
        {
            HudMessenger.Instance.ShowInfected();
        }
        Health = damage < 0f ? 0 : Mathf.Max(0, Health - Mathf.RoundToInt(damage));
    }
}
