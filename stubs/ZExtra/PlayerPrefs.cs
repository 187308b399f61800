// Stands in for the ZExtra library's prefs: ZPlayerPrefs (plain or secure) and SPlayerPrefs, both kept in PlayerPrefs.
using System;
using System.Globalization;
using UnityEngine;

namespace ZExtra.SPlayerPrefs
{
    public static class SPlayerPrefs
    {
        private const string c_prefix = "SPlayerPrefs:";

        public static int GetInt(string key, int defaultValue = 0) { return PlayerPrefs.GetInt(c_prefix + key, defaultValue); }
        public static void SetInt(string key, int value) { PlayerPrefs.SetInt(c_prefix + key, value); }
        public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(c_prefix + key, value); }
        public static string GetString(string key, string defaultValue = "") { return PlayerPrefs.GetString(c_prefix + key, defaultValue); }
        public static void SetString(string key, string value) { PlayerPrefs.SetString(c_prefix + key, value); }
        public static void SetBool(string key, bool value) { SetInt(key, value ? 1 : 0); }
        public static void SetDateTime(string key, DateTime value) { SetString(key, ZPlayerPrefs.FormatDate(value)); }
    }
}

public static class ZPlayerPrefs
{
    public static int GetInt(string key, bool secure)
    {
        return GetInt(key, 0, secure);
    }

    public static int GetInt(string key, int defaultValue = 0, bool secure = false)
    {
        return secure ? ZExtra.SPlayerPrefs.SPlayerPrefs.GetInt(key, defaultValue) : PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int value, bool secure = false)
    {
        if (secure)
            ZExtra.SPlayerPrefs.SPlayerPrefs.SetInt(key, value);
        else
            PlayerPrefs.SetInt(key, value);
    }

    public static string GetString(string key, string defaultValue = "", bool secure = false)
    {
        return secure ? ZExtra.SPlayerPrefs.SPlayerPrefs.GetString(key, defaultValue) : PlayerPrefs.GetString(key, defaultValue);
    }

    public static void SetString(string key, string value, bool secure = false)
    {
        if (secure)
            ZExtra.SPlayerPrefs.SPlayerPrefs.SetString(key, value);
        else
            PlayerPrefs.SetString(key, value);
    }

    public static void SetBool(string key, bool value, bool secure = false)
    {
        SetInt(key, value ? 1 : 0, secure);
    }

    public static DateTime GetDateTime(string key, bool secure = false)
    {
        return ParseDate(GetString(key, "", secure));
    }

    public static void SetDateTime(string key, DateTime value, bool secure = false)
    {
        SetString(key, FormatDate(value), secure);
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }

    internal static string FormatDate(DateTime value)
    {
        return value.ToBinary().ToString(CultureInfo.InvariantCulture);
    }

    // An unset or unreadable date reads as the oldest date.
    internal static DateTime ParseDate(string text)
    {
        long binary;
        return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out binary) ? DateTime.FromBinary(binary) : DateTime.MinValue;
    }
}
