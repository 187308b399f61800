using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Commands;

// The developer main menu, opened as a developer does (host's --scene MainMenu): each button loads its test scene, whose back button returns to the menu.
public class MainMenuTests
{
    // Opens the menu on a fresh save past the combat tutorial, whose shade would cover the fight's back button.
    private static void Menu()
    {
        Fresh(() => PlayerPrefs.SetInt("TutorialCombat.TutorialStepIndex", 3), scene: "MainMenu");
    }

    [Fact]
    public void EachButtonLoadsItsTestSceneAndItsBackButtonReturns()
    {
        Menu();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        foreach (var pair in new[] { "ButtonMap:TestDrawing", "ButtonNewMap:Demo", "ButtonMatch3:matchthemup", "ButtonCombat:Combat" })
        {
            Run("click Canvas/MainMenu/" + pair.Split(':')[0]);
            Assert.Equal(pair.Split(':')[1], SceneManager.GetActiveScene().name);
            // The match-3 level's help and its first tutorial cover the scene until they are closed.
            foreach (var cover in new[] { "DialogManager/DialogM3ConvertHelp(Clone)/Panel/ButtonClose", "M3TutorialBaseElement(Clone)/Tutorial" })
            {
                if (Game.Find(cover) != null)
                {
                    Run("click " + cover);
                }
            }
            Run("click Canvas/ButtonBack");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }
    }

    [Fact]
    public void AFightFromTheMenuEndsWithItsResultAndStartsAgain()
    {
        Menu();
        Run("click Canvas/MainMenu/ButtonCombat");
        CombatSceneTests.KillEveryEnemy(CombatManager.Instance.Player);
        Assert.True(IsOpen<DialogCombatLevelComplete>());
        // The open result takes the click on the scene's back button.
        Run("click Canvas/ButtonBack");
        Assert.Equal("Combat", SceneManager.GetActiveScene().name);

        // Without a map location the closed result starts the fight again.
        Run("click DialogManager/DialogCombatLevelComplete(Clone)/Panel/ButtonClose", "wait 2");
        Assert.Equal("Combat", SceneManager.GetActiveScene().name);
        Assert.Equal(3, CombatManager.Instance.Enemies.Count(e => e.Health > 0));
    }
}
