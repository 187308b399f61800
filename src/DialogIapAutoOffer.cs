/*
 * Base for purchase offers that open automatically, with subclasses supplying the PlayerPrefs
 * keys. CanOpen allows the offer only for a non-premium player who has not bought it, after its
 * trigger location was played, and while it has been shown fewer than m_maxShowCount times.
 * OpenAsOffer opens the offer and counts the showing.
 */
using System;
using UnityEngine;
using Assets.Scripts.Utils;

public abstract class DialogIapAutoOffer : DialogBase
{
  [SerializeField] private int m_maxShowCount;
  [SerializeField] private int m_playedLevelFrequency;

  protected abstract string OfferTriggerLocPlayedKey { get; }
  protected abstract string OpeningOfferCountKey { get; }
  protected abstract string IsOfferBoughtKey { get; }

  public int PlayedLevelFrequency { get { return this.m_playedLevelFrequency; } }
  public bool CanOpen
  {
    get { return !GameManager.IsPremium && !this.IsOfferBought && this.OfferTriggerLocationPlayed && this.OpeningOfferCount < this.m_maxShowCount; }
  }
  public bool OfferTriggerLocationPlayed
  {
    get { return PlayerPrefsHelper.GetBool(this.OfferTriggerLocPlayedKey); }
    set { PlayerPrefsHelper.SetBool(this.OfferTriggerLocPlayedKey, value); }
  }
  public int OpeningOfferCount
  {
    get { return PlayerPrefs.GetInt(this.OpeningOfferCountKey, 0); }
    private set { PlayerPrefs.SetInt(this.OpeningOfferCountKey, value); }
  }
  public bool IsOfferBought
  {
    get { return PlayerPrefsHelper.GetBool(this.IsOfferBoughtKey); }
    protected set { PlayerPrefsHelper.SetBool(this.IsOfferBoughtKey, value); }
  }


  public virtual void OpenAsOffer(Action onClose = null)
  {
    this.Open(onClose);

    // The count is saved right after opening, so with a maximum of 3 the third showing makes
    // CanOpen false.
    ++this.OpeningOfferCount;
  }
}
