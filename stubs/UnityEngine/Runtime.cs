// Stand-in for Unity's runtime services (UnityEngine.CoreModule): Debug, Application, Time,
// Screen, yield instructions, AsyncOperation and the script attributes. Debug.Log writes to the
// console; time is the wall clock since start, or steps of 1/captureFramerate while that is set.
using System;
using System.Diagnostics;
using System.Linq;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(LogType type, string text, string stack)
        {
            // A log written once the console has closed (a finalizer at exit) is lost.
            try { Console.WriteLine(type == LogType.Log ? text : $"[{type}] {text}"); } catch (NotSupportedException) { }
            Application.RaiseLog(text, stack ?? "", type);
        }
        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null", null);
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null", null);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null", Environment.StackTrace);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception?.ToString() ?? "Null", exception?.StackTrace);
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        /// <summary>Each listener is called on its own; one that throws does not reach the code that logged.</summary>
        internal static void RaiseLog(string text, string stack, LogType type)
        {
            foreach (LogCallback listener in logMessageReceived?.GetInvocationList() ?? new Delegate[0])
            {
                try { listener(text, stack, type); }
                catch (Exception ex) { Console.WriteLine($"[Exception] {ex}"); }
            }
        }

        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        /// <summary>The product's name and version as the player's settings give them.</summary>
        public static string productName { get; set; } = "";
        public static string version { get; set; } = "";
        /// <summary>Opens the address with the system's handler (xdg-open, or the shell).</summary>
        public static void OpenURL(string url)
        {
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Unix) Process.Start("xdg-open", url);
                else Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception ex) { Debug.LogWarning($"OpenURL {url}: {ex.Message}"); }
        }
        public static void Quit() => PlayerLoop.QuitRequested = true;
    }

    public sealed class Time
    {
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        static float s_LastFrame;
        public static float realtimeSinceStartup => (float)s_Clock.Elapsed.TotalSeconds;
        /// <summary>Scaled time: it runs at timeScale from the first frame's wall-clock time.</summary>
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// No cap applies here; Unity clamps to Time.maximumDeltaTime, so after a 2 s stall it
        /// reports about 0.333 s where this reports 2 s, times timeScale.
        /// </summary>
        public static float deltaTime => unscaledDeltaTime * timeScale;
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        /// <summary>When above 0, each frame advances time by 1/captureFramerate whatever the wall clock says.</summary>
        public static int captureFramerate { get; set; }
        internal static void BeginFrame()
        {
            var now = realtimeSinceStartup;
            unscaledDeltaTime = frameCount == 0 ? 0 : captureFramerate > 0 ? 1f / captureFramerate : now - s_LastFrame;
            s_LastFrame = now;
            unscaledTime = now;
            time = frameCount == 0 ? now : time + deltaTime;
            frameCount++;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    /// <summary>The window is 1920x1080 on a display of the same size unless set.</summary>
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; }
        /// <summary>The display's resolution; settable here, since the stand-in has no display.</summary>
        public static Resolution currentResolution { get; set; } = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        /// <summary>
        /// Width and height change at once here; Unity applies a resolution change when the current
        /// frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : System.Collections.IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_End;
        public float waitTime { get; set; }
        /// <summary>
        /// The end is fixed when the object is made, so the wait counts from construction and a
        /// later change to waitTime has no effect; Unity starts counting at the first check and
        /// reads waitTime then.
        /// </summary>
        public WaitForSecondsRealtime(float time) { waitTime = time; m_End = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < m_End;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    /// <summary>An operation that finishes by itself; its owner sets the progress and completes it.</summary>
    public class AsyncOperation : YieldInstruction
    {
        bool m_Done;
        public bool isDone => m_Done;
        public float progress { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;
        public void Complete()
        {
            if (m_Done) return;
            progress = 1f; m_Done = true;
            completed?.Invoke(this);
        }
    }

    /// <summary>Allowed on any member, as in Unity; only fields are read from asset files.</summary>
    public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
        public AddComponentMenu(string menuName, int order) { }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }
    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }
    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute
    {
        public readonly int minLines, maxLines;
        public TextAreaAttribute() : this(3, 3) { }
        public TextAreaAttribute(int minLines, int maxLines) { this.minLines = minLines; this.maxLines = maxLines; }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultExecutionOrder : Attribute
    {
        public int order { get; }
        public DefaultExecutionOrder(int order) { this.order = order; }
    }

    public enum TextAlignment { Left, Center, Right }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException() { }
        public MissingReferenceException(string message) : base(message) { }
    }

    /// <summary>Unity's random numbers, from one System.Random; max is exclusive for ints, inclusive for floats.</summary>
    public static class Random
    {
        static readonly System.Random s_Random = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) { lock (s_Random) return maxExclusive <= minInclusive ? minInclusive : s_Random.Next(minInclusive, maxExclusive); }
        public static float Range(float minInclusive, float maxInclusive) { lock (s_Random) return minInclusive + (float)s_Random.NextDouble() * (maxInclusive - minInclusive); }
    }

    public static class ColorUtility
    {
        /// <summary>Reads #RGB, #RRGGBB, #RGBA, #RRGGBBAA or a colour name.</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = Color.black;
            if (string.IsNullOrEmpty(htmlString)) return false;
            if (htmlString[0] != '#')
            {
                switch (htmlString.ToLowerInvariant())
                {
                    case "red": color = Color.red; return true;
                    case "green": color = new Color(0, 0.5f, 0); return true;
                    case "blue": color = Color.blue; return true;
                    case "white": color = Color.white; return true;
                    case "black": color = Color.black; return true;
                    case "yellow": color = new Color(1, 1, 0); return true;
                    case "cyan": color = Color.cyan; return true;
                    case "magenta": color = Color.magenta; return true;
                    case "grey": case "gray": color = new Color(0.5f, 0.5f, 0.5f); return true;
                    // Any other name fails here, though Unity also knows names such as orange,
                    // purple, navy and teal.
                    default: return false;
                }
            }
            var hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out var v)) return false;
            if (hex.Length == 6) v = (v << 8) | 0xFF;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }
        public static string ToHtmlStringRGB(Color color) { Color32 c = color; return $"{c.r:X2}{c.g:X2}{c.b:X2}"; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
    }

    /// <summary>Immediate-mode GUI: the player sends no OnGUI, and these draw nothing.</summary>
    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void Label(string text, GUIStyle style) { }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public string oldName { get; }
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
    }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Constructor, Inherited = false)]
    public class PreserveAttribute : Attribute { }
}

namespace UnityEngine.TextCore.LowLevel
{
    public enum GlyphRenderMode { SMOOTH_HINTED = 4121, SMOOTH = 4117, RASTER_HINTED = 4122, RASTER = 4118, SDF = 4134, SDF8 = 8230, SDF16 = 16422, SDF32 = 32806, SDFAA_HINTED = 4169, SDFAA = 4165 }
}

namespace UnityEngine.Device
{
    /// <summary>Unity's per-device view of Application; callers only name it.</summary>
    public static class Application { }
}
