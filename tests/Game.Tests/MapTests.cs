/*
 * Drives the map scene through typed commands, then checks the game's singletons, scene objects
 * and the `path | value` lines that `show` prints. Every test builds its save through Map. Map
 * hands a setup action to Fresh and then enters the first episode. Restart boots again without a
 * fresh save, so a check after it reads only what was stored. MapTests covers travel, path prices,
 * the map tutorial, unlock rules and the level-start dialogs. MapHudTests reuses Map with its own
 * save setups for items, weapons, gifts, lives and settings. Renaming a scene object or changing a
 * label breaks the string checks.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Commands;

// The map's jobs, driven as a player does through host's typed commands.
public class MapTests
{
    /// <summary>
    /// Path prefix of the location buttons, joined with names such as "Location1". Each location's
    /// button appears only while that location is open.
    /// </summary>
    private const string Buttons = "Canvas/Map/Buttons/";
    private const string Hud = "Canvas/Hud/";

    // Starts the game on a fresh save holding what savedData writes (by default past the map tutorial), then opens the map.
    internal static void Map(Action savedData = null, bool tutorialDone = true, bool debugBuild = false)
    {
        // The setup runs inside Fresh, so its writes form the starting save. debugBuild is passed
        // through, and the cheat-panel tests depend on it.
        Fresh(() =>
        {
            // With tutorialDone false the step index stays unwritten and the map tutorial starts
            // from its first dialog.
            if (tutorialDone)
            {
                PlayerPrefs.SetInt("TutorialMap.TutorialStepIndex", 6);
            }
            savedData?.Invoke();
        }, debugBuild);
        // Opens episode 0's map. Every test in this file starts from that scene.
        Run("click Canvas/EpisodeSelection/ScrollSnap/Content/Item0");
    }

    /// <summary>
    /// Unlike Map, this boots without Fresh. Callers first `quit` or call PlayerPrefs.Save so their
    /// state is there to be read back.
    /// </summary>
    private static void Restart()
    {
        Game.Boot();
        Run("click Canvas/EpisodeSelection/ScrollSnap/Content/Item0");
    }

    private static string Show()
    {
        return Game.Execute("show");
    }

    /// <summary>
    /// World position of the map graph's point i. The avatar's position is compared with it to tell
    /// which point the player stands on.
    /// </summary>
    private static Vector3 Point(int i)
    {
        return Game.Find("Canvas/Map/MapGraph/Point" + i).transform.position;
    }

    // The first location done: the rules open the second one.
    private static void FirstLocationDone()
    {
        ZPlayerPrefs.SetInt("Location:0:0", 1);
    }

    [Fact]
    public void AClickShowsThePathAndItsPricesASecondWalksThereAndCharges()
    {
        // Only location 0 is done, so location 1 is open and the avatar starts on point 0.
        Map(FirstLocationDone);
        Assert.Equal("Work_ep1", GameManager.Instance.CurrentMapLevelName);
        Assert.Equal(Point(0), Game.Find("Canvas/Map/Avatar").transform.position);

        // The first click only shows the route: the popup prices the walk at 4 energy and the
        // level start at 15, and the end marker is spawned.
        Run("click " + Buttons + "Location1");
        var show = Show();
        Assert.Contains("Canvas/PathPopup/Energy | -4", show);
        Assert.Contains("Canvas/PathPopup/StartEnergy | -15", show);
        Assert.Contains("Canvas/Map/Path/PathEnd(Clone)", show);

        // The second click on the same location walks there. The wait gives the avatar time to
        // arrive before the checks.
        Run("click " + Buttons + "Location1", "wait 3");
        Assert.Equal(Point(2), Game.Find("Canvas/Map/Avatar").transform.position);
        // Energy 96 is the walk's 4 taken off. The 15 start price is not charged because the
        // level-start dialog is only opened, not confirmed.
        Assert.Equal(96, (int)GamePlayer.Instance.Energy);
        Assert.Equal(96, (int)GamePlayer.Instance.Fullness);
        // Location 1 lies on graph point 2, so the stored point id and the avatar position both
        // say 2.
        Assert.Equal(2, GameProgress.Instance.GetPlayerPointId());
        Assert.True(GameProgress.Instance.IsLocationVisited(0, 1));
        Assert.Null(Game.Find("Canvas/PathPopup"));
        Assert.True(IsOpen<DialogM3LevelStart>());
    }

    [Fact]
    public void ALongPressWalksThereAndAHarderOneAlsoStartsTheLevel()
    {
        // A plain hold skips the preview click: one hold both walks and opens the dialog.
        Map(FirstLocationDone);
        Run("hold " + Buttons + "Location1", "wait 3");
        Assert.Equal(Point(2), Game.Find("Canvas/Map/Avatar").transform.position);
        Assert.True(IsOpen<DialogM3LevelStart>());

        // Map starts a second fresh save so the harder hold begins from point 0 again.
        Map(FirstLocationDone);
        // The hold's extra 0.8 argument makes it the harder press. After the wait the match-3
        // scene is active instead of the dialog.
        Run("hold " + Buttons + "Location1 0.8", "wait 3");
        Assert.Equal("matchthemup", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ThePlayersPointStatsAndVisitedLocationsAreKeptAfterARestart()
    {
        Map(FirstLocationDone);
        // A preview click, then a walking click, then quit, so the new point and stats are stored
        // before the reboot.
        Run("click " + Buttons + "Location1", "click " + Buttons + "Location1", "wait 3", "quit");

        Restart();

        Assert.Equal(Point(2), Game.Find("Canvas/Map/Avatar").transform.position);
        Assert.Equal(96, (int)GamePlayer.Instance.Energy);
        Assert.True(GameProgress.Instance.IsLocationVisited(0, 1));
        // Assert.Same checks that the map manager returns the scene's own MapLocation component,
        // not merely an equal one.
        Assert.Same(Game.Find("Canvas/Map/Locations/Location1").GetComponent<MapLocation>(), MapManager.Instance.GetPlayerMapLocation());
    }

    [Fact]
    public void StartingALocationReachesAnalytics()
    {
        Map();
        // Analytics calls are checked by the lines they write to the console, so Console.Out is
        // redirected for the start.
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            Run("click " + Buttons + "Location0", "click DialogManager/DialogM3LevelStart(Clone)/Panel/ButtonStart");
        }
        finally
        {
            // Restored in finally so a failing Run does not leave later tests writing into this
            // writer.
            Console.SetOut(console);
        }

        Assert.Contains("[HeroCraftSDK] track location_start", output.ToString());
        // The progression id joins the episode id, the location id and a 0, for the first location
        // of episode 1.
        Assert.Contains("[GameAnalytics] progression GAProgressionStatusStart ID_EPISODE_1:ID_E1_LOC_01:0", output.ToString());
    }

    [Fact]
    public void TheMapTutorialShowsItsStepsAdvancesOnInputAndResumesAfterARestart()
    {
        // tutorialDone false leaves the tutorial on its first step, Dialog0.
        Map(null, false);
        const string Tutorial = "TutorialCanvas/TutorialMap/";
        Assert.NotNull(Game.Find(Tutorial + "Dialog0"));
        Assert.True(TutorialBase.IsAnyTutorialsEnable);

        // The shade takes a click off the step's target: the gift shop under it does not open.
        Run("wait 1", "click Canvas/Hud/GiftShop/Button");
        Assert.False(IsOpen<DialogBuyGift>());
        // A click on the tutorial canvas itself advances from Dialog0 to Dialog1, which points an
        // arrow at the step's target.
        Run("click TutorialCanvas/TutorialMap", "wait 1");
        Assert.NotNull(Game.Find(Tutorial + "Dialog1"));
        Assert.NotNull(Game.Find(Tutorial + "ClickRect1/ArrowAnchor/Arrow"));
        // Off the step's location the shade takes the click: the watch does not end the step.
        Run("click " + Hud + "Watch/Button", "wait 1");
        Assert.NotNull(Game.Find(Tutorial + "Dialog1"));
        // A click on location 0, the step's target, moves on to Dialog2 and also opens the
        // level-start dialog under it.
        Run("click " + Buttons + "Location0", "wait 2");
        Assert.NotNull(Game.Find(Tutorial + "Dialog2"));
        Assert.True(IsOpen<DialogM3LevelStart>());
        Run("quit");

        // After the reboot the tutorial resumes at Dialog2 with the level dialog open, not back at
        // Dialog0.
        Restart();
        Run("wait 2");
        Assert.Null(Game.Find(Tutorial + "Dialog0"));
        Assert.NotNull(Game.Find(Tutorial + "Dialog2"));
        Assert.True(IsOpen<DialogM3LevelStart>());
    }

    [Fact]
    public void TravelIsRefusedWhenThePathCostsTooMuch()
    {
        // Energy is stored through ZPlayerPrefs with the extra true flag, the same form the other
        // stat writes in these tests use.
        Map(() =>
        {
            FirstLocationDone();
            ZPlayerPrefs.SetInt("PlayerEnergy", 4, true);
        });

        // Energy 4 equals the -4 walk price the first test reads, yet the walk is still refused.
        Run("click " + Buttons + "Location1", "click " + Buttons + "Location1", "wait 3");

        Assert.True(IsOpen<DialogNotEnoughParams>());
        // After the refusal the avatar, the energy and the stored point id all keep their starting
        // values.
        Assert.Equal(Point(0), Game.Find("Canvas/Map/Avatar").transform.position);
        Assert.Equal(4, (int)GamePlayer.Instance.Energy);
        Assert.Equal(0, GameProgress.Instance.GetPlayerPointId());
    }

    [Fact]
    public void AnUnlockRuleOpensALocationOnlyAfterTheRequiredLevel()
    {
        // A fresh save with no location done shows only the first location.
        Map();
        Assert.NotNull(Game.Find(Buttons + "Location0"));
        Assert.Null(Game.Find(Buttons + "Location1"));

        FirstLocationDone();
        // FirstLocationDone writes after the map has loaded, so the save is flushed and the map is
        // rebuilt before the rule can open location 1.
        PlayerPrefs.Save();
        Restart();

        Assert.NotNull(Game.Find(Buttons + "Location1"));
        // Only the next location opens: location 2 stays hidden.
        Assert.Null(Game.Find(Buttons + "Location2"));
    }

    [Fact]
    public void TheMatch3StartDialogShowsThePricesAndStartPaysAndLoadsTheLevel()
    {
        Map();

        Run("click " + Buttons + "Location0");
        var show = Show();
        // The start dialog prices the level at 10 energy and shows a progress of "Lv. 0/1".
        Assert.Contains("DialogM3LevelStart(Clone)/Panel/PriceEnergy | -10", show);
        Assert.Contains("DialogM3LevelStart(Clone)/Panel/Progress | Lv. 0/1", show);
        Run("click DialogManager/DialogM3LevelStart(Clone)/Panel/ButtonStart");

        // Start pays the 10: energy and fullness both fall to 90.
        Assert.Equal(90, (int)GamePlayer.Instance.Energy);
        Assert.Equal(90, (int)GamePlayer.Instance.Fullness);
        // Location 0 starts its match-3 level in the tutorial scene, not the plain one.
        Assert.Equal("matchthemup_tutorial", SceneManager.GetActiveScene().name);
        Assert.Equal("ID_E1_LOC_01", GameManager.Instance.CurrentLocation.Id);
    }

    [Fact]
    public void ALevelWithoutTasksListsNoneAfterOneWithTasks()
    {
        // A debug build is needed for the cheat panel, and PlayerLevel:0 = 2 keeps location 1 on a
        // level that has tasks.
        Map(() =>
        {
            FirstLocationDone();
            ZPlayerPrefs.SetInt("PlayerLevel:0", 2);
        }, debugBuild: true);
        Run("click " + Buttons + "Location1");
        Assert.Contains("DialogM3LevelStart(Clone)/Panel/Tasks/Content/Item0", Show());

        // The close button shuts location 1's dialog. The first P opens the cheat panel and the
        // second closes it after all locations are unlocked. Location 2 then gets a preview click
        // and a walking click.
        Run("click DialogManager/DialogM3LevelStart(Clone)/Panel/ButtonClose", "key P", "click DialogManager/DebugPanel(Clone)/ButtonUnlockAllLocations", "key P",
            "click " + Buttons + "Location2", "click " + Buttons + "Location2", "wait 3");
        Assert.True(IsOpen<DialogM3LevelStart>());
        // The dialog for location 2 is rebuilt with no task items, even though location 1's dialog
        // listed some just before.
        Assert.DoesNotContain("DialogM3LevelStart(Clone)/Panel/Tasks/Content/Item0", Show());
    }

    [Fact]
    public void TheCombatStartDialogListsTheEnemiesAndStartPays()
    {
        Map(() =>
        {
            // The first three locations are done, so the combat location 3 is reachable.
            ZPlayerPrefs.SetInt("Location:0:0", 1);
            ZPlayerPrefs.SetInt("Location:0:1", 1);
            ZPlayerPrefs.SetInt("Location:0:2", 1);
            ZPlayerPrefs.SetInt("PlayerLevel:0", 4);
        });

        Run("click " + Buttons + "Location3");
        Assert.True(IsOpen<DialogCombatLevelStart>());
        // The first task row's count of 2 is the enemy number the dialog lists.
        Assert.Contains("DialogCombatLevelStart(Clone)/Panel/Tasks/Content/Item0/TextPanel/Text | 2", Show());
        Run("click DialogManager/DialogCombatLevelStart(Clone)/Panel/ButtonStart");

        // Starting the fight leaves 80 energy, and combat settings are filled in for the combat
        // scene.
        Assert.Equal(80, (int)GamePlayer.Instance.Energy);
        Assert.NotNull(GameManager.Instance.CombatSettings);
    }

    [Fact]
    public void WithTooLittleEnergyOrNoLivesTheLocationOffersHelpInstead()
    {
        // Energy 10 equals location 0's start price of 10, and the help dialog opens instead of
        // the level dialog.
        Map(() => ZPlayerPrefs.SetInt("PlayerEnergy", 10, true));
        Run("click " + Buttons + "Location0");
        Assert.True(IsOpen<DialogNotEnoughParams>());

        // A level with tasks needs a life.
        Map(() =>
        {
            FirstLocationDone();
            ZPlayerPrefs.SetInt("PlayerLevel:0", 2);
            // Lives are set to 0 on a level with tasks, so the add-lives dialog takes the place of
            // the start dialog.
            ZPlayerPrefs.SetInt("LivesCount", 0, true);
        });
        Run("click " + Buttons + "Location1");
        Assert.True(IsOpen<DialogAddLives>());
        Assert.False(IsOpen<DialogM3LevelStart>());
    }
}

public class MapHudTests
{
    private const string Hud = "Canvas/Hud/";
    /// <summary>
    /// Path of the Spam entry in the HUD food panel, used both for the feeding click and for the
    /// hold that shows its info.
    /// </summary>
    private const string Food = Hud + "Items/PanelFood/ScrollView/Content/Spam";

    // Three cans of meat, a pistol and a knife, half the energy.
    internal static void Supplies()
    {
        // Energy starts at 50 so that eating has room to raise it.
        ZPlayerPrefs.SetInt("PlayerEnergy", 50, true);
        // The inventory is stored as JSON: a list of ItemId/Count records.
        ZPlayerPrefs.SetString("Inventory", "{\"Inventory\":[{\"ItemId\":\"Spam\",\"Count\":3},{\"ItemId\":\"WeaponPistol\",\"Count\":1},{\"ItemId\":\"Knife\",\"Count\":1}]}");
    }

    [Fact]
    public void TheItemPanelFeedsThePlayerAndTheHudShowsItemsAndWeapons()
    {
        MapTests.Map(Supplies);

        // Eating one Spam gives the +10 that its info dialog shows, 50 to 60, and leaves 2 of 3.
        Run("click " + Hud + "Items/ButtonFood", "click " + Food);
        Assert.Equal(60, (int)GamePlayer.Instance.Energy);
        Assert.Equal(2, Inventory.Instance.GetCount(InventoryItemId.Spam));
        Assert.Contains(Hud + "Items/ButtonFood/Counter | 2", Game.Execute("show"));

        // A hold on the item opens its info dialog instead of eating it.
        Run("hold " + Food);
        Assert.Contains("DialogItemInfo(Clone)/Panel/Energy/Text | +10", Game.Execute("show"));
        Run("click DialogManager/DialogItemInfo(Clone)/Panel/ButtonClose", "click " + Hud + "ButtonWeapons");
        var show = Game.Execute("show");
        Assert.Contains(Hud + "WeaponPopup/Content/Item0/Params/Damage/Text | 20", show);
        Assert.Contains(Hud + "WeaponPopup/Content/Item1/Params/HitProb/Text | 90", show);

        Run("click " + Hud + "ButtonInventory");
        Assert.True(IsOpen<DialogInventory>());
    }

    [Fact]
    public void TheWeaponListShowsTheStatsOfTheWeaponsHeldPastOneNoLongerHeld()
    {
        // The save holds only Spam. The weapons are added at runtime through the inventory.
        MapTests.Map(() => ZPlayerPrefs.SetString("Inventory", "{\"Inventory\":[{\"ItemId\":\"Spam\",\"Count\":3}]}"));
        // A gift's knife whose count rounds to nothing leaves a record of none, listed before the pistol.
        Inventory.Instance.AddItem(InventoryItemId.Knife, 0);
        Inventory.Instance.AddItem(InventoryItemId.WeaponPistol, 1);

        Run("click " + Hud + "ButtonWeapons");
        var show = Game.Execute("show");
        // The zero-count knife record is skipped, so the pistol fills the first slot.
        Assert.Contains(Hud + "WeaponPopup/Content/Item0/ItemIcon | item_WeaponPistol", show);
        Assert.Contains(Hud + "WeaponPopup/Content/Item0/Params/Damage/Text | 20", show);
    }

    [Fact]
    public void ABoughtGiftIsDroppedOnTheMapAndPickedUpIntoTheInventory()
    {
        MapTests.Map();

        // Opens the gift shop, picks static gift 0 and buys it. A helicopter appears on the map.
        Run("click " + Hud + "GiftShop/Button", "click DialogManager/DialogBuyGift(Clone)/Panel/ButtonStaticGift0",
            "click DialogManager/DialogBuyGift(Clone)/GiftInfoDialog/Panel/ButtonBuy", "wait 1");
        Assert.NotNull(Game.Find("Canvas/Gifts/Helicopter"));
        // The pickup button is not there yet after one second. It appears only after the further
        // wait below.
        Assert.Null(Game.Find(Hud + "GiftPickup"));

        Run("wait 5", "click " + Hud + "GiftPickup");
        // The pickup gives 20 coins and 5 Spam and empties the gift queue.
        Assert.Equal(20, (int)GamePlayer.Instance.Coins);
        Assert.Equal(5, Inventory.Instance.GetCount(InventoryItemId.Spam));
        Assert.Equal(0, GameProgress.Instance.GiftCount);
    }

    /// <summary>
    /// Reel is the random-gift reel panel inside the gift shop dialog, and Spin reads its entries
    /// and result.
    /// </summary>
    private const string Shop = "DialogManager/DialogBuyGift(Clone)/", Reel = Shop + "GiftRandomScrollDialog/Panel/";

    // Spins the random gift's reel: the entry left on the middle line of the 300-high area (100-high entries) is the reward shown as won.
    private static InventoryItemId Spin(params string[] clicks)
    {
        // Each spin waits 5 seconds so the reel has stopped before its entries are read.
        Run(clicks.Append("wait 5").ToArray());
        // Single fails the test unless exactly one active entry sits between y -150 and -250. An
        // entry at -200 is picked, while entries at -100 and -300 are not.
        var middle = Game.Find(Reel + "ScrollArea/Content").transform.Cast<RectTransform>()
            .Single(t => t.gameObject.activeSelf && t.anchoredPosition.y < -150 && t.anchoredPosition.y > -250);
        var won = Game.Find(Reel + "SelectedItem/SelectedItemInfo(Clone)/Icon").GetComponent<Image>().sprite.name;
        Assert.Equal(won, middle.GetComponentInChildren<Image>().sprite.name);
        // The won sprite's name, minus its "item_" prefix, is parsed as the item id. For example
        // "item_Spam" gives Spam.
        return (InventoryItemId)Enum.Parse(typeof(InventoryItemId), won.Substring("item_".Length));
    }

    [Fact]
    public void TheRandomGiftReelStopsOnTheDrawnRewardAndItIsFreeOnceEveryFourHours()
    {
        MapTests.Map(() => ZPlayerPrefs.SetInt("PlayerCoins", 100, true));
        Assert.NotNull(Game.Find(Hud + "GiftShop/FreeGift"));

        // The first spin is the free one, so the coins stay at 100.
        var free = Spin("click " + Hud + "GiftShop/Button", "click " + Shop + "Panel/ButtonRandomGift0", "click " + Shop + "GiftRandomInfoDialog/Panel/ButtonBuy");
        Assert.Equal(100, (int)GamePlayer.Instance.Coins);
        // A second spin from the reel's buy panel costs 10, from 100 to 90.
        var bought = Spin("click " + Reel + "BuyPanel/ButtonBuy");
        Assert.Equal(90, (int)GamePlayer.Instance.Coins);
        Assert.True(GameProgress.Instance.Gifts.ContainsKey(free) && GameProgress.Instance.Gifts.ContainsKey(bought));

        // Both rewards reach the gift queue, and the pickup empties it. The free-gift mark is gone
        // once the free spin is used.
        Run("click " + Reel + "ButtonClose", "wait 6", "click " + Hud + "GiftPickup");
        Assert.Equal(0, GameProgress.Instance.GiftCount);
        Assert.Null(Game.Find(Hud + "GiftShop/FreeGift"));

        // Moving the last free open back four hours brings the mark back within the next two
        // seconds.
        ZPlayerPrefs.SetDateTime("FreeGiftLastOpen", UnbiasedTimeProvider.Now.AddHours(-4), true);
        Run("wait 2");
        Assert.NotNull(Game.Find(Hud + "GiftShop/FreeGift"));
    }

    [Fact]
    public void TheMapShowsTheNextLifeTimerAndLivesAreRefilledForCoins()
    {
        // With one life the timer shows a countdown, not "--:--".
        MapTests.Map(() => ZPlayerPrefs.SetInt("LivesCount", 1, true));
        var show = Game.Execute("show");
        Assert.Contains(Hud + "Lives/Count | 1", show);
        Assert.DoesNotContain(Hud + "Lives/Timer | --:--", show);

        Run("click " + Hud + "Lives/ButtonPlus");
        // There is no free-life button in this dialog, so only the paid refill is tried.
        Assert.Null(Game.Find("DialogManager/DialogAddLives(Clone)/Panel/ButtonFreeLife"));
        Run("click DialogManager/DialogAddLives(Clone)/Panel/ButtonRefill");

        // The refill brings lives to 3, spends the coins down to 0 and clears the timer to
        // "--:--".
        Assert.Equal(3, GamePlayer.Instance.GetLivesCount());
        Assert.Equal(0, (int)GamePlayer.Instance.Coins);
        Assert.Contains(Hud + "Lives/Timer | --:--", Game.Execute("show"));
    }

    [Fact]
    public void TheNextLifeTimerIsKeptWhenTheDeviceLanguageChangesBetweenRuns()
    {
        // The culture is global to the process, so the finally block puts it back for the other
        // tests.
        var culture = CultureInfo.CurrentCulture;
        try
        {
            // Lives ran out an hour and a half ago: one is back, the next comes in half an hour.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            MapTests.Map(() =>
            {
                ZPlayerPrefs.SetInt("LivesCount", 1, true);
                // The refill time is written in a fixed invariant format, independent of the
                // culture set for the run.
                ZPlayerPrefs.SetString("LastLifeRefillTime", UnbiasedTimeProvider.Now.AddMinutes(-90).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), true);
            });
            Run("quit");
            // The second boot runs under a different culture and must still read the saved time.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            Game.Boot();
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
        Assert.Equal(2, GamePlayer.Instance.GetLivesCount());
        // Half an hour is 1800 seconds. The 100-second margin covers the time the two boots take.
        Assert.InRange(GamePlayer.Instance.SecondsToNextLife(), 1700, 1800);
    }

    [Fact]
    public void TheCoinShopDoesNotOpenInThePremiumBuild()
    {
        MapTests.Map();

        Run("click " + Hud + "Coins/ButtonPlus");

        // The coins plus button leaves the buy-coins dialog shut.
        Assert.False(IsOpen<DialogBuyCoins>());
    }

    [Fact]
    public void EscapeOpensTheSettingsWhoseTogglesLanguageHelpAndExitWork()
    {
        MapTests.Map();
        // Shadows the class's location button path inside this test only.
        const string Buttons = "DialogManager/DialogPauseAndSettings(Clone)/Panel/Buttons/";

        // Escape opens the pause-and-settings dialog, and the sound button turns the music off.
        Run("key Escape", "click " + Buttons + "ButtonSound");
        float volume;
        Assert.True(AudioManager.Instance.MasterMixer.GetFloat("MusicVolume", out volume));
        // Music off sets the mixer's MusicVolume to -80 dB, and the button text reads "Music:
        // off".
        Assert.Equal(-80f, volume);
        Assert.Contains(Buttons + "ButtonSound/Text | Music: off", Game.Execute("show"));

        Run("click " + Buttons + "ButtonHelp");
        Assert.True(IsOpen<DialogHelp>());
        Run("click DialogManager/DialogHelp(Clone)/Panel/ButtonClose", "click " + Buttons + "ButtonMainMenu");
        // The main menu button does not leave the game directly: it opens a confirmation with the
        // exit-game message.
        Assert.Equal("ID_EXIT_GAME_CONFIRMATION", DialogManager.Instance.GetDialog<DialogActionConfirm>().MessageID);
    }
}
