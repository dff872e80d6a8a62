/*
 * Size fitting, hash mixing and method timing. ClampSizeUnder scales a size down to fit a
 * container while keeping its aspect ratio. The MixHash overloads fold hash codes into a running
 * long with XOR; the float, Color, Vector3 and Quaternion forms break down into the int and long
 * ones component by component. Watch runs a TestableMethod, times it and logs at a severity that
 * rises with the time, and ClassesHelper.Test ends here.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
public static class MixHashUtil
{

    public static Vector2Int ClampSizeUnder(this Vector2Int imageSize, Vector2 containerSize)
    {
        // Fits as floats, then truncates toward zero: (1000, 500) in (300, 300) gives (300, 150).
        Vector2 imgSize2 = ClampSizeUnder((Vector2)imageSize, containerSize);
        return new Vector2Int((int)imgSize2.x, (int)imgSize2.y);

    }
    public static Vector2 ClampSizeUnder(this Vector2 imageSize,Vector2 containerSize)
    {
        float ratio1 = containerSize.x / imageSize.x;
        float ratio2 = containerSize.y / imageSize.y;

        // The smaller ratio is the one that makes both sides fit: (400, 800) in (200, 200) has
        // ratios 0.5 and 0.25, so 0.25 gives (100, 200).
        float ratio3 = Math.Min(ratio1, ratio2);

        if (imageSize.x > containerSize.x || imageSize.y > containerSize.y)
        {
            float ratio4 = Math.Min(ratio3, 1);

            float adaptedWidth = imageSize.x * ratio4;
            float adaptedHeight = imageSize.y * ratio4;
            if(adaptedWidth>containerSize.x)
            {
                adaptedWidth = containerSize.x;
                adaptedHeight = imageSize.y * (containerSize.x / imageSize.x);
            }
            if(adaptedHeight>containerSize.y)
            {
                adaptedHeight = containerSize.y;
                adaptedWidth = imageSize.x *(containerSize.y/imageSize.y);
            }

            return new Vector2(adaptedWidth, adaptedHeight);
        }
        else
        {
            // Sizes that already fit are returned unchanged, so an image is never enlarged.
            return imageSize;
        }
    }


    //哈希值混合
    public static bool LogTestRes = true;
    public static long MixHash(this long ori, object value)
    {
        // A null value throws NullReferenceException here, as it does in the other object and
        // string overloads.
        return ori.MixHash(value.GetHashCode());
    }
    public static long MixHash(this int ori, string value)
    {
        return ori.MixHash(value.GetHashCode());
    }

    public static long MixHash(this int ori, float value)
    {
        return ori.MixHash(value.GetHashCode());
    }
    public static long MixHash(this float ori, Color value)
    {
        // Seeds with the float's own hash code and mixes the channels in r, g, b, a order.
        return ori.GetHashCode().MixHash(value.r).MixHash(value.g).MixHash(value.b).MixHash(value.a);
    }
    public static long MixHash(this float ori, Vector3 value)
    {
        return ori.GetHashCode().MixHash(value.x).MixHash(value.y).MixHash(value.z);
    }
    public static long MixHash(this float ori, Quaternion value)
    {
        return ori.GetHashCode().MixHash(value.w).MixHash(value.x).MixHash(value.y).MixHash(value.z);
    }
    public static long MixHash(this long ori, Vector3 value)
    {
        return ori.MixHash(value.x).MixHash(value.y).MixHash(value.z);
    }
    public static long MixHash(this long ori, Quaternion value)
    {
        return ori.MixHash(value.w).MixHash(value.x).MixHash(value.y).MixHash(value.z);
    }
    public static long MixHash(this long ori, Color value)
    {
        return ori.MixHash(value.r).MixHash(value.g).MixHash(value.b).MixHash(value.a);
    }
    public static long MixHash(this int ori, Vector3 value)
    {
        return ori.MixHash(value.x).MixHash(value.y).MixHash(value.z);
    }
    public static long MixHash(this int ori, Quaternion value)
    {
        return ori.MixHash(value.w).MixHash(value.x).MixHash(value.y).MixHash(value.z);
    }

    //哈希码混合
    public static long MixHash(this float ori, object value)
    {
        return ori.GetHashCode().MixHash(value.GetHashCode());
    }
    public static long MixHash(this float ori, float value)
    {
        return ori.GetHashCode().MixHash(value.GetHashCode());
    }
    public static long MixHash(this long ori, string value)
    {
        return ori.MixHash(value.GetHashCode());
    }
    public static long MixHash(this long ori, float value)
    {
        return ori.MixHash(value.GetHashCode());
    }

    public static long MixHash(this int ori, int value)
    {
        // value | value is just value, so this is a plain XOR; the int result widens to long with
        // sign extension, and mixing the same value twice gives back ori.
        return (value | value) ^ ori;
    }
    public static long MixHash(this long ori, int value)
    {
        return (value | value) ^ ori;
    }
    public static long MixHash(this long ori, long value)
    {
        // For a non-negative value this swaps the 32-bit halves, e.g. 1 becomes 1 << 32; for a
        // negative value the arithmetic shift fills the top with ones, so the upper half of the
        // mixed value is all ones.
        return ((value >> 32) | (value << 32)) ^ ori;
    }

    public static void Watch(TestableMethod method, string testName="")
    {     
        try
        {
            if (string.IsNullOrEmpty(testName))
            {
                testName = method.Method?.Name;
            }
            DateTime d = DateTime.Now;
            method();
            if (!LogTestRes)
                return;

            var ts = DateTime.Now - d;
            double ds = ts.TotalMilliseconds;
            // Under 5 ms it logs as Tips, under 25 as Log, under 125 as a warning, and otherwise
            // as an error; 30 ms, for example, gives a warning.
            if (ds < 5)
            {
                EvravelDebug.Tips("测试:'" + testName + "',用时" + ds.ToString("0.##") + "ms");
            }
            else if (ds < 25)
            {
                EvravelDebug.Log("测试:'" + testName + "',用时" + ds.ToString("0.##") + "ms");
            }
            else if (ds < 125)
            {
                EvravelDebug.LogWarning("测试:'" + testName + "',用时" + ds.ToString("0.##") + "ms");
            }
            else
            {
                EvravelDebug.LogError("测试:'" + testName + "',用时" + ds.ToString("0.##") + "ms ,注意,可能严重超时");
            }
        }
        catch (Exception e)
        {
            // Any exception from the method, or from reading its name, is caught and logged, so
            // callers never see it rethrown.
            EvravelDebug.LogError("测试失败:" + e?.Message);
        }

    }

    
}
