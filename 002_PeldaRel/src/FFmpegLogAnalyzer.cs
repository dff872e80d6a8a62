/*
 * Reads times from FFmpeg log text: tryReadDuration looks up the "Duration" property among the
 * parsed log params, and tryReadCodecTime takes the text between "time=" and "bitrate=". Both turn
 * an h:m:s string into seconds through GetDurationFromString. Failures are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using FFMPEG.Helper;


public static class FFmpegLogAnalyzer
{
    public static bool tryReadDuration(string content,out float sec)
    {
        sec = 0;
        if (string.IsNullOrEmpty(content))
            return false;
        try
        {
           var lst = new List<FFmpegLogParam>( FFmpegLogParam.ConvertToParams(content));
            FFmpegLogParam p = lst.Find(x => "Duration".Equals(x.propertyName)) ;
                
            if(p != null)
            {
                // GetDurationFromString returns 0 instead of throwing, so an unparsable value
                // still yields true with sec = 0.
                sec = GetDurationFromString(p.value);
                return true;
            }
            else
            {
                return false;
            }
        }
        catch(Exception e)
        {
            EvravelDebug.Exception(e);
        }
        return false;
    }
    public static bool tryReadCodecTime(string content,out float sec)
    {
        sec = 0;
        if (string.IsNullOrEmpty(content))
            return false;
        // Checked first so text without a progress time returns false without logging anything.
        if (!content.Contains("time="))
            return false;
        try
        {
            string str = content.Between("time=", "bitrate=");
            sec = GetDurationFromString(str);
            return true;
        }
        catch (Exception e)
        {
            EvravelDebug.Exception(e);
        }
        return false;
    }


    private static float GetDurationFromString(string content)
    {
        try
        {
            var strs = content.Split(new char[] { ':' });

            // float.Parse uses the invariant culture, so the decimal separator is always a dot
            // whatever the locale.
            float h = float.Parse(strs[0], CultureInfo.InvariantCulture);
            float m = float.Parse(strs[1], CultureInfo.InvariantCulture);
            float s = float.Parse(strs[2], CultureInfo.InvariantCulture);

            // "01:02:03.50" gives 3600 + 120 + 3.5 = 3723.5; fewer than three parts throws inside
            // the try and the method returns 0.
            float res = h * 3600 + m * 60 + s;
            return res;

        }
        catch (Exception e)
        {

            EvravelDebug.Exception(e);
            EvravelDebug.LogError(content+" cannot to times");
        }
        return 0;
    }

    

   
}
