using System;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// The program's log: writes to Unity's log, each kind only while its flag is set in Config.
/// A colour (html name or "#RGB"/"#RRGGBB") wraps the message in a rich-text colour tag.
/// Tips, TipsWarning, TipsError and TODO are the Custom kind.
/// </summary>
public static class EvravelDebug
{
    [Flags]
    public enum LogType
    {
        None = 0,
        Custom = 1,
        Error = 2,
        Exception = 4,
        Warning = 8,
        Log = 16,
    }

    public static LogType Config { get; set; } = LogType.Custom | LogType.Error | LogType.Exception | LogType.Warning | LogType.Log;

    static bool Enabled(LogType type) => (Config & type) == type;

    static string Colored(object message, string color)
    {
        string text = message?.ToString() ?? "Null";
        return string.IsNullOrEmpty(color) ? text : $"<color={color}>{text}</color>";
    }

    static string Html(Color c)
    {
        int b(float v) => Mathf.Clamp(Mathf.RoundToInt(v * 255f), 0, 255);
        return $"#{b(c.r):X2}{b(c.g):X2}{b(c.b):X2}";
    }

    public static void Log(object message, string color = null)
    {
        if (Enabled(LogType.Log)) UnityEngine.Debug.Log(Colored(message, color));
    }

    public static void Log(object message, Color color) => Log(message, Html(color));

    public static void LogWarning(object message, string color = null)
    {
        if (Enabled(LogType.Warning)) UnityEngine.Debug.LogWarning(Colored(message, color));
    }

    public static void LogError(object message, string color = null)
    {
        if (Enabled(LogType.Error)) UnityEngine.Debug.LogError(Colored(message, color));
    }

    public static void Exception(Exception e)
    {
        if (Enabled(LogType.Exception)) UnityEngine.Debug.LogException(e);
    }

    public static void Tips(object message, string color = null)
    {
        if (Enabled(LogType.Custom)) UnityEngine.Debug.Log(Colored("[Tips] " + message, color));
    }

    public static void TipsWarning(object message, string color = null)
    {
        if (Enabled(LogType.Custom)) UnityEngine.Debug.LogWarning(Colored("[Tips] " + message, color));
    }

    public static void TipsError(object message, string color = null)
    {
        if (Enabled(LogType.Custom)) UnityEngine.Debug.LogError(Colored("[Tips] " + message, color));
    }

    public static void TODO(object message)
    {
        if (Enabled(LogType.Custom)) UnityEngine.Debug.LogWarning("[TODO] " + message);
    }

    /// <summary>
    /// Reports that the calling member is not implemented; the caller goes on.
    /// </summary>
    public static void NotImplementedException([CallerMemberName] string member = "", [CallerFilePath] string file = "")
    {
        if (Enabled(LogType.Error)) UnityEngine.Debug.LogError($"Not implemented: {System.IO.Path.GetFileNameWithoutExtension(file)}.{member}");
    }
}
