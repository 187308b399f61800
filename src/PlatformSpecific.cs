/*
 * Values that differ by the store the game ships in: the game's store page and the social network
 * that keeps its achievements and records.
 */
using UnityEngine;

public static class PlatformSpecific
{
    private static bool IsIos { get { return Application.platform == RuntimePlatform.IPhonePlayer; } }

    public static string ApplicationURL
    {
        get { return IsIos ? "itms-apps://itunes.apple.com/app/" + Application.identifier : "market://details?id=" + Application.identifier; }
    }

    public static string SocialNetworkProfiler
    {
        get { return IsIos ? "GameCenter" : "GooglePlay"; }
    }
}
