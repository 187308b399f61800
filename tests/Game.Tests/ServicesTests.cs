/*
 * Checks three game services that outlast a reboot: the knife-fight kill counter behind an
 * achievement, the notifications switch that decides what is scheduled on pause, and the store,
 * whose purchases deliver only when billing reports them as paid. Tests boot the game with Fresh
 * or Map, drive it with typed commands, and read stored values, console output or the
 * scheduled-notification list.
 */
using System;
using System.IO;
using Assets.Scripts.Achievements;
using DeviceNotifications;
using Host;
using UnityEngine;
using Xunit;
using static Commands;

// The services jobs rest on: an achievement counter and the notifications switch, kept across a restart.
public class ServicesTests
{
    [Fact]
    public void KnifeKillsCountUpToTheAchievementAcrossARestartAndUnlockIt()
    {
        Fresh();
        int target = AchievementsManager.Instance.AchievementsValues.Ach11ZombieKilled;
        // Adds one fewer kill than the target, so the achievement is not reached before the
        // reboot.
        for (int i = 1; i < target; i++)
        {
            GamePlayer.Instance.AddEnemyKilled(CombatManager.EnemyId.Zombie, InventoryItemId.Knife);
        }
        Run("quit");
        Game.Boot();

        var output = new StringWriter();
        var stdout = Console.Out;
        Console.SetOut(output);
        try
        {
            GamePlayer.Instance.AddEnemyKilled(CombatManager.EnemyId.Zombie, InventoryItemId.Knife);
            // Two more kills pass the target. With a target of 10, 9 + 2 gives 11, yet the stored
            // counter must read 10.
            GamePlayer.Instance.AddEnemyKilled(CombatManager.EnemyId.Zombie, InventoryItemId.Knife);
        }
        finally
        {
            Console.SetOut(stdout);
        }
        Assert.Equal(target, PlayerPrefs.GetInt("Achievement11ZombieKilled"));
        Assert.Contains(Achievements.Achievement11KnifeFight + " 100%", output.ToString());
    }

    [Fact]
    public void TheNotificationsSwitchIsKeptAcrossARestartAndObeyedOnPause()
    {
        MapTests.Map();
        for (int i = 0; i < 2; i++)
        {
            // Each pass flips the switch and reboots. The first pass turns it off, so nothing is
            // scheduled on pause. The second turns it back on.
            Run("key Escape", "click DialogManager/DialogPauseAndSettings(Clone)/Panel/Buttons/ButtonNotifications", "quit");
            Game.Boot();
            Run("pause");
            Assert.Equal(i == 1, LocalNotifications.Scheduled.Count > 0);
            // Resuming and entering the map again puts the next pass where Escape opens the
            // settings.
            Run("resume", "click Canvas/EpisodeSelection/ScrollSnap/Content/Item0");
        }
    }

    [Fact]
    public void TheStoreAnswersUnpaidAndOnlyAPaidPurchaseDeliversThePack()
    {
        Fresh();
        DialogManager.Instance.GetDialog<DialogBuyStarterPack>().Open();
        const string buy = "click DialogManager/DialogBuyStarterPack(Clone)/Panel/ButtonBuy";
        Run(buy);
        Assert.Equal(0, GameProgress.Instance.GiftCount);
        // Paid is reset in finally so later tests meet an unpaid store again.
        Store.Billing.Paid = true;
        try
        {
            Run(buy);
        }
        finally
        {
            Store.Billing.Paid = false;
        }
        Assert.True(GameProgress.Instance.GiftCount > 0);
    }
}
