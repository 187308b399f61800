using System;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Commands;

// The combat jobs, driven as a player does through host's typed commands: map, the combat location's start dialog, the fight.
public class CombatSceneTests
{
    private const string Hud = "Combat/Hud/";

    // A save past the map tutorial with the combat location open (the combat tutorial done unless asked for); boots as host
    // does, gives the player a knife and a pistol and starts the combat location from the map.
    private static CombatPlayer Combat(bool tutorial = false, bool fresh = true)
    {
        if (fresh)
        {
            Fresh(() =>
            {
                PlayerPrefs.SetInt("TutorialMap.TutorialStepIndex", 6);
                PlayerPrefs.SetInt("TutorialCombat.TutorialStepIndex", tutorial ? 0 : 3);
                for (int i = 0; i < 3; i++)
                {
                    ZPlayerPrefs.SetInt("Location:0:" + i, 1);
                }
                ZPlayerPrefs.SetInt("PlayerLevel:0", 4);
            });
        }
        else
        {
            Game.Boot();
        }
        Inventory.Instance.AddItem(InventoryItemId.Knife, 1);
        Inventory.Instance.AddItem(InventoryItemId.WeaponPistol, 1);
        Run("click Canvas/EpisodeSelection/ScrollSnap/Content/Item0", "click Canvas/Map/Buttons/Location3", "click DialogManager/DialogCombatLevelStart(Clone)/Panel/ButtonStart");
        Assert.Equal("Combat", SceneManager.GetActiveScene().name);
        return CombatManager.Instance.Player;
    }

    // The typed path of an enemy: enemies share names, "#n" picks the nth of a name.
    private static string PathOf(CombatEnemy enemy)
    {
        var t = enemy.transform;
        return "tap Combat/Field/Enemies/" + t.name + "#" + (1 + Enumerable.Range(0, t.GetSiblingIndex()).Count(i => t.parent.GetChild(i).name == t.name));
    }

    [Fact]
    public void EnemiesArePlacedAndAimFireRetreatAndEndTurnCostAndHurt()
    {
        var player = Combat();
        Assert.Equal(new[] { 1, 1, 2 }, CombatManager.Instance.Enemies.Select(e => e.Column).OrderBy(c => c));

        Run("tap " + Hud + "NextWeapon", "tap Combat/Field/Enemies/Enemy0");
        var show = Game.Execute("show");
        Assert.Contains("Combat/Hud/Weapon/Name | Pistol", show);
        Assert.Contains("Combat/Hud/ColumnFrames/RangeMarker | number_red_3", show);
        Assert.Contains("Combat/AttackPanel/Hit | 70%", show);
        Assert.Contains("Combat/AttackPanel/Crit | 10%", show);

        // The panel covers no other enemy: a tap on the zombie beside the aimed one aims at it.
        Run("tap Combat/Field/Enemies/Enemy1");
        Assert.Equal(20, player.Ammo);
        Assert.InRange(Game.Find("Combat/AttackPanel").transform.position.x, -3.7f, -3.3f);
        Run("tap Combat/Field/Enemies/Enemy0");
        Run("tap Combat/AttackPanel");
        Assert.Equal(7, player.ActionPoints);
        Assert.Equal(19, player.Ammo);
        Assert.Contains("Combat/Field/Enemies/Enemy0/HealthText | 33", Game.Execute("show"));

        Run("tap " + Hud + "MoveLeft");
        Assert.Equal(2, player.ActionPoints);
        Assert.Contains("Message(Clone) | The retreat failed!", Game.Execute("show"));

        Run("tap " + Hud + "EndTurn", "wait 5");
        Assert.Equal(79, player.Health);
        Assert.Equal(10, player.ActionPoints);
    }

    [Fact]
    public void AnAttackIsRefusedWithoutAmmoOrActionPoints()
    {
        var player = Combat();
        Run("tap " + Hud + "NextWeapon", "tap Combat/Field/Enemies/Enemy0");
        player.Ammo = 0;
        Run("tap Combat/AttackPanel");
        Assert.Equal(10, player.ActionPoints);
        Assert.Contains("Message(Clone) | Not enough ammo!", Game.Execute("show"));

        player.Ammo = 5;
        player.ActionPoints = 2;
        Run("tap Combat/Field/Enemies/Enemy0", "tap Combat/AttackPanel");
        Assert.Equal(5, player.Ammo);
        Assert.Contains("Message(Clone) | Not enough action points!", Game.Execute("show"));
    }

    // The ammo bar's fill is cut from its sprite by the ammo count, never wider than the sprite.
    [Fact]
    public void TheAmmoBarShowsTheAmmoWithinItsSprite()
    {
        var player = Combat();
        player.Ammo = 30;
        Run("wait 1");
        Assert.Contains("Combat/Hud/Ammo/Text | 30", Game.Execute("show"));
        Assert.Equal(300, Game.Find(Hud + "Ammo/Fill").GetComponent<SpriteRenderer>().sprite.rect.width);
    }

    [Fact]
    public void ACriticalHitKillsTheEnemy()
    {
        var player = Combat();
        Run("tap " + Hud + "NextWeapon", "tap Combat/Field/Enemies/Enemy0");
        player.CurrentWeapon.Set("m_hitProbability", 1f, "m_critHit", 1f);
        player.Set("m_randomFactor", 0f);

        Run("tap Combat/AttackPanel");

        Assert.Equal(2, CombatManager.Instance.Enemies.Count(e => e.Health > 0f));
        Assert.Equal(1, Enum.GetValues<CombatManager.EnemyId>().Sum(id => GamePlayer.Instance.GetEnemyKilled(GameProgress.Instance.EpisodeIndex, id)));
    }

