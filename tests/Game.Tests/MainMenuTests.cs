using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The developer main menu: each button loads its test scene.
public class MainMenuTests
{
    [Theory]
    [InlineData("ButtonMap", "TestDrawing")]
    [InlineData("ButtonNewMap", "Demo")]
    [InlineData("ButtonMatch3", "matchthemup")]
    [InlineData("ButtonCombat", "Combat")]
    public void AButtonLoadsItsTestScene(string button, string scene)
    {
        Game.Boot();
        SceneManager.LoadScene("MainMenu");
        Engine.Run(1);
        Assert.Null(Game.Execute("click Canvas/MainMenu/" + button));
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        if (Game.Find("Canvas/ButtonBack") != null)
        {
            Assert.Null(Game.Execute("click Canvas/ButtonBack"));
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }
    }
}
