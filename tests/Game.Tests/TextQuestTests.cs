/*
 * Plays the text quest at location 4 from a save with the map tutorial finished and the first four
 * locations done. The local Run sends the commands and returns the `show` dump, so each step can
 * be checked against it. The test walks from the speaker's line to a choice and its answer. The
 * final Next must raise the location's progress from 0 to 1 and return to the Work_ep1 map.
 */
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The text quest, reached from the map as a player does through host's typed commands.
public class TextQuestTests
{
    private const string Quest = "Canvas/TextQuest/";

    /// <summary>
    /// Hides Commands.Run inside this class, so Commands.Run and Commands.Fresh are named in full.
    /// </summary>
    private static string Run(params string[] commands)
    {
        Commands.Run(commands);
        return Game.Execute("show");
    }

    [Fact]
    public void SpeechesShowTheSpeakerAChoiceIsTakenAndTheEndRaisesProgressAndLoadsTheMap()
    {
        Commands.Fresh(() =>
        {
            PlayerPrefs.SetInt("TutorialMap.TutorialStepIndex", 6);
            foreach (var key in new[] { "Location:0:0", "Location:0:1", "Location:0:2", "Location:0:3" })
            {
                // The four locations done make location 4 reachable. They also make the daily
                // bonus open over the episode selection.
                ZPlayerPrefs.SetInt(key, 1);
            }
        });
        // The tutorial locations done, the daily bonus opens by itself over the episode selection.
        var show = Run("click DialogManager/DialogDailyBonus(Clone)/Panel/ButtonClose", "click Canvas/EpisodeSelection/ScrollSnap/Content/Item0", "click Canvas/Map/Buttons/Location4", "click Canvas/Map/Buttons/Location4", "wait 6");
        Assert.Equal("TextQuest", SceneManager.GetActiveScene().name);
        Assert.Contains(Quest + "TopPanel/Content/Text | Hey, stranger! Want to trade?", show);
        Assert.Contains(Quest + "Actors/Trader/Name | Trader", show);
        // The speaking actor is drawn in plain white, and the other actor is not shown.
        Assert.Equal(Color.white, Game.Find(Quest + "Actors/Trader").GetComponent<UnityEngine.UI.Image>().color);
        Assert.Null(Game.Find(Quest + "Actors/Stranger"));
        // There are no option buttons while the first speech is still running.
        Assert.Null(Game.Find(Quest + "Option0"));

        show = Run("click " + Quest + "ButtonNext");
        Assert.Contains(Quest + "Option0/Text | Let's trade.", show);
        Assert.Contains(Quest + "Option1/Text | Not now.", show);
        Assert.Contains(Quest + "TopPanel/Content/Text | Hey, stranger!", show);

        // The chosen option gets its answer in the bottom panel, and the options are removed.
        show = Run("click " + Quest + "Option0");
        Assert.Contains(Quest + "BottomPanel/Content/Text | Thanks, see you.", show);
        Assert.Null(Game.Find(Quest + "Option0"));
        // The progress stays 0 until the quest ends, even after the choice.
        Assert.Equal(0, GameProgress.Instance.GetLocationProgress(4));

        Run("click " + Quest + "ButtonNext");
        Assert.Equal("Work_ep1", SceneManager.GetActiveScene().name);
        Assert.Equal(1, GameProgress.Instance.GetLocationProgress(4));
    }
}
