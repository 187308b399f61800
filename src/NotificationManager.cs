/*
 * Schedules the game's local notifications on the device and keeps the player's on/off switch in
 * PlayerPrefs; while the switch is off nothing new is scheduled.
 */
using System;
using DeviceNotifications;
using UnityEngine;

public enum RepeatIntervals
{
    Minute,
    Day
}

public static class NotificationManager
{
    private const string c_notificationsOnKey = "NotificationsOn";

    public static bool IsNotificationsOn
    {
        get { return PlayerPrefs.GetInt(c_notificationsOnKey, 1) != 0; }
        set { PlayerPrefs.SetInt(c_notificationsOnKey, value ? 1 : 0); }
    }

    public static void CancelAllNotifications()
    {
        LocalNotifications.CancelAll();
    }

    public static void SendNotification(string text, TimeSpan delay)
    {
        if (IsNotificationsOn)
        {
            LocalNotifications.Schedule(text, delay, TimeSpan.Zero);
        }
    }

    public static void SendRepeatingNotification(string text, TimeSpan delay, RepeatIntervals interval)
    {
        if (IsNotificationsOn)
        {
            LocalNotifications.Schedule(text, delay, interval == RepeatIntervals.Minute ? TimeSpan.FromMinutes(1) : TimeSpan.FromDays(1));
        }
    }
}
