/*
 * Week header for the daily bonus view. It shows the week number and exposes the container that
 * holds that week's day cells.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeekPanel : BaseRectTransform
{
    [SerializeField]
    private RectTransform m_dailyBonusesPanel;
    [SerializeField]
    private Text m_weekNumber;

    private int m_week;

    public RectTransform DailyBonusesPanel
    {
        get
        {
            return m_dailyBonusesPanel;
        }
    }

    public int Week
    {
        get
        {
            return m_week;
        }
        // Setting the week also updates the label text, so the two always match.
        set
        {
            m_week = value;
            m_weekNumber.text = m_week.ToString();
        }
    }
}
