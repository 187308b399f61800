using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

// Localized texts: a message follows its token and the language chosen in the settings, which is kept.
public class LocalizationTests
{
    private const string Message = "DialogManager/DialogNotEnoughCoins(Clone)/Panel/Message | ";

    [Fact]
    public void AMessageFollowsItsTokenAndTheChosenLanguageAfterARestart()
    {
        string prefs = Path.Combine(Path.GetTempPath(), "game-tests-localization-" + Environment.ProcessId + ".prefs.json");
        Environment.SetEnvironmentVariable("GAME_PREFS", prefs);
        File.Delete(prefs);
        Engine.Reset();
        Game.Boot();
        int coins = (int)GamePlayer.Instance.Coins;

        GameManager.Instance.HandleNotEnoughCoins(coins + 5);
        Assert.Contains(Message + "Not enough coins. You need 5 more.", Game.Execute("show"));
        GameManager.Instance.HandleNotEnoughCoins(coins + 9);
        Assert.Contains(Message + "Not enough coins. You need 9 more.", Game.Execute("show"));

        var settings = DialogManager.Instance.GetDialog<DialogPauseAndSettings>();
        settings.UpdateData(DialogPauseAndSettings.ConfigMapSettings);
        settings.Open();
        Assert.Null(Game.Execute("click DialogManager/DialogPauseAndSettings(Clone)/Panel/Buttons/ButtonLanguage"));
        Assert.Contains(Message + "Не хватает монет. Нужно ещё 9.", Game.Execute("show"));
        Assert.Null(Game.Execute("quit"));

        Game.Boot();
        GameManager.Instance.HandleNotEnoughCoins(coins + 1);
        Assert.Contains(Message + "Не хватает монет. Нужно ещё 1.", Game.Execute("show"));
    }
}
