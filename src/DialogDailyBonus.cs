/*
 * Shows a daily reward calendar built from weeks of bonus items and hands out one reward per
 * calendar day. CurrentDayInfo works out the day number, and whether that day is already claimed,
 * from the last claim date and day number stored in ZPlayerPrefs. Open rebuilds the week panels
 * and day buttons from that result. Clicking the available day saves the claim, generates the
 * gifts and adds them to game progress; clicking any other day only previews its items.
 */
using System;
using System.Linq;
using System.Globalization;
using Assets.Scripts.Achievements;
using GameAnalyticsSDK;
using TextUtils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Ежедневный бонус
/// </summary>
public class DialogDailyBonus : DialogBase
{
    [SerializeField]
    private int m_firstNotificationHour = 10;
    [SerializeField]
    private int m_secondNotificationHour = 20;
    public int FirstNotificationHour
    {
        get { return m_firstNotificationHour; }
    }
    public int SecondNotificationHour
    {
        get { return m_secondNotificationHour; }
    }

    [Serializable]
    public class Week
    {
        [SerializeField]
        private BaseDailyBonusItems[] m_dailyBonuses;
        public BaseDailyBonusItems[] DailyBonuses
        {
            get { return m_dailyBonuses; }
        }
    }

    [SerializeField]
    private Week[] m_calendar;

    [SerializeField]
    private WeekPanel m_weekPanelPrefab;
    [SerializeField]
    private DailyBonusButton m_dailyButtonPrefab;
    [SerializeField]
    private RectTransform m_weeksPanel;

    [SerializeField]
    private Text m_currentDayNumberText;

    [SerializeField]
    private ScrollRect m_itemsScrollRect;
    [SerializeField]
    private Text m_itemsText;
    [SerializeField]
    private RectTransform m_itemsPanel;
    [SerializeField]
    private InventoryItemInfo m_itemInfoPrefab;

    /// <summary>
    /// Stored claim state: the date and the day number of the last claimed bonus.
    /// </summary>
    private const string c_lastDateRecievedKey = "DailyBonus.LastDateRecieved";
    private const string c_lastDayNumberKey = "DailyBonus.LastDayNumberRecieved";
    private const string c_analyticBonusIdPrefix = "daily_bonus_";

    public class DayInfo
    {
        public int DayNumber { get; set; }
        public BonusStates BonusState { get; set; }
    }

    /// <summary>
    /// The bonus is offered only after both tutorial locations are complete.
    /// </summary>
    public bool CanOpen
    {
        get
        {
            return GameProgress.Instance.TutorialM3LocationComplete &&
                GameProgress.Instance.TutorialCombatLocationComplete;
        }
    }

    /// <summary>
    /// A claim dated today or later means today's bonus is already taken, and the stored day is
    /// shown. Otherwise the streak goes on only if the last claim was yesterday; any gap, or no
    /// stored day, restarts at day 1. For example, day 4 claimed yesterday gives day 5 available,
    /// while day 4 claimed three days ago gives day 1. Past the last day the count wraps: with 28
    /// days, day 28 claimed yesterday gives day 1.
    /// </summary>
    public DayInfo CurrentDayInfo
    {
        get
        {
            DayInfo dayInfo = new DayInfo();

            DateTime todayDate = UnbiasedTimeProvider.Now;
            DateTime lastDateRecieved = ZPlayerPrefs.GetDateTime(c_lastDateRecievedKey, true);
            int lastDayNumberRecieved = ZPlayerPrefs.GetInt(c_lastDayNumberKey, true);

            if (lastDateRecieved.Date >= todayDate.Date)
            {
                dayInfo.BonusState = BonusStates.Recieved;
                dayInfo.DayNumber = lastDayNumberRecieved;
            }
            else
            {
                dayInfo.BonusState = BonusStates.Available;
                DateTime lastAwailableDate = todayDate.AddDays(-1);
                if (lastDayNumberRecieved == 0 || lastDateRecieved.Date != lastAwailableDate.Date)
                {
                    dayInfo.DayNumber = 1;
                }
                else
                {
                    dayInfo.DayNumber = lastDayNumberRecieved + 1;
                }
            }

            if (dayInfo.DayNumber > TotalDays)
            {
                dayInfo.DayNumber = 1;
            }

            return dayInfo;
        }
    }

    /// <summary>
    /// The total is the sum of bonus entries across all weeks; for example, four weeks of seven
    /// give 28.
    /// </summary>
    public int TotalDays
    {
        get { return m_calendar.Sum(w => w.DailyBonuses.Length); }
    }

    private void OnEnable()
    {
        m_itemsScrollRect.onValueChanged.AddListener(OnItemsScrollRectValueChanged);
    }

    private void OnDisable()
    {
        m_itemsScrollRect.onValueChanged.RemoveListener(OnItemsScrollRectValueChanged);
    }

    /// <summary>
    /// Set after items are added, so the next scroll change snaps the items row back to its left
    /// edge once.
    /// </summary>
    private bool m_scrollItemsToLeft;
    private void OnItemsScrollRectValueChanged(Vector2 pos)
    {
        if (m_scrollItemsToLeft)
        {
            m_itemsScrollRect.horizontalNormalizedPosition = 0f;
            m_scrollItemsToLeft = false;
        }
    }

