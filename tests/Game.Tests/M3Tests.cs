using System;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using static Commands;

// The match-3 level's jobs, driven as a player does through host's typed commands.
public class M3Tests
{
    private const string Items = "M3/M3Map/MapItems/";

    // Starts the first level on a save past the map tutorial (and, unless asked for, past the match-3 tutorials); closes the merge help.
    private static void Level(bool tutorials = false, Action savedData = null, int location = 0)
    {
        MapTests.Map(() =>
        {
            if (!tutorials)
            {
                foreach (var key in new[] { "TutorialM3.TutorialStepIndex", "TutorialM3BonusCrowbar.TutorialStepIndex", "TutorialM3BonusMat.TutorialStepIndex",
                    "TutorialM3BonusClock.TutorialStepIndex", "TutorialM3FinalElementPassed", "TutorialM3BaseElementPassed", "TutorialM3UniversalElementPassed" })
                {
                    PlayerPrefs.SetInt(key, 3);
                }
            }
            savedData?.Invoke();
        });
        var button = "click Canvas/Map/Buttons/Location" + location;
        Run(location == 0 ? new[] { button } : new[] { button, button, "wait 3" });
        Run("click DialogManager/DialogM3LevelStart(Clone)/Panel/ButtonStart", "click DialogManager/DialogM3ConvertHelp(Clone)/Panel/ButtonClose");
    }

    private static void Tap(params int[] cells)
    {
        for (int i = 0; i + 1 < cells.Length; i += 2)
        {
            Run("tap M3/M3Map/MapGround/Tile_" + cells[i] + "_" + cells[i + 1]);
        }
    }

    private static MatchItemParams Item(int c, int r)
    {
        var go = Game.Find(Items + "Tile_" + c + "_" + r);
        return go == null ? null : go.GetComponent<MatchItemParams>();
    }

    private static string Id(int c, int r)
    {
        var item = Item(c, r);
        return item == null ? "-" : item.Branch + "" + item.ItemLevel;
    }

    // The opening items: base, food 1, food 1, food 0 x3, base, base, ...; the base goes to the pocket; the last food 0 merges
    // three into a food 1, which merges with the other two into a food 2, the top level. The base goes by a pocket tap or a drag.
    private static void MergeToTopFood(bool drag = false)
    {
        Run(drag ? "drag M3/M3GUI/NextItem/M3IconBase(Clone) M3/M3GUI/Pocket" : "tap M3/M3GUI/Pocket", "wait 1");
        Tap(0, 1, 0, 2, 2, 1, 2, 2, 1, 1);
    }

    [Fact]
    public void ItemsArePlacedMergedInCascadeAndTopItemsCollectedWhileTheTimerRuns()
    {
        Level();
        MergeToTopFood(true);
        Assert.Equal("Food2", Id(1, 1));
        Assert.Equal("-", Id(2, 1));
        Assert.Equal("-", Id(0, 2));
        Assert.Equal(9, (int)MatchThemUp.Instance.EnergyLevel);

        Run("tap M3/M3GUI/Pocket/M3IconBase(Clone)", "tap M3/M3Map/MapGround/Tile_3_0", "tap " + Items + "Tile_1_1");
        Assert.Equal("Base0", Id(3, 0));
        Assert.Null(Game.Find("M3/M3GUI/Pocket/M3IconBase(Clone)"));
        Assert.NotNull(Game.Find("M3/M3GUI/NextItem/M3IconBase(Clone)"));
        Assert.Equal("-", Id(1, 1));
        Assert.Equal(5, MatchThemUp.Instance.ResourceCount(MatchItemParams.MatchBranches.Food));
        var show = Game.Execute("show");
        Assert.Contains("M3/M3GUI/Resources/Res0/Count | 5", show);
        Assert.Contains("M3/M3GUI/Energy/Value | 9", show);
        Run("wait 15");
        Assert.Contains("M3/M3GUI/HudTimer/Text | 02:3", Game.Execute("show"));
    }

