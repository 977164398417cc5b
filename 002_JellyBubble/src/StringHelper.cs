/*
 * Static text helpers: turning Unix-second timestamps into relative "ago" or "remain" phrases,
 * picking bracketed colour tags, measuring and cutting strings by byte or character count, and
 * stripping whitespace characters. Both date methods add the time span to the first day of year 1
 * and read the calendar fields back. No method keeps state.
 */
using UnityEngine;
using System;
using System.Text;

public class StringHelper
{
    public struct Reward
    {
        public string path;
        public string sprite;
        public string title;
    }

	public StringHelper ()
	{
	}

    /// <summary>
    /// date is counted in seconds since the Unix epoch and converted to local time before it is
    /// compared with now.
    /// </summary>
    public static string LastLoginDateString(ulong date)
    {
        DateTime time = DateTime.Now;
        DateTime lastLoginTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        lastLoginTime = lastLoginTime.AddSeconds(date).ToLocalTime();
        TimeSpan diff = time - lastLoginTime;
        DateTime diffDateTime = new DateTime(1, 1, 1);

        // This check comes before the additions. A span of zero or less, meaning a timestamp now
        // or in the future, returns the fallback; adding a negative span to year 1 would throw.
        if (diff.TotalMilliseconds < double.Epsilon) return "Just a while ago";

        // Example: 40 days lands on day 10 of month 2 of year 1, so years are 0, months are 1, and
        // the result is "1 month ago".
        int diffYears = (diffDateTime + diff).Year - 1;
        if (diffYears > 0)
        {
            return string.Format("{0} years ago", diffYears);
        }
        int diffMonth = (diffDateTime + diff).Month - 1;
        if (diffMonth > 0)
        {
            return string.Format("{0} month ago", diffMonth);
        }
        int diffDays = (diffDateTime + diff).Day - 1;
        if (diffDays > 0)
        {
            return string.Format("{0} days ago", diffDays);
        }
        // Hours and minutes are not reduced by 1 because time of day starts at 0. Spans under one
        // minute reach the final fallback.
        int diffHours = (diffDateTime + diff).Hour;
        if (diffHours > 0)
        {
            return string.Format("{0} hours ago", diffHours);
        }
        int diffMinutes = (diffDateTime + diff).Minute;
        if (diffMinutes > 0)
        {
            return string.Format("{0} minutes ago", diffMinutes);
        }
        return "Just a while ago";
    }

    public static string ExpireDateString(ulong date)
    {
        DateTime time = DateTime.Now;
        DateTime expireTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        expireTime = expireTime.AddSeconds(date).ToLocalTime();
        TimeSpan diff = expireTime - time;
        DateTime diffDateTime = new DateTime(1, 1, 1);

        // An expiry at or before now returns "Expired"; less than one minute left returns "Just a
        // while".
        if (diff.TotalMilliseconds < double.Epsilon) return "Expired";

        int diffYears = (diffDateTime + diff).Year - 1;
        if (diffYears > 0)
        {
            return string.Format("{0} years remain", diffYears);
        }
        int diffMonth = (diffDateTime + diff).Month - 1;
        if (diffMonth > 0)
        {
            return string.Format("{0} month remain", diffMonth);
        }
        int diffDays = (diffDateTime + diff).Day - 1;
        if (diffDays > 0)
        {
            return string.Format("{0} days remain", diffDays);
        }
        int diffHours = (diffDateTime + diff).Hour;
        if (diffHours > 0)
        {
            return string.Format("{0} hours remain", diffHours);
        }
        int diffMinutes = (diffDateTime + diff).Minute;
        if (diffMinutes > 0)
        {
            return string.Format("{0} minutes remain", diffMinutes);
        }
        return "Just a while";
    }

    public static string GetColorByArenaGrade(uint grade)
    {
        string result = string.Empty;

        // Grades 1 to 6 map to distinct tags, and 0 or anything above 6 gets the default tag.
        // These tags already include brackets, unlike the color argument of GetColoredString.
        switch (grade)
        {
            case 1: result = "[1f90f6]"; break;
            case 2: result = "[64b71b]"; break;
            case 3: result = "[dd4447]"; break;
            case 4: result = "[9184f1]"; break;
            case 5: result = "[ff7624]"; break;
            case 6: result = "[feac28]"; break;
            default: result = "[000000]"; break;
        }

        return result;
    }

    public static string GetColoredString(string color, string msg)
    {
        // Example: ("ffffff", "Hi") returns "[ffffff]Hi[-]".
        return string.Format("[{0}]{1}[-]", color, msg);
    }

    public static int GetStringLength(string str)
    {
        // This counts bytes, not characters, under Encoding.Default, so the result depends on the
        // platform's default encoding.
        return Encoding.Default.GetByteCount(str);
    }

    public static string TruncStringByByte(string source, int truncByte)
    {
        int index = 0;
        string buf;

        string store = string.Empty;
        // The loop grows a prefix one character at a time and keeps the longest one whose byte
        // count fits. With one byte per character, "abcde" and 3 give "abc". An empty source or a
        // negative limit gives an empty string.
        while (true)
        {
            if (index > source.Length)
            {
                break;
            }

            buf = source.Substring(0, index);

            if (GetStringLength(buf) <= truncByte)
            {
                store = buf;
            }
            else
            {
                break;
            }

            ++index;
        }

        return store;
    }

    public static string TruncStringByLength(string source, int truncLength)
    {
        int index = 0;
        string buf;

        string store = string.Empty;
        while (true)
        {
            if (index > source.Length)
            {
                break;
            }

            // The result is the first min(truncLength, source.Length) characters, so "hello" and 3
            // give "hel".
            buf = source.Substring(0, index);

            if (buf.Length <= truncLength)
            {
                store = buf;
            }
            else
            {
                break;
            }

            ++index;
        }

        return store;
    }

    public static string TrimString(string source)
    {
        int index;

        string store = string.Empty;
        // Spaces, tabs and line breaks are removed everywhere, not only at the ends, so " a
        // b\tc\n" becomes "abc".
        for (index = 0; index < source.Length; ++index)
        {
            if (source[index].Equals(' ')) continue;
            if (source[index].Equals('\n')) continue;
            if (source[index].Equals('\r')) continue;
            if (source[index].Equals('\t')) continue;

            store += source[index];
        }

        return store;
    }


    public static string TrimNewlineOnString(string source)
    {
        int index;

        string store = string.Empty;
        for (index = 0; index < source.Length; ++index)
        {
            if (source[index].Equals('\n')) continue;
            if (source[index].Equals('\r')) continue;
            store += source[index];
        }

        return store;
    }

    public static bool IsAllWhiteSpace(string source)
    {
        int index;
        bool result = true;

        // Tabs count as non-blank here, unlike in TrimString. An empty string returns true.
        for (index = 0; index < source.Length; ++index)
        {
            if (source[index].Equals(' ')) continue;
            if (source[index].Equals('\n')) continue;
            if (source[index].Equals('\r')) continue;

            result = false;
            break;
        }

        return result;
    }
}
