/*
 * Provides a Font extension method, CN_Support, whose result is the constant false.
 */
using UnityEngine;

internal static class Util
{
    public static bool CN_Support(this Font font)
    {
        return false;
    }
}
