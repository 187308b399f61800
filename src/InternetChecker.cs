/*
 * Tells whether the device can reach the internet, as the platform reports it.
 */
using System;
using UnityEngine;

public class InternetChecker
{
    private static readonly InternetChecker s_instance = new InternetChecker();

    public static InternetChecker Instance { get { return s_instance; } }

    public void Check(Action<bool> onChecked)
    {
        onChecked(Application.internetReachability != NetworkReachability.NotReachable);
    }
}
