using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The developer main menu, opened as a developer does: each button loads its test scene.
public class MainMenuTests
{
    [Fact]
    public void EachButtonLoadsItsTestScene()
    {
        Game.Boot();
        foreach (var pair in new[] { "ButtonMap:TestDrawing", "ButtonNewMap:Demo", "ButtonMatch3:matchthemup", "ButtonCombat:Combat" })
        {
            SceneManager.LoadScene("MainMenu");
            Engine.Step();
            Assert.Null(Game.Execute("click Canvas/MainMenu/" + pair.Split(':')[0]));
            Assert.Equal(pair.Split(':')[1], SceneManager.GetActiveScene().name);
            if (Game.Find("DialogManager/DialogM3ConvertHelp(Clone)") != null)
            {
                // The match-3 level's help dialog stays over the next scene until it is closed.
                Assert.Null(Game.Execute("click DialogManager/DialogM3ConvertHelp(Clone)/Panel/ButtonClose"));
            }
        }
        SceneManager.LoadScene("Demo");
        Engine.Step();
        Assert.Null(Game.Execute("click Canvas/ButtonBack"));
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }
}
