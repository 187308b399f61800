using System;
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The map's jobs, driven as a player does through host's typed commands.
public class MapTests
{
    private static readonly string s_prefs = Path.Combine(Path.GetTempPath(), "game-map-tests.prefs.json");
    private const string Buttons = "Canvas/Map/Buttons/";
    private const string Hud = "Canvas/Hud/";

    // Starts the game on a fresh save holding what savedData writes (by default past the map tutorial), then opens the map.
    private static void Map(Action savedData = null, bool tutorialDone = true)
    {
        Environment.SetEnvironmentVariable("GAME_PREFS", s_prefs);
        File.Delete(s_prefs);
        Engine.Reset();
        if (tutorialDone)
        {
            PlayerPrefs.SetInt("TutorialMap.TutorialStepIndex", 6);
        }
        savedData?.Invoke();
        PlayerPrefs.Save();
        Restart();
    }

    private static void Restart()
    {
        Game.Boot();
        Run("click Canvas/EpisodeSelection/ScrollSnap/Content/Item0");
    }

    private static void Run(params string[] commands)
    {
        foreach (var command in commands)
        {
            Assert.Null(Game.Execute(command));
        }
    }

    private static string Show()
    {
        return Game.Execute("show");
    }

    private static bool IsOpen<T>() where T : DialogBase
    {
        return DialogManager.Instance.GetDialog<T>().IsOpen;
    }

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
        Map(FirstLocationDone);
        Assert.Equal("Work_ep1", GameManager.Instance.CurrentMapLevelName);
        Assert.Equal(Point(0), Game.Find("Canvas/Map/Avatar").transform.position);

        Run("click " + Buttons + "Location1");
        var show = Show();
        Assert.Contains("Canvas/PathPopup/Energy | -4", show);
        Assert.Contains("Canvas/PathPopup/StartEnergy | -15", show);
        Assert.Contains("Canvas/Map/Path/PathEnd(Clone)", show);

        Run("click " + Buttons + "Location1", "wait 3");
        Assert.Equal(Point(2), Game.Find("Canvas/Map/Avatar").transform.position);
        Assert.Equal(96, (int)GamePlayer.Instance.Energy);
        Assert.Equal(96, (int)GamePlayer.Instance.Fullness);
        Assert.Equal(2, GameProgress.Instance.GetPlayerPointId());
        Assert.True(GameProgress.Instance.IsLocationVisited(0, 1));
        Assert.Null(Game.Find("Canvas/PathPopup"));
        Assert.True(IsOpen<DialogM3LevelStart>());
    }

    [Fact]
    public void TravelIsRefusedWhenThePathCostsTooMuch()
    {
        Map(() =>
        {
            FirstLocationDone();
            ZPlayerPrefs.SetInt("PlayerEnergy", 4, true);
        });

        Run("click " + Buttons + "Location1", "click " + Buttons + "Location1", "wait 3");

        Assert.True(IsOpen<DialogNotEnoughParams>());
        Assert.Equal(Point(0), Game.Find("Canvas/Map/Avatar").transform.position);
        Assert.Equal(4, (int)GamePlayer.Instance.Energy);
        Assert.Equal(0, GameProgress.Instance.GetPlayerPointId());
    }

    [Fact]
    public void AnUnlockRuleOpensALocationOnlyAfterTheRequiredLevel()
    {
        Map();
        Assert.NotNull(Game.Find(Buttons + "Location0"));
        Assert.Null(Game.Find(Buttons + "Location1"));

        FirstLocationDone();
        PlayerPrefs.Save();
        Restart();

        Assert.NotNull(Game.Find(Buttons + "Location1"));
        Assert.Null(Game.Find(Buttons + "Location2"));
    }

    [Fact]
    public void TheMatch3StartDialogShowsThePricesAndStartPaysAndLoadsTheLevel()
    {
        Map();

        Run("click " + Buttons + "Location0");
        var show = Show();
        Assert.Contains("DialogM3LevelStart(Clone)/Panel/PriceEnergy | -10", show);
        Assert.Contains("DialogM3LevelStart(Clone)/Panel/Progress | Lv. 0/1", show);
        Run("click DialogManager/DialogM3LevelStart(Clone)/Panel/ButtonStart");

        Assert.Equal(90, (int)GamePlayer.Instance.Energy);
        Assert.Equal(90, (int)GamePlayer.Instance.Fullness);
        Assert.Equal("matchthemup", GameManager.Instance.M3LevelParams.levelName);
        Assert.Equal("ID_E1_LOC_01", GameManager.Instance.CurrentLocation.Id);
    }

    [Fact]
    public void TheCombatStartDialogListsTheEnemiesAndStartPays()
    {
        Map(() =>
        {
            ZPlayerPrefs.SetInt("Location:0:0", 1);
            ZPlayerPrefs.SetInt("Location:0:1", 1);
            ZPlayerPrefs.SetInt("Location:0:2", 1);
            ZPlayerPrefs.SetInt("PlayerLevel:0", 4);
        });

        Run("click " + Buttons + "Location3");
        Assert.True(IsOpen<DialogCombatLevelStart>());
        Assert.Contains("DialogCombatLevelStart(Clone)/Panel/Tasks/Content/Item0/TextPanel/Text | 2", Show());
        Run("click DialogManager/DialogCombatLevelStart(Clone)/Panel/ButtonStart");

        Assert.Equal(80, (int)GamePlayer.Instance.Energy);
        Assert.NotNull(GameManager.Instance.CombatSettings);
    }

    [Fact]
    public void WithTooLittleEnergyOrNoLivesTheLocationOffersHelpInstead()
    {
        Map(() => ZPlayerPrefs.SetInt("PlayerEnergy", 10, true));
        Run("click " + Buttons + "Location0");
        Assert.True(IsOpen<DialogNotEnoughParams>());

        // A level with tasks needs a life.
        Map(() =>
        {
            FirstLocationDone();
            ZPlayerPrefs.SetInt("PlayerLevel:0", 2);
            ZPlayerPrefs.SetInt("LivesCount", 0, true);
        });
        Run("click " + Buttons + "Location1");
        Assert.True(IsOpen<DialogAddLives>());
        Assert.False(IsOpen<DialogM3LevelStart>());
    }
}
