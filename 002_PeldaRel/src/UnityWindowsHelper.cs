/*
 * Wraps a given Process in a new ProcessWatch.
 */
using System.Diagnostics;
using UnityEngine;
using YamlDotNet.Core;


public static class UnityWindowsHelper
{

    public static ProcessWatch WatchProgreeDebug(Process p)
    {
        return new ProcessWatch(p);
    }

}
