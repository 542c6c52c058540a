/*
 * Formats a TimeSpan for display, either as a clock string or as a rounded hour or minute phrase
 * that falls back to the clock form.
 */
using System;

namespace Flutter.Extensions
{
    public static class TimeSpanExtension
    {
        public static string ToPrettyString(this TimeSpan timeSpan)
        {
            if (timeSpan.TotalHours >= 1)
            {
                // TotalHours is truncated, so days fold into the hour count: 1 day 2 h 3 m 4 s
                // becomes "26:03:04".
                return $"{(int)timeSpan.TotalHours:00}:{timeSpan.Minutes:00}:{timeSpan.Seconds:00}";
            }

            return $"{timeSpan.Minutes:00}:{timeSpan.Seconds:00}";
        }

        /// <summary>
        /// Examples: 3 h 10 m gives "3 hours"; 90 min has TotalHours 1.5 and gives "1 hour"; 45 min
        /// gives "45 minutes"; 1 min gives "1 minutes"; 30 s gives "00:30".
        /// </summary>
        public static string ToHourString(this TimeSpan timeSpan)
        {
            if (timeSpan.TotalHours >= 2)
            {
                return $"{(int)timeSpan.TotalHours} hours";
            }

            if ((int)timeSpan.TotalHours == 1)
            {
                return $"1 hour";
            }

            if (timeSpan.Minutes > 0)
            {
                return $"{timeSpan.Minutes} minutes";
            }

            return ToPrettyString(timeSpan);
        }
    }
}
