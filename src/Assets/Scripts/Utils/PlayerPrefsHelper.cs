using System;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    /// <summary>
    /// Bool and DateTime values over PlayerPrefs: a bool is kept as an int (1 or 0), a DateTime as
    /// the string of its binary form.
    /// </summary>
    public static class PlayerPrefsHelper
    {
        public static bool GetBool(string key, bool defaultValue = false)
        {
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        public static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }

        public static DateTime GetDateTime(string key)
        {
            long binary;
            if (long.TryParse(PlayerPrefs.GetString(key, string.Empty), out binary))
            {
                return DateTime.FromBinary(binary);
            }
            return DateTime.MinValue;
        }
    }
}
