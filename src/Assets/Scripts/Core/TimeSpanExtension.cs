using System;

/// <summary>
/// Timer texts of a TimeSpan.
/// </summary>
public static class TimeSpanExtension
{
    /// <summary>
    /// "mm:ss" (minutes of the whole span).
    /// </summary>
    public static string ToMMSS(this TimeSpan timeSpan)
    {
        return string.Format("{0:00}:{1:00}", (int)timeSpan.TotalMinutes, timeSpan.Seconds);
    }

    /// <summary>
    /// "hh:mm:ss" (hours of the whole span).
    /// </summary>
    public static string ToHHMMSS(this TimeSpan timeSpan)
    {
        return string.Format("{0:00}:{1:00}:{2:00}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
    }
}
