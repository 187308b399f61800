/*
 * Persistent singleton that owns scene changes and the flow after a location ends. Callers store
 * the settings for the next match-3, combat or text-quest scene in a property and then load the
 * scene, which reads them back through Instance. Loads made with a callback keep it in
 * m_onLevelWasLoaded until Unity's OnLevelWasLoaded message runs it, while loads made through the
 * bool overload clear it. When a location ends, HandleCurrentLocationEnd returns to the map scene
 * and, outside premium mode, chains an interstitial ad, a rate-me prompt and an IAP offer. Pausing
 * or quitting schedules local reminder notifications, and starting or resuming cancels them.
 */
using System;
using JsonFx.Json;
using TextUtils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Assets.Scripts.Advertising;
using Assets.Scripts.Achievements;
using Assets.Scripts.Utils;

public class GameManager : MonoBehaviour 
{
    /// <summary>
    /// Number of non-tutorial wins in the current session at which the rate-me prompt can appear
    /// after a win.
    /// </summary>
    [SerializeField]
    private int m_showRateMeWinsAmount = 10;

    /// <summary>
    /// Holds a single pending post-load callback; each LoadLevel call overwrites it, so only the
    /// most recent request's callback can run.
    /// </summary>
    private Action m_onLevelWasLoaded = null;

    private string m_avatarName = "BoyAvatar";

    /// <summary>
    /// Set only by the first Awake; later instances log an error and are not registered.
    /// </summary>
    private static GameManager m_instance;
    public static GameManager Instance
    {
        get { return m_instance; }
    }

    public static bool IsInstantiated
    {
        get { return m_instance != null; }
    }

    public M3Level M3LevelParams { get; private set; }
    public CombatSettings CombatSettings { get; private set; }
    public TextQuestActorSettings TextQuestSettings { get; private set; }
    public MapLocationInfo CurrentLocation
    {
        get { return m_currentLocation; }

        private set
        {
            m_currentLocation = value;
        }
    }
    private MapLocationInfo m_currentLocation = null;

    /// <summary>
    /// True only during the very first launch, because Awake saves the flag right after reading it.
    /// </summary>
    public bool IsFirstGameSession { get; private set; }

    public string CurrentMapLevelName { get; set; }

    // Input
    public bool InputLocked
    {
        // Returns false, so Update never disables the event system.
        get 
        {
            return false;
        }
    }
    /// <summary>
    /// The EventSystem seen while input was locked, kept so it can be re-enabled even after
    /// EventSystem.current stops reporting it.
    /// </summary>
    private EventSystem m_savedEventSystem;

    /// <summary>
    /// Limits the rate-me prompt to once per session, even when the player picks "later".
    /// </summary>
    private bool m_rateMeShownInSession = false;
    private const string c_rateMeShownKey = "RateMeShown";

    public static bool IsPremium
    {
        get { return true; }
    }

    /// <summary>
    /// Counts location ends seen while the chosen offer dialog's trigger flag is set; its remainder
    /// against the dialog's frequency decides when the offer opens.
    /// </summary>
    private int m_locationsCountIapAutoOffer = 0;

    void Awake()
    {
        if (m_instance)
        {
            Debug.LogError("Attempt to initialize singleton " + name + " second time.");
        }
        else
        {
            m_instance = this;
            DontDestroyOnLoad(gameObject);
            
            // Keeps the device screen on while the game runs.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // First session?
            IsFirstGameSession = !PlayerPrefsHelper.GetBool("HaveFirstGameRun");
            if (IsFirstGameSession)
            {
                PlayerPrefsHelper.SetBool("HaveFirstGameRun", true);
            }
        }
    }

    void Start()
    {
        // Reminders scheduled on the last pause or quit are cancelled at launch.
        NotificationManager.CancelAllNotifications();
        LocalizationManager.Instance.langugeChanged += OnLanguageChanged;
        // Applies the current language once at start, since the event only reports later changes.
        OnLanguageChanged(LocalizationManager.Instance.GetCurrentLangugeId());
    }

    void OnDestroy()
    {
        // Unity's null check skips the unsubscribe when the localization object no longer exists.
        if (LocalizationManager.Instance)
        {
            LocalizationManager.Instance.langugeChanged -= OnLanguageChanged;
        }
    }

