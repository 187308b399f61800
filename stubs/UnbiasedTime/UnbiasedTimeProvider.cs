// Stands in for the Unbiased Time asset: the device's clock.
using System;

public static class UnbiasedTimeProvider
{
    public static DateTime Now { get { return DateTime.Now; } }
}