    private static string[] Names(Transform t)
    {
        return Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).name).ToArray();
    }

    // The third location's fifth level is random: each placed item brings one from the level's spawn settings (a base item) onto a
    // free cell, and none when it took the last one; the board is played full, a tap on the first free cell a turn, until a level
    // ends on such a tap. The undo history keeps its last 16 steps.
    [Fact]
    public void ARandomLevelSpawnsItsSpawnItemsOnFreeCellsOnly()
    {
        bool lastCellTaken = false;
        int longest = 0;
        for (int level = 0; level < 10 && !(lastCellTaken && longest > 16); level++)
        {
            Level(false, () => { ZPlayerPrefs.SetInt("Location:0:1", 1); ZPlayerPrefs.SetInt("Location:0:2", 4); }, 2);
            var items = Game.Find("M3/M3Map/MapItems").transform;
            for (int turn = 1; ; turn++)
            {
                var before = Names(items);
                var free = Names(Game.Find("M3/M3Map/MapGround").transform).Except(before).ToArray();
                if (free.Length == 0)
                {
                    longest = Math.Max(longest, turn - 1);
                    break;
                }
                Run("tap M3/M3Map/MapGround/" + free[0]);
                var spawned = Names(items).Except(before).Where(n => n != free[0]).ToArray();
                if (items.childCount == before.Length + 2)
                {
                    var cell = spawned[0].Split('_');
                    Assert.Equal("Base0", Id(int.Parse(cell[1]), int.Parse(cell[2])));
                }
                lastCellTaken |= free.Length == 1 && items.childCount == before.Length + 1;
                Assert.DoesNotContain("\nM3Item", "\n" + Game.Execute("show"));
                Assert.InRange(GameObject.Find("HistoryRoot").transform.childCount, 1, 16);
            }
        }
        Assert.True(lastCellTaken && longest > 16);
    }

    private static void Bonus(string bonus, string target = null)
    {
        Run("tap M3/Bonuses/Wheel/" + bonus);
        if (target != null)
        {
            Run("tap " + target);
        }
    }

    [Fact]
    public void EachBonusDoesItsEffectForEnergyBoughtWithCoins()
    {
        Level(false, () => ZPlayerPrefs.SetInt("PlayerCoins", 10, true));
        Tap(0, 0, 0, 1, 0, 2, 2, 1, 2, 2);
        const string Confirm = "click DialogManager/DialogActionConfirm(Clone)/Panel/ButtonConfirm";

        // Too little energy: the dialog sells 1000 for 10 coins.
        Bonus("CrowBar", Items + "Tile_0_0");
        Run(Confirm);
        Assert.Equal(0, (int)GamePlayer.Instance.Coins);
        Assert.Equal(1000, (int)MatchThemUp.Instance.EnergyLevel);

        Run("tap " + Items + "Tile_0_0");
        Assert.Equal("-", Id(0, 0));
        Bonus("Mat", "M3/M3Map/MapGroundBack/Tile_4_0");
        Assert.NotNull(Game.Find("M3/M3Map/MapGround/Tile_4_0"));
        Bonus("Telekinesis", Items + "Tile_0_1");
        Run("tap " + Items + "Tile_2_1");
        Assert.Equal("Food0 Food1", Id(0, 1) + " " + Id(2, 1));
        var timer = Game.Find("M3/M3GUI/Timer").GetComponent<MatchTimer>();
        var left = timer.TimeToEnd;
        Bonus("Clock");
        Assert.InRange(timer.TimeToEnd, left + 28, left + 30);
        Bonus("Retort");
        Assert.Equal("Food1 Food2 Food2 Food1", Id(0, 1) + " " + Id(0, 2) + " " + Id(2, 1) + " " + Id(2, 2));
        Bonus("Bomb", Items + "Tile_2_2");
        Assert.Equal("- - Food1", Id(2, 2) + " " + Id(2, 1) + " " + Id(0, 1));
        Assert.Equal(0, (int)MatchThemUp.Instance.EnergyLevel);

        Run("tap M3/M3GUI/Energy/ButtonBuy", Confirm);
        Assert.True(DialogManager.Instance.GetDialog<DialogNotEnoughCoins>().IsOpen);
    }

    [Fact]
    public void AWinPaysTheCollectedResourcesAndLootAndAFailOrSurrenderCostsALife()
    {
        Level();
        MergeToTopFood();
        Run("tap " + Items + "Tile_1_1", "wait 181");
        Assert.True(DialogManager.Instance.GetDialog<DialogM3LevelComplete>().IsOpen);
        Assert.InRange(Inventory.Instance.GetCount(InventoryItemId.Spam), 5, 7);
        Assert.Equal(1, GameProgress.Instance.GetLocationProgress(0, 0));
        Assert.Contains("Collected/Content/Item0/TextPanel/Text | 5", Game.Execute("show"));
        Run("click DialogManager/DialogM3LevelComplete(Clone)/Panel/ButtonClose");
        Assert.NotNull(Game.Find("Canvas/Map"));

        // The second level has tasks: food is collected toward its task; giving up before all are done spends a life (this premium build keeps the count and refills the stats).
        Level(false, () => ZPlayerPrefs.SetInt("Location:0:0", 1), 1);
        MergeToTopFood();
        Run("tap " + Items + "Tile_1_1");
        Assert.Contains("M3/M3GUI/Resources/Res0/Task | 3", Game.Execute("show"));
        Assert.Equal(5, MatchThemUp.Instance.ResourceCount(MatchItemParams.MatchBranches.Food));
        Run("click Canvas/ButtonPause", "click DialogManager/DialogPauseAndSettings(Clone)/Panel/Buttons/ButtonSurrender",
            "click DialogManager/DialogActionConfirm(Clone)/Panel/ButtonConfirm");
        Assert.True(DialogManager.Instance.GetDialog<DialogLostLife>().IsOpen);
        Assert.Equal(100, (int)GamePlayer.Instance.Energy);
        Run("click DialogManager/DialogLostLife(Clone)/Panel/ButtonClose");
        Assert.NotNull(Game.Find("Canvas/Map"));

        // The third location's sixth level is timed, with tasks: met tasks are told and the level plays on; a surrender then keeps what was collected.
        Action sixthLevel = () => { ZPlayerPrefs.SetInt("Location:0:1", 1); ZPlayerPrefs.SetInt("Location:0:2", 5); };
        Level(false, sixthLevel, 2);
        MergeToTopFood();
        Run("tap " + Items + "Tile_1_1");
        Assert.True(IsOpen<DialogTasksAccomplished>());
        Run("click DialogManager/DialogTasksAccomplished(Clone)/Panel/ButtonOk", "click Canvas/ButtonPause", "click DialogManager/DialogPauseAndSettings(Clone)/Panel/Buttons/ButtonSurrender");
        Assert.Contains("End the level and keep what you have collected?", Game.Execute("show"));
        Run("click DialogManager/DialogActionConfirm(Clone)/Panel/ButtonConfirm");
        Assert.True(IsOpen<DialogM3LevelComplete>());
        Assert.Equal(6, GameProgress.Instance.GetLocationProgress(0, 2));
        Assert.Contains("Collected/Content/Item0/TextPanel/Text | 5", Game.Execute("show"));

        // With its tasks unmet, the level fails when its time runs out.
        Level(false, sixthLevel, 2);
        Run("wait 61");
        Assert.True(IsOpen<DialogLostLife>());
        Assert.Equal(5, GameProgress.Instance.GetLocationProgress(0, 2));
    }

    [Fact]
    public void TheTutorialsShowTheirStepsAdvanceOnTheExpectedInputAndRememberWhereTheyStopped()
    {
        Level(true);
        Assert.NotNull(Game.Find("TutorialM3Canvas/TutorialM3/Dialog0"));
        Assert.Equal("0", Game.Execute("show").Split("CrowBar/Price | ")[1].Substring(0, 1));

        // "Tap to go on" lets no tap reach the board; the next step lets only its cell through.
        Tap(0, 1);
        Run("click TutorialM3Canvas/TutorialM3", "wait 1");
        Assert.NotNull(Game.Find("TutorialM3Canvas/TutorialM3/Dialog1"));
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialM3.TutorialStepIndex"));
        Run("tap M3/M3GUI/Pocket");
        Tap(0, 1);
        Assert.Null(Item(0, 1));
        Assert.Equal("-", Id(1, 1));

        // Placing an item on that cell is the step's input; the next step opens the play area. The first top item and the first base
        // item bring their own tutorials.
        Tap(1, 1);
        Run("wait 1");
        Tap(0, 1, 0, 2, 2, 2, 2, 3, 1, 2);
        Assert.NotNull(Game.Find("TutorialM3Canvas/TutorialM3/Dialog2"));
        Run("click M3TutorialBaseElement(Clone)/Tutorial", "click M3TutorialFinalElement(Clone)/Tutorial");
        Assert.Null(Game.Find("M3TutorialFinalElement(Clone)"));
        Assert.Null(Game.Find("M3TutorialBaseElement(Clone)"));
        Run("tap " + Items + "Tile_1_2");
        Assert.Null(Game.Find("TutorialM3Canvas"));

        // The crowbar is free while it is taught.
        Tap(3, 0);
        Bonus("CrowBar", Items + "Tile_3_0");
        Assert.Null(Game.Find("TutorialM3BonusCrowbarCanvas"));
        Assert.Equal(9, (int)MatchThemUp.Instance.EnergyLevel);
        Assert.Contains("CrowBar/Price | 50", Game.Execute("show"));
        foreach (var key in new[] { "TutorialM3.TutorialStepIndex", "TutorialM3BonusCrowbar.TutorialStepIndex", "TutorialM3FinalElementPassed", "TutorialM3BaseElementPassed" })
        {
            Assert.NotEqual(0, PlayerPrefs.GetInt(key));
        }

        // The level that introduces the mat teaches it the same way.
        Level(false, () => { ZPlayerPrefs.SetInt("Location:0:1", 1); PlayerPrefs.SetInt("TutorialM3BonusMat.TutorialStepIndex", 0); }, 2);
        Assert.Contains("Mat/Price | 0", Game.Execute("show"));
        Bonus("Mat", "M3/M3Map/MapGroundBack/Tile_4_0");
        Assert.NotNull(Game.Find("M3/M3Map/MapGround/Tile_4_0"));
        Assert.Null(Game.Find("TutorialM3BonusMatCanvas"));
        Assert.Contains("Mat/Price | 50", Game.Execute("show"));
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialM3BonusMat.TutorialStepIndex"));

        // The free retort of its level's tutorial upgrades what the player placed (a base item becomes a drawn one).
        Level(false, () => { ZPlayerPrefs.SetInt("Location:0:1", 1); ZPlayerPrefs.SetInt("Location:0:2", 2); }, 2);
        Tap(0, 0);
        var placed = Id(0, 0);
        Bonus("Retort");
        Assert.NotEqual(placed, Id(0, 0));
        Assert.Null(Game.Find("TutorialM3BonusRetortCanvas"));

        // On the third location's sixth level (timed, with tasks) the clock is taught when 5 seconds are left.
        Level(false, () => { ZPlayerPrefs.SetInt("Location:0:1", 1); ZPlayerPrefs.SetInt("Location:0:2", 5); PlayerPrefs.SetInt("TutorialM3BonusClock.TutorialStepIndex", 0); }, 2);
        Run("wait 54");
        Assert.Null(Game.Find("M3TutorialBonusClock(Clone)"));
        Run("wait 2");
        Assert.Contains("Clock/Price | 0", Game.Execute("show"));
        Bonus("Clock");
        Run("wait 1");
        Assert.Null(Game.Find("M3TutorialBonusClock(Clone)"));
        Assert.InRange(Game.Find("M3/M3GUI/Timer").GetComponent<MatchTimer>().TimeToEnd, 30, 35);
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialM3BonusClock.TutorialStepIndex"));
    }
}