    // Knife in hand: fires at the nearest enemy while it is in reach, else walks right, else ends the turn.
    internal static void KillEveryEnemy(CombatPlayer player)
    {
        for (int i = 0; i < 40 && CombatManager.Instance.Enemies.Any(e => e.Health > 0); i++)
        {
            var enemy = CombatManager.Instance.Enemies.Where(e => e.Health > 0).OrderBy(e => e.Column).First();
            if (!player.IsOutOfWeaponRange(enemy) && player.ActionPoints >= player.CurrentWeapon.ActionPoints)
            {
                Run(PathOf(enemy), "tap Combat/AttackPanel");
            }
            else if (enemy.Column > player.Column + 1 && player.ActionPoints >= 3)
            {
                var ap = player.ActionPoints;
                Run("tap " + Hud + "MoveRight");
                Assert.Equal(ap - 3, player.ActionPoints);
            }
            else
            {
                Run("tap " + Hud + "EndTurn", "wait 5");
            }
        }
        Run("wait 2");
    }

    [Fact]
    public void KillingEveryEnemyShowsTheKilledAndGoesBackToTheMap()
    {
        var player = Combat();
        KillEveryEnemy(player);
        Assert.Equal(1, player.Column);
        Assert.True(IsOpen<DialogCombatLevelComplete>());
        var show = Game.Execute("show");
        Assert.Contains("KilledEnemies/Content/Item0/ItemIcon | enemy_Zombie", show);
        Assert.Contains("KilledEnemies/Content/Item0/TextPanel/Text | 2", show);
        Assert.Contains("KilledEnemies/Content/Item1/ItemIcon | enemy_Marauder", show);

        Run("click DialogManager/DialogCombatLevelComplete(Clone)/Panel/ButtonClose", "wait 2");
        Assert.Equal(Game.MapSceneName, SceneManager.GetActiveScene().name);
        Assert.Equal(1, GameProgress.Instance.GetLocationProgress(3));
    }

    [Fact]
    public void APauseResumesOnCloseAndASurrenderOrADefeatShowsDialogLostLife()
    {
        Combat();
        Run("tap " + Hud + "Pause", "click DialogManager/DialogPauseAndSettings(Clone)/Panel/ButtonClose");
        Assert.False(IsOpen<DialogPauseAndSettings>());
        Assert.Equal(1, Time.timeScale);
        Run("tap " + Hud + "Pause", "click DialogManager/DialogPauseAndSettings(Clone)/Panel/Buttons/ButtonSurrender",
            "click DialogManager/DialogActionConfirm(Clone)/Panel/ButtonConfirm", "wait 2");
        Assert.True(IsOpen<DialogLostLife>());
        Assert.Equal(100, (int)GamePlayer.Instance.Energy);
        Run("click DialogManager/DialogLostLife(Clone)/Panel/ButtonClose", "wait 2");
        Assert.Equal(Game.MapSceneName, SceneManager.GetActiveScene().name);

        // Back in the fight with little health: the first enemy's hit kills.
        GamePlayer.Instance.Health = 5;
        Run("click Canvas/Map/Buttons/Location3", "click DialogManager/DialogCombatLevelStart(Clone)/Panel/ButtonStart", "tap " + Hud + "EndTurn", "wait 5");
        Assert.True(IsOpen<DialogLostLife>());
        // The lost life restores the player's stats, and the fight is over: no enemy hits after that.
        Assert.Equal(100, (int)GamePlayer.Instance.Health);
    }

    [Fact]
    public void TheCombatTutorialAdvancesOnTheExpectedTapsAndRemembersItsStep()
    {
        var player = Combat(true);
        Assert.Contains("TutorialCanvas/TutorialCombat/Dialog0/Text | Tap a zombie", Game.Execute("show"));
        // The shade takes every tap and click off the zombie, the back button's too.
        Run("tap " + Hud + "EndTurn", "click Canvas/ButtonBack");
        Assert.True(player.IsTurn);
        Assert.Equal("Combat", SceneManager.GetActiveScene().name);
        Run("tap Combat/Field/Enemies/Enemy0", "wait 1");
        Assert.Contains("TutorialCanvas/TutorialCombat/Dialog1/Text | Tap the panel to fire", Game.Execute("show"));
        // The aim step is not saved: after a restart it comes again.
        Run("quit");
        player = Combat(true, false);
        Assert.Contains("TutorialCanvas/TutorialCombat/Dialog0/Text | Tap a zombie", Game.Execute("show"));
        Run("tap Combat/Field/Enemies/Enemy0", "wait 1", "tap Combat/AttackPanel", "wait 1");
        Assert.Equal(8, player.ActionPoints);
        Run("quit");

        player = Combat(true, false);
        Assert.Contains("TutorialCanvas/TutorialCombat/Dialog2/Text | End your turn", Game.Execute("show"));
        Run("tap Combat/Field/Enemies/Enemy0");
        Assert.Null(Game.Find("Combat/AttackPanel"));
        Run("tap " + Hud + "EndTurn");
        Assert.Null(Game.Find("TutorialCanvas"));
        Assert.False(player.IsTurn);
    }
}
