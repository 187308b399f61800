using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Host.Ui;

// The player's rules in a fight: attack costs, crits, retreat odds, invulnerability, weapon switching.
public class CombatPlayerTests
{
    private static readonly string s_prefs = Path.Combine(Path.GetTempPath(), "game-tests-combat.prefs.json");

    // The persistent managers, the given weapons in the inventory, a player and one enemy in the next column.
    // The manager only holds the field (its Start, which needs the whole scene, stays out).
    private static CombatPlayer Fight(out CombatEnemy enemy, params InventoryItemId[] weapons)
    {
        Environment.SetEnvironmentVariable("GAME_PREFS", s_prefs);
        File.Delete(s_prefs);
        Engine.Reset();
        Host.Boot.Run();
        Inventory.Instance.AddItem(InventoryItemId.Knife, -1); // the starting knife: only the given weapons are held
        foreach (var weapon in weapons)
        {
            Inventory.Instance.AddItem(weapon, 1);
        }
        var root = Root("Combat", false);
        var hud = Go("Hud", root);
        hud.Add<HudMessenger>("m_hudMessagePrefab", Go("Message", hud).Add<Text>(), "m_headShotAnim", Go("Headshot", hud).Add<Animator>(),
            "m_missAnim", Go("Miss", hud).Add<Animator>(), "m_infectedAnim", Go("Infected", hud).Add<Animator>());
        var enemies = Go("Enemies", root, false);
        var player = Go("Player", root, false).Add<CombatPlayer>();
        var manager = Go("CombatManager", root, false).Add<CombatManager>("m_fieldSize", new Vector2(8, 3), "m_columns", 8, "m_rows", 3,
            "m_enemies", enemies, "m_player", player);
        root.SetActive(true);
        manager.gameObject.SetActive(false);
        var go = Go("Enemy", enemies, false);
        enemy = go.Add<CombatEnemy>("m_enemyId", CombatManager.EnemyId.Doctor, "m_maxHealth", 100f, "m_animator", go.Add<Animator>(),
            "m_healthText", Go("HealthText", go, false).Add<TextMesh>(), "m_audioStruck", go.Add<SimpleAudioPlay>());
        enemy.Init(player.Column + 1, 0);
        Engine.Step();
        return player;
    }

    [Fact]
    public void AttackSpendsAmmoAndActionPointsAndIsRefusedWithoutThemOrOutOfTurn()
    {
        var player = Fight(out var enemy, InventoryItemId.WeaponPistol);
        var pistol = player.CurrentWeapon;
        player.Ammo = pistol.ShotAmmoCost;

        player.Attack(enemy);
        Assert.Equal(player.MaxActionPoints - pistol.ActionPoints, player.ActionPoints);
        Assert.Equal(0, (int)GamePlayer.Instance.Ammo);
        Assert.Equal(pistol.ShotAmmoCost, player.UsedAmmo);
        Assert.Equal(1, player.UsedWeapons[pistol]);

        player.Attack(enemy);
        Assert.Equal(player.MaxActionPoints - pistol.ActionPoints, player.ActionPoints);
        player.Ammo = 5;
        player.ActionPoints = pistol.ActionPoints - 1;
        player.Attack(enemy);
        player.ActionPoints = player.MaxActionPoints;
        player.EndTurn();
        player.Attack(enemy);
        Assert.Equal(5, player.Ammo);
        Assert.Equal(1, player.UsedWeapons[pistol]);
    }

    [Fact]
    public void ACriticalHitKillsTheEnemy()
    {
        var player = Fight(out var enemy, InventoryItemId.WeaponPistol);
        player.CurrentWeapon.Set("m_hitProbability", 1f, "m_critHit", 1f);
        player.Set("m_randomFactor", 0f);
        CombatEnemy killed = null;
        Action<CombatEnemyKilled> onKilled = e => killed = e.Enemy;
        EventManager.Connect(onKilled);

        player.Attack(enemy);
        EventManager.Disconnect(onKilled);

        Assert.Equal(0f, enemy.Health.Value);
        Assert.Same(enemy, killed);
        Assert.Equal(1, GamePlayer.Instance.GetEnemyKilled(GameProgress.Instance.EpisodeIndex, CombatManager.EnemyId.Doctor));
    }

    [Fact]
    public void RetreatIsLikelierTheFartherTheNearestEnemy()
    {
        var player = Fight(out var enemy, InventoryItemId.Knife);

        Assert.Equal(0.5f, player.CalculateRetreatProbability(), 3);
        enemy.Column = player.Column + 3;
        Assert.Equal(0.9f, player.CalculateRetreatProbability(), 3);
    }

    [Fact]
    public void InvulnerableTurnsAbsorbHitsAndACriticalHitKillsOtherwise()
    {
        var player = Fight(out var enemy, InventoryItemId.Knife);
        var absorbed = new List<float>();
        player.DamageAbsorbInvulnerability += absorbed.Add;
        player.RestartCombat(CombatManager.RestartModes.PlayerHealthOnly);

        player.ApplyDamage(-1, CombatManager.EnemyId.Soldier);
        player.StartTurn();
        player.ApplyDamage(30, CombatManager.EnemyId.Soldier);
        Assert.Equal(player.MaxHealth, player.Health);
        Assert.Equal(new[] { -1f, 30f }, absorbed);

        player.StartTurn();
        player.ApplyDamage(30, CombatManager.EnemyId.Soldier);
        Assert.Equal(player.MaxHealth - 30, (int)GamePlayer.Instance.Health);
        player.ApplyDamage(-1, CombatManager.EnemyId.Soldier);
        Assert.Equal(0, player.Health);
    }

    [Fact]
    public void WeaponSwitchingWrapsAroundTheHeldWeapons()
    {
        var player = Fight(out var enemy, InventoryItemId.Knife, InventoryItemId.WeaponPistol);

        player.SwitchToNextWeapon(true);
        Assert.Equal(InventoryItemId.WeaponPistol, player.CurrentWeapon.WeaponItem.Id);
        player.SwitchToNextWeapon(false);
        Assert.Equal(InventoryItemId.Knife, player.CurrentWeapon.WeaponItem.Id);
        player.SwitchToNextWeapon(false);
        player.SwitchToNextWeapon(false);
        Assert.Equal(InventoryItemId.Knife, player.CurrentWeapon.WeaponItem.Id);
    }
}
