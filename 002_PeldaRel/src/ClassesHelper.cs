/*
 * Formatting and timing helpers. SecToTimeString renders a second count, EnsureTransformScale
 * resets scales below a transform, and Begin and Finished time a span through the shared static
 * startTime. Each Test overload wraps its call into a parameterless TestableMethod that ends in
 * MixHashUtil.Watch, which times and logs it. Finished measures from whatever startTime last held,
 * so Begin must run first.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;
using TMPro;

public delegate O TestableMethodF<T, O>(T arg);
public delegate O TestableMethodF<O>();

internal static class ClassesHelper
{
   

    static DateTime startTime;
    public static string SecToTimeString(int sec)
    {
        // 90061 seconds gives d=1, h=1, m=1, s=1 and the result "1D1H01:01"; hours appear when
        // days or hours are nonzero, and only minutes and seconds are zero-padded.
        int s = sec % 60;
        int m = sec / 60 % 60;
        int h = sec / 60/60 % 24;
        int d = sec / 24 / 60 / 60;
        Func<int, string> formatTime = (t) => { return t >= 10 ? t + "" : "0" + t; };
        string min = formatTime(m) + ":" + formatTime(s);

        if (d > 0)
            return $"{d}D{h}H" + min;
        if (h > 0)
            return $"{ h}H" + min;
        return  min;
    }

   
    public static void EnsureTransformScale(this Transform root)
    {
        // Declared null first so the lambda can call itself; it resets children before their
        // parent, and root's own scale is left as is because only its children are visited.
        Action<Transform> ensureTransScale = null;
        ensureTransScale = (t) =>
        {
            if(t!=null)
            {
                if (t.childCount > 0)
                {
                    foreach (Transform tchild in t)
                    {
                        ensureTransScale(tchild);
                    }
                }
                t.localScale = Vector3.one;
            }         
        };
        foreach (Transform tMain in root)
        {
            ensureTransScale(tMain);
        }
       
    }

    public static void Begin()
    {
        startTime = DateTime.Now;   
    }
    public static void Finished(string tskName="测试")
    {
        var ts =  DateTime.Now- startTime;

        EvravelDebug.LogError($"{tskName}耗时:{ts.TotalMilliseconds} ms");
    }
    public static O Test<T,O>(TestableMethodF<T, O> method,T arg,string testName = "")
    {
        if(string.IsNullOrEmpty(testName))
        {
            testName = method.Method?.Name + " -> (" + typeof(T).Name + ")";
        }
        // Stays default(O) if the call throws, since Watch catches and logs the exception instead
        // of rethrowing it.
        O res = default(O);
        Test(new TestableMethod(() => res = method(arg)),testName);
        return res;
    }
    public static O Test<O>(TestableMethodF<O> method,  string testName = "")
    {
        if (string.IsNullOrEmpty(testName))
        {
            testName = method.Method?.Name + ")";
        }
        O res = default(O);
        Test(new TestableMethod(() => res = method()), testName);
        return res;
    }
    public static void Test<T>(TestableMethod<T> method,T arg, string testName = "")
    {
        if (string.IsNullOrEmpty(testName))
        {
            testName = method.Method?.Name + " -> (" + typeof(T).Name + ")";
        }
        Test(() => method.Invoke(arg) ,testName);
    }
    public static void Test(TestableMethod method,string testName="")
    {
        MixHashUtil.Watch(method, testName);
    }
}
