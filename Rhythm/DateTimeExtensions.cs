/*
 * Helpers that treat dates before DbMinDateTime as empty and format dates with fixed yyyy-MM-dd
 * patterns. They also turn a past time into a relative Chinese phrase, measured against the local
 * clock. The nullable overloads map null to empty or to a null string.
 */
using System;

namespace Rhythm
{
    /// <summary>
    /// Date 相关操作
    /// </summary>
    public static partial class DateTimeExtensions
    {
        /// <summary>
        /// SqlServer DateTime 控件，support '1753-1-1' 00:00:00 ~ '9999-12-31' 23:31:59 (3.33 ms) accuracy
        /// <para>
        /// http://www.w3schools.com/sql/sql_dates.asp
        /// </para>
        /// </summary>
        public static readonly DateTime DbMinDateTime = new DateTime(1753, 1, 1);

        /// <summary>
        /// 当前时间是否为空
        /// </summary>
        public static bool IsEmpty(this DateTime date)
        {
            // default(DateTime) falls well before DbMinDateTime, so an unassigned value counts as
            // empty.
            return date < DbMinDateTime;
        }
        /// <summary>
        /// 当前时间是否为空
        /// </summary>
        public static bool IsEmpty(this DateTime? date)
        {
            if (date == null)
            {
                return true;
            }

            return date.Value < DbMinDateTime;
        }
        /// <summary>
        /// 打印时间的文字格式
        /// </summary>
        public static string GetDisplayText(this DateTime time)
        {
            return time.ToString("yyyy-MM-dd");
        }
        /// <summary>
        /// 打印时间的文字格式
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string GetDisplayLongText(this DateTime time)
        {
            return time.ToString("yyyy-MM-dd HH:mm:ss");
        }
        /// <summary>
        /// 打印时间的文字格式
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string GetDisplayLongText(this DateTime? time)
        {
            if (time != null)
                return time.Value.ToString("yyyy-MM-dd HH:mm:ss");
            else
                return null;
        }
        /// <summary>
        /// 打印时间的文字格式
        /// </summary>
        public static string GetDisplayText(this DateTime? time)
        {
            if (time != null)
                return time.Value.ToString("yyyy-MM-dd");
            else
                return null;
        }
        /// <summary>
        /// 获取时间的用户友好形式
        /// </summary>
        public static string GetUserFriendlyDisplayText(this DateTime time)
        {
            DateTime now = DateTime.Now;

            TimeSpan span = now - time;

            // A time in the future gives a negative span and falls back to the plain date.
            if (span.TotalSeconds < 0)
            {
                return time.ToString("yyyy-MM-dd");
            }

            if (span.TotalMinutes < 1)
            {
                return "眨眼前";
            }

            // Example: a time 3 minutes ago fails the under-1-minute test and returns here. A time
            // 45 minutes ago falls through to the minutes text, built from TotalMinutes as a
            // double.
            if (span.TotalMinutes < 5)
            {
                return "刚刚";
            }

            if (span.TotalMinutes < 60)
            {
                return span.TotalMinutes.ToStringInvariant() + " 分钟前";
            }

            if (span.TotalHours <= 24)
            {
                // Compares the day of month only. A time from the previous calendar day within 24
                // hours takes the yesterday branch, with the evening text from hour 20 on. Across
                // a month boundary now.Day is smaller, so the case falls to the hours text.
                if (now.Day > time.Day)
                {
                    if (time.Hour >= 20)
                    {
                        return "昨晚";
                    }
                    else
                    {
                        return "昨天";
                    }
                }

                return span.TotalHours.ToStringInvariant() + " 小时前";
            }

            if (span.TotalDays < 31)
            {
                return span.TotalDays.ToStringInvariant() + " 天前";
            }

            if (span.TotalDays < 365)
            {
                // Months are approximated as 30 days. 5.5 to 6.5 months, that is 165 to 195 days,
                // reads as half a year.
                double month = span.TotalDays / 30;

                if (month >= 5.5d && month <= 6.5d)
                {
                    return "半年前";
                }
                else
                {
                    return month.ToStringInvariant() + " 个月前";
                }
            }

            if (span.TotalDays < 365 * 2)
            {
                // Years are approximated as 365 days, so a year of 1.5 is about 547 days. The
                // bands below split the second year into about one, one and a half, and two years.
                double year = span.TotalDays / 365;

                if (year < 1.5)
                {
                    // The same day of month as today selects the one-year-ago-today text.
                    if (time.Day == now.Day)
                    {
                        return "一年前的今天";
                    }
                    else
                    {
                        return "一年前";
                    }
                }

                if (year >= 1.5 && year < 1.7)
                {
                    return "一年半前";
                }

                if (year >= 1.7 && year < 1.8)
                {
                    return "大概一年半前";
                }

                if (year >= 1.8 && year < 2)
                {
                    return "大概两年前";
                }

                return "两年前";
            }

            // Reached for spans of 730 days or more.
            return "很久以前";
        }
    }
}
