/*
 * Offers a trial of another game in exchange for coins. Open fills in the icon and localized texts
 * and sets the game name and reward as global text tokens, so OfferInfo must be set before Open
 * and OfferButton before confirming. Confirming runs an internet check. When online, it adds the
 * coins, reports the grant to two analytics providers, marks the offer used in saved prefs, opens
 * the game's URL, destroys the offer button and closes. When offline, it opens a no-connection
 * message and the offer stays available.
 */
using Assets.Scripts.Analytics;
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogGameOffer : DialogBase
{
  public GameOfferInfo OfferInfo { get; set; }
  public GameOfferButton OfferButton { get; set; }

  [SerializeField] private Image m_iconImage;
  [SerializeField] private TextUtils.TextLocalization m_messageTextLoc;
  [SerializeField] private TextUtils.TextLocalization m_confirmButtonTextLoc;

  public override void Open(Action onClose)
  {
    base.Open(onClose);

    m_iconImage.sprite = this.OfferInfo.Icon;

    m_messageTextLoc.TextID = "ID_GAME_OFFER_DESC";
    m_confirmButtonTextLoc.TextID = "ID_GAME_OFFER_CONFIRM_BUTTON";

    TextUtils.TextTokenManager.GlobalInsance.SetToken("%GAME_NAME%", Singleton<TextUtils.LocalizationManager, SingletoPolicyCreate>.Instance.GetString(this.OfferInfo.GameNameId, string.Empty).stringValue);
    TextUtils.TextTokenManager.GlobalInsance.SetToken("%COINS_AMOUNT%", this.OfferInfo.Reward);
  }

  public void ConfirmButtonOnClick()
  {
    AnalyticsManager.Instance.GameAnalytics.DesignEvent("GameOfferConfirmButton", this.OfferInfo.GameNameId);

    // The design event is sent on every click, even offline; the reward is granted only inside the
    // callback.
    InternetChecker.Instance.Check((available) =>
    {
      if (available)
      {
        GamePlayer.Instance.Coins += this.OfferInfo.Reward;

        AnalyticsManager.Instance.Herocraft.ResourceEvent(HerocraftProvider.ResourceFlowTypes.Source, this.OfferInfo.GameNameId, GameData.ResourceCurrencies.Coins, this.OfferInfo.Reward);
        AnalyticsManager.Instance.GameAnalytics.ResourceEvent(
            GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource,
            GameData.ResourceCurrencies.Coins, this.OfferInfo.Reward,
            GameData.ResourceItemTypes.All,
            this.OfferInfo.GameNameId);

        ZPlayerPrefs.SetBool(GamesOffer.GetOfferUsedPrefsKey(this.OfferInfo.GameNameId), true);
        Application.OpenURL(this.OfferInfo.Url);

        Destroy(this.OfferButton.gameObject);
        this.Close();
      }
      else
      {
        var dialog = DialogManager.Instance.GetDialog<DialogActionConfirm>();
        dialog.MessageID = "ID_ERROR_NO_CONNECTION";
        dialog.ConfirmButtonTextId = "ID_OK";
        dialog.CloseOnConfirm = true;
        dialog.Open();
      }
    });
  }
}
