using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The developer main menu, opened as a developer does (host's --scene MainMenu): each button loads its test scene, whose back button returns to the menu.
public class MainMenuTests
{
    [Fact]
    public void EachButtonLoadsItsTestSceneAndItsBackButtonReturns()
    {
        Game.Boot(scene: "MainMenu");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        foreach (var pair in new[] { "ButtonMap:TestDrawing", "ButtonNewMap:Demo", "ButtonMatch3:matchthemup", "ButtonCombat:Combat" })
        {
            Assert.Null(Game.Execute("click Canvas/MainMenu/" + pair.Split(':')[0]));
            Assert.Equal(pair.Split(':')[1], SceneManager.GetActiveScene().name);
            Assert.Null(Game.Execute("click Canvas/ButtonBack"));
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }
    }
}
