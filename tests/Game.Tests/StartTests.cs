/*
 * Drives the game's start through typed commands, from the episode selection to the daily bonus,
 * the reminders scheduled on pause and the debug build's cheat panel. Fresh builds each save from
 * a setup action, and a reboot without Fresh shows what was stored. Text looks localized strings
 * up by id, so the checks follow the current language. The daily-bonus setup is shared by the
 * tests that need the dialog to open by itself.
 */
using System;
using System.Linq;
using DeviceNotifications;
using Host;
using TextUtils;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Commands;

// The jobs of the start, driven as a player does through host's typed commands.
public class StartTests
{
    /// <summary>
    /// The day buttons share one name, so a "#n" suffix picks the nth day, as in Days + "#1".
    /// </summary>
    private const string Days = "DialogManager/DialogDailyBonus(Clone)/Panel/Weeks/WeekPanel(Clone)/Days/DailyBonusButton(Clone)";
    private const string DebugPanel = "DialogManager/DebugPanel(Clone)";

    // The tutorial locations done and the daily bonus last taken on day 3, two days ago.
    private static void TutorialsDoneDayMissed()
    {
        ZPlayerPrefs.SetInt("Location:0:1", 1);
        ZPlayerPrefs.SetInt("Location:0:3", 1);
        // The last bonus was two days ago, so one day was missed and the week starts over.
        ZPlayerPrefs.SetDateTime("DailyBonus.LastDateRecieved", UnbiasedTimeProvider.Now.AddDays(-2), true);
        ZPlayerPrefs.SetInt("DailyBonus.LastDayNumberRecieved", 3, true);
    }

    private static string Text(string id)
    {
        // The empty second argument is passed as the default, and only stringValue is returned.
        return LocalizationManager.Instance.GetString(id, string.Empty).stringValue;
    }

    [Fact]
    public void StartConvertsAnOldSaveAndShowsTheEpisodeSelection()
    {
        // The coins go to plain PlayerPrefs, not ZPlayerPrefs, and start must carry those 77 over
        // into the player's coins.
        Fresh(() => PlayerPrefs.SetInt("PlayerCoins", 77));

        Assert.Equal("EpisodeSelection", SceneManager.GetActiveScene().name);
        Assert.Contains("Canvas/EpisodeSelection/ScrollSnap/Content/Item0/Title/Text | " + Text("ID_EPISODE_1"), Game.Execute("show"));
        Assert.Equal(77, (int)GamePlayer.Instance.Coins);
        // A save with no tutorial locations done opens no dialog over the selection, while
        // TutorialsDoneDayMissed brings the daily bonus up.
        Assert.Empty(DialogManager.Instance.OpenedDialogs);
    }

    [Fact]
    public void EpisodeSelectionOpensHelpAndInfoAndLoadsTheEpisodesMap()
    {
        Fresh();

        Run("click Canvas/EpisodeSelection/Buttons/ButtonHelp");
        Assert.NotNull(Game.Find("DialogManager/DialogHelp(Clone)/Panel/Page1"));
        Run("click DialogManager/DialogHelp(Clone)/Panel/ButtonClose", "click Canvas/EpisodeSelection/Buttons/ButtonInfo");
        // The info button opens the shared confirm dialog with the game-info message.
        Assert.Equal("ID_GAME_INFO", DialogManager.Instance.GetDialog<DialogActionConfirm>().MessageID);
        Assert.True(DialogManager.Instance.GetDialog<DialogActionConfirm>().IsOpen);
        Run("click DialogManager/DialogActionConfirm(Clone)/Panel/ButtonClose", "click Canvas/EpisodeSelection/ScrollSnap/Content/Item0");

        Assert.Equal(Game.MapSceneName, SceneManager.GetActiveScene().name);
        Assert.Equal(0, GameProgress.Instance.EpisodeIndex);
    }