    void Update()
    {
        // Because InputLocked returns false, every frame takes the else branch, which only
        // re-enables a saved EventSystem that is disabled.
        if (InputLocked)
        {
            if (EventSystem.current)
            {
                m_savedEventSystem = EventSystem.current;
            }

            if (m_savedEventSystem && m_savedEventSystem.enabled)
            {
                m_savedEventSystem.enabled = false;
            }
        }
        else
        {
            if (m_savedEventSystem && !m_savedEventSystem.enabled)
            {
                m_savedEventSystem.enabled = true;
            }
        }
    }

    void OnLanguageChanged(string langId)
    {
        HeroCraftSDK.API.Localization.Activate(langId);
    }

    public void LoadEpisodesSelection(Action onLoaded = null)
    {
        LoadLevel("EpisodeSelection", onLoaded);
    }

    public void LoadM3Level(M3Level levelParams)
    {
        // Stored before the load so the match-3 scene can read it from Instance; this bool
        // overload also drops any pending post-load callback.
        M3LevelParams = levelParams;
        LoadLevel(levelParams.levelName, false);
    }

    public void LoadCombatLevel(CombatSettings combatSettings)
    {
        CombatSettings = combatSettings;
        LoadLevel("Combat", false);
    }

    public void LoadTextQuestLevel(TextQuestActorSettings settings)
    {
        TextQuestSettings = settings;
        LoadLevel("TextQuest", false);
    }

    public void LoadMapLevel(Action onLevelWasLoaded = null)
    {
        // CurrentMapLevelName must have been set beforehand; otherwise nothing loads and
        // onLevelWasLoaded never runs.
        if (!string.IsNullOrEmpty(CurrentMapLevelName))
        {
            LoadLevel(CurrentMapLevelName, () =>
            {
                // Match-3 and combat settings are cleared only after the map scene has loaded;
                // TextQuestSettings is left as it was.
                M3LevelParams = null;
                CombatSettings = null;

                if (onLevelWasLoaded != null)
                {
                    onLevelWasLoaded();
                }
            });
        }
        else
        {
            Debug.LogWarning("Map level name is not defined!");
        }
    }

    /// <summary>
    /// Loads without a post-load callback; when async is true the AsyncOperation is returned,
    /// otherwise the load is synchronous and null is returned.
    /// </summary>
    public AsyncOperation LoadLevel(string levelName, bool async = false)
    {
        AsyncOperation result = null;

        // Cleared so a callback from an earlier request does not run after this load.
        m_onLevelWasLoaded = null;

        if (async)
        {
            result = SceneManager.LoadSceneAsync(levelName);
        }
        else
        {
            SceneManager.LoadScene(levelName);
        }

        return result;
    }

    public void LoadLevel(string levelName, Action onLevelWasLoaded)
    {
        // Stored before LoadScene so OnLevelWasLoaded finds it when Unity reports the new scene.
        m_onLevelWasLoaded = onLevelWasLoaded;

        SceneManager.LoadScene(levelName);
    }

    /// <summary>
    /// Unity message sent after a scene load; the callback is not cleared here and stays until the
    /// next LoadLevel call replaces it.
    /// </summary>
    void OnLevelWasLoaded()
    {
        if (m_onLevelWasLoaded != null)
        {
            m_onLevelWasLoaded();
        }

        Debug.Log("Scene '" + SceneManager.GetActiveScene().name + "' was loaded");
    }

    public string GetAvatarName()
    {
        return m_avatarName;
    }

    public void OnApplicationQuit()
    {
        // Quitting schedules the same reminders as pausing.
        SendNotifications();
    }

    public void SetCurrentLocationInfo(MapLocation mapLocation)
    {
        // Snapshots the map location that the IAP offer check reads when the location ends.
        CurrentLocation = new MapLocationInfo(mapLocation);
    }

