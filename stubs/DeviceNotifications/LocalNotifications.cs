// Stand-in for the device's local notifications: records and prints what is scheduled and cancelled.
using System;
using System.Collections.Generic;

namespace DeviceNotifications
{
    public class LocalNotification
    {
        public string Text;
        public TimeSpan Delay;
        public TimeSpan Repeat; // zero: fires once
    }

    public static class LocalNotifications
    {
        public static readonly List<LocalNotification> Scheduled = new List<LocalNotification>();

        public static void Schedule(string text, TimeSpan delay, TimeSpan repeat)
        {
            Scheduled.Add(new LocalNotification { Text = text, Delay = delay, Repeat = repeat });
            Console.WriteLine("Notification in " + delay + (repeat > TimeSpan.Zero ? ", every " + repeat : "") + ": " + text);
        }

        public static void CancelAll()
        {
            Console.WriteLine("Notifications cancelled: " + Scheduled.Count);
            Scheduled.Clear();
        }
    }
}
