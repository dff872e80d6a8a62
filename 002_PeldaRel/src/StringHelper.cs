/*
 * Float extension methods that turn seconds into clock text. GetTimeString gives "mm:ss", with
 * "h:" in front only when hours are non-zero and hours not padded. GetTimeStringMS adds two digits
 * of hundredths. For example, 3725.5 becomes "1:02:05" and then "1:02:05.50". Each part is read
 * from TimeSpan components, so hours cover only the part below a full day.
 */
using System;

using UnityEngine;

/// <summary>
/// 时间轴扩展方法
/// </summary>
internal static class StringHelper
{
    public static string GetTimeStringMS(this float sec)
    {
        TimeSpan ts = TimeSpan.FromSeconds(sec);
        // Hundredths of a second, truncated: 1.239 s gives 239 ms and then 23.
        int ms = ts.Milliseconds / 10;
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        stringBuilder.Append(GetTimeString(sec));
        // Pads to two digits, so 5 becomes ".05".
        if (ms >= 10)
        {
            stringBuilder.Append(string.Format(".{0}", ms));
        }
        else
        {
            stringBuilder.Append(string.Format(".0{0}", ms));
        }
        return stringBuilder.ToString();
    }

    public static string GetTimeString(this float sec)
    {
        TimeSpan ts = TimeSpan.FromSeconds(sec);
        int h = ts.Hours;
        int m = ts.Minutes;
        int s = ts.Seconds;
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        if (h > 0)
        {
            stringBuilder.Append(h);
            stringBuilder.Append(':');
        }
        // Minutes and seconds are always two digits, even when hours are absent.
        if (m >= 10)
        {
            stringBuilder.Append(string.Format("{0}:", m));
        }
        else
        {
            stringBuilder.Append(string.Format("0{0}:", m));
        }
        if (s >= 10)
        {
            stringBuilder.Append(string.Format("{0}", s));
        }
        else
        {
            stringBuilder.Append(string.Format("0{0}", s));
        }
        return stringBuilder.ToString();
    }
}