    public void HandleCurrentLocationEnd(bool isWin)
    {
        // IsPremium returns true, so the method goes back to the map here and the ad, rate-me and
        // offer steps below do not run.
        if (IsPremium)
        {
            LoadMapLevel();

            return;
        }

        if (isWin)
        {
            AdvertisingManager adManager = AdvertisingManager.Instance;
            adManager.HandleLocationWin();

            if (adManager.NeedShowInterstitial())
            {
                // The map load waits until the interstitial closes, and the offer check runs once
                // the map has loaded.
                adManager.ShowInterstitial(() => LoadMapLevel(HandleIapAutoOfferOnCurrentLocationEnd));
            }
            else
            {
                // The prompt needs enough non-tutorial wins this session, no prompt earlier this
                // session and no saved confirmation; a win that shows an interstitial skips the
                // prompt.
                if (GameProgress.Instance.WinsInSessionNoTutorials >= m_showRateMeWinsAmount && 
                    !m_rateMeShownInSession && 
                    !PlayerPrefsHelper.GetBool(c_rateMeShownKey))
                {
                    // The prompt opens after the map loads, and the offer check runs when the
                    // prompt closes.
                    LoadMapLevel(() => ShowRateMeDialog(HandleIapAutoOfferOnCurrentLocationEnd));
                }
                else
                {
                    LoadMapLevel(HandleIapAutoOfferOnCurrentLocationEnd);
                }
            }
        }
        else
        {
            LoadMapLevel(HandleIapAutoOfferOnCurrentLocationEnd);
        }
    }

    public void HandleNotEnoughCoins(int requiredCoins, Action onCompleteAction = null)
    {
        // Premium players get a notice showing the required amount, and others get the coin
        // purchase dialog; onCompleteAction is passed to whichever dialog opens.
        if (IsPremium)
        {
            DialogNotEnoughCoins dialog = DialogManager.Instance.GetDialog<DialogNotEnoughCoins>();
            dialog.RequiredCoins = requiredCoins;
            dialog.Open(onCompleteAction);
        }
        else
        {
            DialogBuyCoins purchaseCoins = DialogManager.Instance.GetDialog<DialogBuyCoins>();
            purchaseCoins.Open(onCompleteAction);
        }
    }

    void HandleIapAutoOfferOnCurrentLocationEnd()
    {
        // The starter pack is tried first; its bought event is assigned on every call, before the
        // choice of dialog.
        DialogBuyStarterPack starterPack = DialogManager.Instance.GetDialog<DialogBuyStarterPack>();
        starterPack.OnBoughtEvent = SimpleEvents.MapGiftBought;
        DialogBuyGift gift = DialogManager.Instance.GetDialog<DialogBuyGift>();

        // Reading CurrentLocation.Id needs SetCurrentLocationInfo to have run. Ending the location
        // with this id arms the trigger on both dialogs.
        if (CurrentLocation.Id == "ID_E1_LOC_04")
        {
            starterPack.OfferTriggerLocationPlayed = true;
            gift.OfferTriggerLocationPlayed = true;
        }

        DialogIapAutoOffer dialog = starterPack;
        // Falls back to the gift dialog when the starter pack cannot open.
        if (!starterPack.CanOpen)
        {
            dialog = gift;
        }

        if (dialog.OfferTriggerLocationPlayed)
        {
            // Example: with PlayedLevelFrequency 3 the offer opens when the counter reaches 3, 6,
            // 9 and so on, if CanOpen is still true at that moment.
            m_locationsCountIapAutoOffer++;

            if (m_locationsCountIapAutoOffer % dialog.PlayedLevelFrequency == 0 && dialog.CanOpen)
            {
                dialog.OpenAsOffer();
            }
        }
    }

    private void ShowRateMeDialog(Action onClose)
    {
        DialogActionConfirm dialog = DialogManager.Instance.GetDialog<DialogActionConfirm>();
        // Both buttons close the dialog and the close button is hidden, so the player must pick
        // rate or later.
        dialog.CloseOnReject = dialog.CloseOnConfirm = true;
        dialog.HideRejectButton = false;
        dialog.HideCloseButton = true;
        dialog.ConfirmButtonTextId = "ID_RATE_ME";
        dialog.RejectButtonTextId = "ID_LATER";
        dialog.MessageID = "ID_RATE_ME_TEXT";
        dialog.SetConfirmHandler(() =>
        {
            // Only confirming saves the key, so choosing later lets the prompt return in a future
            // session.
            PlayerPrefsHelper.SetBool(c_rateMeShownKey, true);

            string applicationUrl = PlatformSpecific.ApplicationURL;
            // No URL is opened when the platform provides none.
            if (!String.IsNullOrEmpty(applicationUrl))
            {
                Application.OpenURL(applicationUrl);
            }
        });
        dialog.Open(onClose);

        // Set when the dialog opens rather than when it closes, so another win in the same session
        // cannot queue a second prompt.
        m_rateMeShownInSession = true;
    }

