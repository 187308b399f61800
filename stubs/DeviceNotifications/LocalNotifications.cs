// Stand-in for the device's local notifications: keeps what is scheduled until it is cancelled, across runs, in a file
// beside the saved prefs (notifications.<prefs file name>), and prints each scheduling and cancel.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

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
        private static string FilePath
        {
            get { return Path.Combine(Path.GetDirectoryName(PlayerPrefs.FilePath), "notifications." + Path.GetFileName(PlayerPrefs.FilePath)); }
        }

        public static List<LocalNotification> Scheduled
        {
            get { return File.Exists(FilePath) ? JsonConvert.DeserializeObject<List<LocalNotification>>(File.ReadAllText(FilePath)) : new List<LocalNotification>(); }
        }

        public static void Schedule(string text, TimeSpan delay, TimeSpan repeat)
        {
            var scheduled = Scheduled;
            scheduled.Add(new LocalNotification { Text = text, Delay = delay, Repeat = repeat });
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(scheduled, Formatting.Indented));
            Console.WriteLine("Notification in " + delay + (repeat > TimeSpan.Zero ? ", every " + repeat : "") + ": " + text);
        }

        public static void CancelAll()
        {
            Console.WriteLine("Notifications cancelled: " + Scheduled.Count);
            File.Delete(FilePath);
        }
    }
}
