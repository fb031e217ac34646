/*
 * Converts between DateTime and Unix seconds, and passes named calls with their arguments to the
 * Android activity.
 */
using System;
using UnityEngine;

public static class Utils
{
    // Unix seconds.
    public static long ConvertDateTimeToLong(DateTime time)
    {
        // A DateTime of kind Unspecified is taken as local time by the DateTimeOffset constructor.
        return new DateTimeOffset(time).ToUnixTimeSeconds();
    }

    public static DateTime ConvertLongToDateTime(long time)
    {
        // Gives the device's local time for the Unix seconds.
        return DateTimeOffset.FromUnixTimeSeconds(time).LocalDateTime;
    }

    // The ad and analytics SDKs live in the Android activity.
    public static void CallActivity(string method, params object[] args)
    {
        // The current activity is looked up afresh on each call.
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call(method, args);
    }
}