    [Fact]
    public void DailyBonusOpensByItselfRestartsAMissedWeekAndGivesTodaysReward()
    {
        Fresh(TutorialsDoneDayMissed);
        var dialog = DialogManager.Instance.GetDialog<DialogDailyBonus>();
        Assert.True(dialog.IsOpen);
        var show = Game.Execute("show");
        // The missed day resets the counter to day 1 of 7 instead of day 4.
        Assert.Contains("/DayNumber | 1/7", show);
        // Today's gift shows as it is, tomorrow's in the locked material.
        Assert.Contains("/DailyItemInfo(Clone)/Icon | item_Coins\n", show);
        Assert.Contains("/DailyItemInfo(Clone)/Icon | item_Spam material GiftLocked\n", show);

        // Taking day 1 queues 10 coins as a gift and marks only day 1.
        Run("click " + Days + "#1");

        Assert.Equal(BonusStates.Recieved, dialog.CurrentDayInfo.BonusState);
        Assert.Equal(10, GameProgress.Instance.Gifts[InventoryItemId.Coins]);
        Assert.NotNull(Game.Find(Days + "#1/Mark"));
        Assert.Null(Game.Find(Days + "#2/Mark"));
    }

    [Fact]
    public void TheTakenDailyBonusAndItsGiftAreKeptAfterARestart()
    {
        Fresh(TutorialsDoneDayMissed);
        // Quit comes after the claim, so the claimed day is stored before the reboot.
        Run("click " + Days + "#1", "quit");

        Game.Boot();

        // A reboot on the same day does not open the dialog again, but the claimed state and its
        // one gift remain.
        Assert.False(DialogManager.Instance.GetDialog<DialogDailyBonus>().IsOpen);
        Assert.Equal(BonusStates.Recieved, DialogManager.Instance.GetDialog<DialogDailyBonus>().CurrentDayInfo.BonusState);
        Assert.Equal(1, GameProgress.Instance.GiftCount);
        Assert.Equal(10, GameProgress.Instance.Gifts[InventoryItemId.Coins]);
    }

    [Fact]
    public void PauseSchedulesTheRemindersAndResumeCancelsThem()
    {
        Fresh(() =>
        {
            TutorialsDoneDayMissed();
            // One life and a free gift opened just now are the state the lives and free-gift
            // reminders are built from.
            ZPlayerPrefs.SetInt("LivesCount", 1, true);
            ZPlayerPrefs.SetDateTime("FreeGiftLastOpen", UnbiasedTimeProvider.Now, true);
        });

        Run("pause");
        var texts = LocalNotifications.Scheduled.Select(n => n.Text).ToList();
        // Each id is checked by its localized text, because the scheduled notifications hold text,
        // not ids.
        foreach (var id in new[] { "ID_NOTIFY_MAX_LIVES_REFILL", "ID_NOTIFY_23_HOURS_ABSENT", "ID_NOTIFY_REPEATABLE_24_HOURS_ABSENT",
            "ID_NOTIFY_SECOND_REMIND_DAILY_BONUS", "ID_NOTIFY_FREE_GIFT_AVAILABLE" })
        {
            Assert.Contains(Text(id), texts);
        }
        Run("resume");
        // Resuming cancels every reminder scheduled on pause.
        Assert.Empty(LocalNotifications.Scheduled);
    }

    [Fact]
    public void DebugBuildTogglesTheCheatPanelWithPAndResetsTheSaveWithR()
    {
        Fresh(debugBuild: true);
        var coins = (int)GamePlayer.Instance.Coins;
        Assert.Null(Game.Find(DebugPanel));

        Run("key P", "click " + DebugPanel + "/ButtonAdd10Coins", "click " + DebugPanel + "/ButtonPlayerSetLowEnergy");
        // The added coins are read back from the store itself, not only from the player object.
        Assert.Equal(coins + 10, ZPlayerPrefs.GetInt("PlayerCoins", 0, true));
        Assert.Equal(1, (int)GamePlayer.Instance.Energy);
        Run("click " + DebugPanel + "/ButtonLoadDemoScene1");
        Assert.Equal("DemoScene1", SceneManager.GetActiveScene().name);
        // The demo scene loads with one pistol in the inventory.
        Assert.Equal(1, Inventory.Instance.GetCount(InventoryItemId.WeaponPistol));

        Run("key R", "key P");
        // After R the coins key is gone: the read returns its -1 default. With the second P the
        // panel is no longer found.
        Assert.Equal(-1, ZPlayerPrefs.GetInt("PlayerCoins", -1, true));
        Assert.Null(Game.Find(DebugPanel));
    }
}
