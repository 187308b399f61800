/*
 * Pause and settings dialog whose visible buttons come from a comma-separated config string.
 * UpdateData must run before Open: it stores the config and the surrender callback, shows only
 * buttons named "Button" plus a config entry, and labels the sound, effects and notification
 * toggles from the saved settings. Open and Close switch audio mixer snapshots. The main menu
 * button leads to episode selection, or for premium players to a confirmation that quits the app.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class DialogPauseAndSettings : DialogBase
{
  public static readonly string ConfigMapSettings = "Language,Help,Sound,Sfx,MainMenu,Notifications";
  // The same buttons as the combat pause, listed in another order so that Open tells the two apart.
  public static readonly string ConfigM3Pause = "Help,Surrender,Sound,Sfx,Notifications";
  public static readonly string ConfigCombatPause = "Surrender,Help,Sound,Sfx,Notifications";
  public GameObject toMainMenuButton;
  public Text toMainMenuText;
  [SerializeField] private Transform m_buttonsRoot;

  [SerializeField] private AudioMixerSnapshot m_openMixer;
  private bool firstStart = true;
  [SerializeField] private AudioMixerSnapshot m_normalMixer;
  [SerializeField] private float m_audioTransitionTime = 1f;

  private Action m_onSurrender;

  private string m_currentConfig;

  public void UpdateData(string buttonsConfig, Action onSurrender = null)
  {

    // For premium players the main menu label becomes the exit text, once per dialog instance.
    if (GameManager.IsPremium && firstStart == true)
    {
      firstStart = false;
      toMainMenuText.text = "ID_EXIT";
    }
    this.m_currentConfig = buttonsConfig;

    this.m_onSurrender = onSurrender;
    string[] btnNames = buttonsConfig.Split(new char[] { ',' });
    // The config "Help,Sound" gives the set ButtonHelp and ButtonSound. Any button under
    // m_buttonsRoot, inactive ones included, whose name is not in the set is hidden.
    var btnSet = new HashSet<string>(btnNames.Select(x => "Button" + x));


    foreach (var btn in m_buttonsRoot.GetComponentsInChildren<Button>(true))
    {
      btn.gameObject.SetActive(btnSet.Contains(btn.name));
    }

    this.UpdateSoundButtonData(GamePlayer.Instance.GetSoundSetting());
    this.UpdateSfxButtonData(GamePlayer.Instance.GetSfxSetting());
    this.UpdateNotificationsButtonData(NotificationManager.IsNotificationsOn);
  }

  public override void Open(Action onClose)
  {
    // The IsOpen check stops a repeated Open from restarting the snapshot transition.
    if (!this.IsOpen)
    {
      float time = this.m_audioTransitionTime;

      // This compares the whole string: the combat pause switches the mixer at once, while every
      // other config fades over m_audioTransitionTime.
      if (m_currentConfig == ConfigCombatPause)
        time = 0;

      this.m_openMixer.TransitionTo(time);
    }

    base.Open(onClose);
  }

  public override void Close()
  {
    if (this.IsOpen)
    {
      this.m_normalMixer.TransitionTo(this.m_audioTransitionTime);
    }

    base.Close();

    // The callback is cleared after closing, so OnSurrender does nothing until UpdateData supplies
    // a new one.
    this.m_onSurrender = null;
  }

  public void OnSound()
  {
    // Each toggle flips the saved setting, applies it to the audio manager and relabels its button
    // from the new value.
    var soundEnabled = GamePlayer.Instance.GetSoundSetting();
    soundEnabled = !soundEnabled;
    GamePlayer.Instance.SetSoundSetting(soundEnabled);
    AudioManager.Instance.SetMusic(soundEnabled);

    this.UpdateSoundButtonData(soundEnabled);
  }

  private void UpdateSoundButtonData(bool isOn)
  {
    // The label is found by its path under m_buttonsRoot, so renaming ButtonSound or its Text
    // child breaks this lookup.
    var btnTitle = this.m_buttonsRoot.FindChild("ButtonSound/Text");
    btnTitle.GetComponent<TextUtils.TextLocalization>().TextID = !isOn ? "ID_SOUND_OFF" : "ID_SOUND_ON";
  }

  public void OnSfx()
  {
    var enabled = GamePlayer.Instance.GetSfxSetting();
    enabled = !enabled;
    GamePlayer.Instance.SetSfxSetting(enabled);
    AudioManager.Instance.SetSfx(enabled);

    this.UpdateSfxButtonData(enabled);
  }

  private void UpdateSfxButtonData(bool isOn)
  {
    var btnTitle = this.m_buttonsRoot.FindChild("ButtonSfx/Text");
    btnTitle.GetComponent<TextUtils.TextLocalization>().TextID = !isOn ? "ID_SFX_OFF" : "ID_SFX_ON";
  }

  public void OnNotifications()
  {
    NotificationManager.IsNotificationsOn = !NotificationManager.IsNotificationsOn;
    this.UpdateNotificationsButtonData(NotificationManager.IsNotificationsOn);
  }

  private void UpdateNotificationsButtonData(bool isOn)
  {
    var btnTitle = this.m_buttonsRoot.FindChild("ButtonNotifications/Text");
    btnTitle.GetComponent<TextUtils.TextLocalization>().TextID = !isOn ? "ID_NOTIFICATIONS_OFF" : "ID_NOTIFICATIONS_ON";
  }

  public void OnHelp()
  {
    var dialog = DialogManager.Instance.GetDialog<DialogHelp>();
    dialog.UpdateData();
    dialog.Open(() => { });
  }

  public void OnSurrender()
  {
    if (this.m_onSurrender != null)
    {
      this.m_onSurrender();
    }
  }

  public void OnAbout()
  {
  }

  public void OnMainMenu()
  {
    // Close runs first so the normal mixer snapshot is restored before the scene change or the
    // confirmation.
    Close();
    if (!GameManager.IsPremium)
    {
      GameManager.Instance.LoadEpisodesSelection();
    }
    else
    {
      var dialog = DialogManager.Instance.GetDialog<DialogActionConfirm>();
      dialog.MessageID = "ID_EXIT_GAME_CONFIRMATION";
      dialog.ConfirmButtonTextId = "ID_YES";
      dialog.CloseOnConfirm = true;
      dialog.SetConfirmHandler(() =>
      {
       Application.Quit();
      });
      dialog.Open();
    }
  }

  public void OnLanguage()
  {
    Singleton<TextUtils.LocalizationManager, SingletoPolicyCreate>.Instance.SetNextLanguage();
  }
}
