/*
 * Opens the map, raises the not-enough-coins dialog for two shortfalls, switches the language from
 * the pause and settings dialog, then quits and boots again to check that dialog's text in the new
 * language.
 */
using Host;
using Xunit;
using static Commands;

// Localized texts: a message follows its token and the language chosen in the settings, which is kept.
public class LocalizationTests
{
    private const string Message = "DialogManager/DialogNotEnoughCoins(Clone)/Panel/Message | ";

    [Fact]
    public void AMessageFollowsItsTokenAndTheChosenLanguageAfterARestart()
    {
        MapTests.Map();
        // HandleNotEnoughCoins takes the total needed, and the dialog shows that total minus the
        // current coins, so coins + 5 reads as 5 more.
        int coins = (int)GamePlayer.Instance.Coins;

        GameManager.Instance.HandleNotEnoughCoins(coins + 5);
        Assert.Contains(Message + "Not enough coins. You need 5 more.", Game.Execute("show"));
        GameManager.Instance.HandleNotEnoughCoins(coins + 9);
        Assert.Contains(Message + "Not enough coins. You need 9 more.", Game.Execute("show"));

        const string Buttons = "DialogManager/DialogPauseAndSettings(Clone)/Panel/Buttons/";
        Run("key Escape", "key Escape", "click " + Buttons + "ButtonLanguage");
        Assert.Contains(Buttons + "ButtonSound/Text | Музыка: вкл.", Game.Execute("show"));
        Run("quit");

        // Booting without Fresh keeps the saved prefs, so the language chosen before the quit is
        // read back.
        Game.Boot();
        GameManager.Instance.HandleNotEnoughCoins(coins + 1);
        Assert.Contains(Message + "Не хватает монет. Нужно ещё 1.", Game.Execute("show"));
    }
}