    void OnApplicationPause(bool pause)
    {
    	// Pausing schedules reminders, and resuming cancels them as Start does.
    	if (pause)
	    {
	        SendNotifications();
	    }
        else
        {
            NotificationManager.CancelAllNotifications();
        }
	}

    void SendNotifications()
    {
		// One reminder fires 23 hours out, then a daily repeat starts 47 hours out (24 + 23), one
		// day after the first.
		NotificationManager.SendNotification(
            LocalizationManager.Instance.GetString("ID_NOTIFY_23_HOURS_ABSENT", string.Empty).stringValue,
            TimeSpan.FromHours(23));

		NotificationManager.SendRepeatingNotification(
            LocalizationManager.Instance.GetString("ID_NOTIFY_REPEATABLE_24_HOURS_ABSENT", string.Empty).stringValue,
			TimeSpan.FromHours(24 + 23), RepeatIntervals.Day);

        DialogDailyBonus dialog = DialogManager.Instance.GetDialog<DialogDailyBonus>();
        // Daily bonus reminders are scheduled only while the daily bonus dialog can open.
        if (dialog.CanOpen)
        {
            DateTime now = DateTime.Now;
            DateTime todayMidnight = now.Date;
            TimeSpan? timerToFirstNotification = null;
            TimeSpan? timerToSecondNotification = null;
            DateTime midnight = now.Date;
            DateTime nextDayMidnight = midnight.AddDays(1);
            // Example with FirstNotificationHour 10 and SecondNotificationHour 18: at 08:00 both
            // fire today (2 h and 10 h away), at 14:00 only the 18:00 one (4 h), and at 20:00 both
            // move to tomorrow (14 h and 22 h).
            if (dialog.CurrentDayInfo.BonusState == BonusStates.Available)
            {
                if (now.Hour < dialog.FirstNotificationHour)
                {
                    timerToFirstNotification = todayMidnight.AddHours(dialog.FirstNotificationHour) - now;
                    timerToSecondNotification = todayMidnight.AddHours(dialog.SecondNotificationHour) - now;
                }
                else if (now.Hour < dialog.SecondNotificationHour)
                {
                    timerToSecondNotification = todayMidnight.AddHours(dialog.SecondNotificationHour) - now;
                }
                else
                {   // All notifications for today are sent already
                    timerToFirstNotification = nextDayMidnight.AddHours(dialog.FirstNotificationHour) - now;
                    timerToSecondNotification = nextDayMidnight.AddHours(dialog.SecondNotificationHour) - now;
                }
            }
            else if (dialog.CurrentDayInfo.BonusState == BonusStates.Recieved)
            {
                // Once today's bonus is taken, both reminders target tomorrow's hours; any other
                // bonus state schedules neither.
                timerToFirstNotification = nextDayMidnight.AddHours(dialog.FirstNotificationHour) - now;
                timerToSecondNotification = nextDayMidnight.AddHours(dialog.SecondNotificationHour) - now;
            }

            if (timerToFirstNotification.HasValue)
            {
                NotificationManager.SendNotification(
                    LocalizationManager.Instance.GetString("ID_NOTIFY_FIRST_REMIND_DAILY_BONUS", string.Empty).stringValue,
                    timerToFirstNotification.Value);
            }
            if (timerToSecondNotification.HasValue)
            {
                NotificationManager.SendNotification(
                    LocalizationManager.Instance.GetString("ID_NOTIFY_SECOND_REMIND_DAILY_BONUS", string.Empty).stringValue,
                    timerToSecondNotification.Value);
            }
        }

        DialogBuyGift dialogGift = DialogManager.Instance.GetDialog<DialogBuyGift>();
        // The free gift reminder is set for when its remaining time runs out, and only while the
        // gift is not yet available.
        if (!dialogGift.FreeGiftAvailable)
        {
            NotificationManager.SendNotification(
                LocalizationManager.Instance.GetString("ID_NOTIFY_FREE_GIFT_AVAILABLE", string.Empty).stringValue,
                dialogGift.FreeGiftTimeLeft);
        }
    }
}
