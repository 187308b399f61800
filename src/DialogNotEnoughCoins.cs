/*
 * Shows how many more coins are needed, RequiredCoins minus current coins, so requiring 150 while
 * holding 100 shows 50.
 */
using System;
using UnityEngine;

public class DialogNotEnoughCoins : DialogBase
{
  [SerializeField] private TextUtils.TextLocalization m_messageTextLoc;

  public int RequiredCoins { get; set; }

  public override void Open(Action onClose)
  {
    base.Open(onClose);
    m_messageTextLoc.TextID = "ID_NOT_ENOUGH_COINS";

    TextUtils.TextTokenManager.GlobalInsance.SetToken("%NOT_ENOUGH_COINS_AMOUNT%", this.RequiredCoins - GamePlayer.Instance.Coins);
  }
}