    public override void Open(Action onClose)
    {
        base.Open(onClose);

        // Clears the previous calendar and item preview before rebuilding.
        for(int i = 0; i < m_weeksPanel.childCount; i++)
            Destroy(m_weeksPanel.GetChild(i).gameObject);
        m_itemsText.text = string.Empty;
        ClearItemsPanel();

        DayInfo dayInfo = CurrentDayInfo;
        m_currentDayNumberText.text = string.Format("{0}/{1}", dayInfo.DayNumber, TotalDays);

        // Day numbers run on across weeks, so a second week of seven starts at day 8. Days before
        // the current one show as claimed, the current one as claimed or available by its state,
        // and later ones as locked. For example, an available day 3 gives days 1 and 2 claimed,
        // day 3 available and day 4 onward locked.
        int dayNumber = 0;
        int weekNumber = 0;
        foreach (Week week in m_calendar)
        {
            weekNumber++;
            WeekPanel wp = Instantiate(m_weekPanelPrefab);
            wp.RectTransform.SetParent(m_weeksPanel, false);
            wp.Week = weekNumber;
        
            foreach(BaseDailyBonusItems db in week.DailyBonuses)
            {
                dayNumber++;
                DailyBonusButton dailyButton = Instantiate(m_dailyButtonPrefab);
                dailyButton.BonusItems = db;
                dailyButton.RectTransform.SetParent(wp.DailyBonusesPanel, false);
                dailyButton.Day = dayNumber;

                if (dayNumber < dayInfo.DayNumber)
                {
                    dailyButton.BonusState = BonusStates.Recieved;
                }
                else if (dayNumber == dayInfo.DayNumber)
                {
                    dailyButton.BonusState = dayInfo.BonusState == BonusStates.Recieved ? BonusStates.Recieved : BonusStates.Available;
                }
                else if (dayNumber > dayInfo.DayNumber)
                {
                    dailyButton.BonusState = BonusStates.Locked;
                }

                // dailyButton is declared inside the loop body, so each listener captures its own
                // button.
                dailyButton.OnClick.AddListener(() => DailyButtonClick(dailyButton));
            }
        }
    }

    private void DailyButtonClick(DailyBonusButton dailyButton)
    {
        ClearItemsPanel();

        GiftItem[] gi;
        string message;
        
        // Only an available button claims its bonus. It is marked claimed, the current date and
        // its day are saved, and its generated gifts are added under an id such as daily_bonus_7.
        // Locked and already claimed days fall through to a preview of all their items.
        if (dailyButton.BonusState == BonusStates.Available)
        {
            dailyButton.BonusState = BonusStates.Recieved;
            ZPlayerPrefs.SetDateTime(c_lastDateRecievedKey, UnbiasedTimeProvider.Now, true);
            ZPlayerPrefs.SetInt(c_lastDayNumberKey, dailyButton.Day, true);
            gi = dailyButton.BonusItems.GenerateGiftItems;
            GameProgress.Instance.AddGifts(c_analyticBonusIdPrefix + dailyButton.Day, gi);

            AnalyticsManager.Instance.GameAnalytics.DesignEvent("GetDailyBonus", dailyButton.Day.ToString(CultureInfo.InvariantCulture));
            message = Singleton<LocalizationManager, SingletoPolicyCreate>.Instance.GetString("ID_RECIEVED_DAILY_BONUS_ITEMS", string.Empty).stringValue;
        }
        else
        {
            message = Singleton<LocalizationManager, SingletoPolicyCreate>.Instance.GetString("ID_SELECTED_DAILY_BONUS_ITEMS", string.Empty).stringValue;
            if (dailyButton.BonusItems.IsRandomGiftItemsGenerating)
                message += string.Format(" ({0})", Singleton<LocalizationManager, SingletoPolicyCreate>.Instance.GetString("ID_RANDOM_ITEM", string.Empty).stringValue.ToLower());
            gi = dailyButton.BonusItems.AllItems;
        }

        // The items panel is filled only for end-of-week bonuses; any other click just leaves it
        // cleared.
        if (dailyButton.BonusItems.IsEndWeekBonus)
        {
            AddItemsPanel(message, gi);
        }
    }

    private void ClearItemsPanel()
    {
        for (int i = 0; i < m_itemsPanel.childCount; i++)
            Destroy(m_itemsPanel.GetChild(i).gameObject);
        m_itemsScrollRect.horizontalNormalizedPosition = 0f;
        m_itemsText.text = string.Empty;
    }

    /// <summary>
    /// Sets the message, adds one info entry per gift with its loot and count, and asks the scroll
    /// handler to snap to the left.
    /// </summary>
    private void AddItemsPanel(string text, GiftItem[] items)
    {
        m_itemsText.text = text;
        foreach (GiftItem item in items)
        {
            InventoryItemInfo ii = Instantiate(m_itemInfoPrefab);
            ii.SetItem(item.m_loot, item.m_count);
            ii.RectTransform.SetParent(m_itemsPanel, false);
        }
        m_scrollItemsToLeft = true;
    }
}
