/*
 * Extension helpers shared across the program: rich-text tags, "(x, y)" vector parsing, measuring
 * and truncating UI Text, applying shader style data to materials, HDR and hex or packed-int
 * colors, time formatting, JSON and YAML conversion, codec-to-AudioType mapping, vector ratios and
 * recursive directory listing. A few of them chain together. The YAML helpers share two lazily
 * created fields. ComputeAudioType opens a file with MediaInfo and passes its codec through
 * GetAudioType to GetAudioTypeFromCodecString.
 */
using LitJson;
using MediaInfoLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using PeldaRel;
using PeldaRel.Common;
using PeldaRel.ExAssets;
using TMPro;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

public static class VisionHelper
{
    public static Color ParseToColor(this string cstr)
    {
        return default;
    }

    /// <summary>
    /// Uses only yaw (euler y) and pitch (euler x), so roll has no effect; a rotation with y = 90°
    /// and x = 0° gives (1, 0, 0).
    /// </summary>
    public static Vector3 QuaternionToDirection(this Quaternion rotation)
    {
        var eulerAngles = rotation.eulerAngles;
        float angleY = eulerAngles.y * Mathf.Deg2Rad;
        float angleX = eulerAngles.x * Mathf.Deg2Rad;

        float x = Mathf.Sin(angleY) * Mathf.Cos(angleX);
        float y = Mathf.Sin(angleX);
        float z = Mathf.Cos(angleY) * Mathf.Cos(angleX);

        var direction = new Vector3(x, y, z).normalized;
        return direction;
    }

    /// <summary>
    /// Wraps the string in an opening and closing rich-text tag, e.g. "hi".u_st("b") gives
    /// "&lt;b&gt;hi&lt;/b&gt;"; blank or whitespace input gives "" instead of empty tags.
    /// </summary>
    public static string u_st(this string str, string tag)
    {
        if (string.IsNullOrWhiteSpace(str)) return "";
        return "<"+tag+">" + str + "</"+tag+">";
    }
    public static string u_size(this string str, int size)
    {
        if (string.IsNullOrWhiteSpace(str)) return "";
        return string.Format("<size={0}>{1}</size>",size,str);
    }
    public static string u_color(this string str, Color color)
    {
        // The hex string has six digits and no alpha, so the color's alpha is not carried into the
        // tag.
        string rgbColorString = "#" + color.GetRGBHexString();
        return u_color(str, rgbColorString);
    }
    public static string u_color(this string str, string color)
    {
        if (string.IsNullOrWhiteSpace(str)) return "";
        return "<color="+color+">" + str + "</color>";
    }

    public static Vector4 ParseToVector4(this string cstr)
    {
        return default;
    }
    public static Spline ParseToSpline(this string cstr)
    {
        return default;
    }
    public static Texture ParseToTexture(this string cstr)
    {
        return default;
    }

    /// <summary>
    /// Created by ToYaml and YamlToObject on first use and reused by every later call.
    /// </summary>
    private static YamlDotNet.Serialization.Serializer serializer;
    private static YamlDotNet.Serialization.Deserializer deserializer;

    /// <summary>
    /// A path counts as rotation-only when it has two keys at the same position, or a single key
    /// whose time is past 0.2; null keys, no keys or more than two keys give false.
    /// </summary>
    public static bool IsRotatePath(this CharacterMotivate path)
    {
        if (path == null || path.Keys == null)
        {
            return false;
        }
        var points = path.Keys;
        if (path.Keys.Count > 2 || points.Count==0)
        {
            return false;
        }
        else if(points.Count == 2)
        {
            return points[0].position == points[1].position;
        }
        else if (points[points.Count-1].time > 0.2f)
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// Expects a parenthesized, comma-separated form such as "(1.5, 2)", parsed with the invariant
    /// culture so '.' is always the decimal point. Parts beyond the second are ignored. The return
    /// value only reflects the parentheses check: a non-numeric part or a missing second part
    /// throws instead of returning false.
    /// </summary>
    public static bool TryParseToVector2(this string value, out Vector2 vector)
    {
        vector = new Vector2();
        if (value.StartsWith("(") && value.EndsWith(")"))
        {
            string[] parts = value.Substring(1, value.Length - 2).Split(',');
            float x = float.Parse(parts[0].Trim(), System.Globalization.CultureInfo.InvariantCulture);
            float y = float.Parse(parts[1].Trim(), System.Globalization.CultureInfo.InvariantCulture);
            vector = new Vector2(x, y);
            return true;
        }

        return false;
    }
    /// <summary>
    /// Same format and same behaviour as TryParseToVector2, with three parts; anything after the
    /// third is ignored.
    /// </summary>
    public static bool TryParseToVector3(this string value, out Vector3 vector)
    {
        vector = new Vector3();
        if (value.StartsWith("(") && value.EndsWith(")"))
        {
            string[] parts = value.Substring(1, value.Length - 2).Split(',');
            float x = float.Parse(parts[0].Trim(), System.Globalization.CultureInfo.InvariantCulture);
            float y = float.Parse(parts[1].Trim(), System.Globalization.CultureInfo.InvariantCulture);
            float z = float.Parse(parts[2].Trim(), System.Globalization.CultureInfo.InvariantCulture);
            vector = new Vector3(x, y, z);
            return true;
        }

        return false;
    }
    public static Vector2 ParseToVector2(this string value)
    {
        if(TryParseToVector2(value,out var result))
        {
            return result;
        }
        throw new Exception(string.Format("Can not parse {0} to Vector2", value));
    }
    public static Vector3 ParseToVector3(this string value)
    {
        if (TryParseToVector3(value, out var result))
        {
            return result;
        }
        throw new Exception(string.Format("Can not parse {0} to Vector3", value));
    }
    /// <summary>
    /// Width and height are the preferred size of content laid out with this Text's current
    /// settings and rect size, and stay 0 if generation throws. The result only says whether
    /// content was non-blank, not whether measuring worked.
    /// </summary>
    public static bool MesureString(this Text text, string content, out float width, out float height)
    {
        bool succeed = !string.IsNullOrWhiteSpace(content);
        width = height = 0;
        try
        {
            TextGenerationSettings tgs = text.GetGenerationSettings(text.rectTransform.rect.size);
            TextGenerator generator = new TextGenerator();
            width = generator.GetPreferredWidth(content, tgs);
            height = generator.GetPreferredHeight(content, tgs);
        }
        catch
        {
        }
        return succeed;
    }
    /// <summary>
    /// If the whole text fits the rect width it is shown unchanged. Otherwise characters are
    /// dropped from the end one at a time, and each candidate is measured with "..." appended until
    /// it fits or runs out, so a very narrow rect ends with just "...".
    /// </summary>
    public static void SetTextEllipsis(this Text uiText, string text)
    {
        string showText = "...";

        uiText.text = text;
        float width = uiText.rectTransform.rect.width;

        var textGenerationSettings = uiText.GetGenerationSettings(uiText.rectTransform.rect.size);
        TextGenerator textGenerator = new TextGenerator();
        float textWidth = textGenerator.GetPreferredWidth(text, textGenerationSettings);
        if (textWidth > width)
        {
            while (text.Length > 0 && textWidth > width)
            {
                text = text.Substring(0, text.Length - 1);
                textWidth = textGenerator.GetPreferredWidth(text + showText, textGenerationSettings);
            }
            text = text.Substring(0, text.Length) + showText;
            uiText.text = text;
        }
    }
    public static void LoadMaterialPreset(this TMP_Text txt, VisionTextStyleData dat)
    { 
        // The atlas textures are captured before the material change and written back afterwards.
        // The first one becomes both the font's atlas and its material's main texture, and the
        // font is then reassigned to the text.
        var font = txt.font;
        var atlasTextures = font.atlasTextures;
        LoadMaterialPreset(txt.fontMaterial, dat);

        font.atlasTextures = atlasTextures;
        ((TMP_Asset)font).material.mainTexture =  font.atlas = atlasTextures[0];
        txt.font = font;
    }
    public static void LoadMaterialPreset(this Material mat, VisionTextStyleData dat)
    {
        // Runs two passes over the fields: the first builds the keyword list from the Keyword
        // fields alone and replaces the material's keywords with it, and the second sets every
        // other property.
        mat.shader = Shader.Find(dat.Shader);

        var keywords = new List<string>();
        foreach (var name in dat.Fields)
        {
            if (name.Type == ShaderPropertyType.Keyword)
            {
                keywords.Add(name.FieldName);
            }
        }
        mat.shaderKeywords = keywords.ToArray();
         

        foreach (var name in dat.Fields)
        {
            // Keyword entries were already handled in the first pass and are skipped here; any
            // type without a case falls through to the warning after the switch.
            switch (name.Type)
            {
                case ShaderPropertyType.Keyword:
                    continue;
                case ShaderPropertyType.Unknow:
                    Debug.LogWarning("Unknow Property Founded.");
                    continue;
                case ShaderPropertyType.Float:
                    mat.SetFloat(name.FieldName, (float)name.Value);
                    continue;
                case ShaderPropertyType.Texture:
                    mat.SetTexture(name.FieldName, GetTextureByTexid((string)name.Value));
                    continue;
                case ShaderPropertyType.Color:
                    mat.SetColor(name.FieldName, (Color)name.Value);
                    continue;
            }
            Debug.LogWarning("Unknow Property Founded.");
        }
    }
    static Texture GetTextureByTexid(string value)
    { 
        return default;
    }

    /// <summary>
    /// Splits an HDR color into a displayable base color and an exposure in stops. Colors whose
    /// brightest channel times 255 does not exceed 255 come back unchanged with intensity 0.
    /// Example: (2, 1, 0.5) has max 2, is divided by 2/0.75 to (0.75, 0.375, 0.1875), is cut to
    /// 191/255, 95/255 and 47/255, and intensity = log2(2 / (191/255)) ≈ 1.42. The returned alpha
    /// is 1.
    /// </summary>
    public static Color HDR(this Color color, out float intensity)
    {
        intensity = 0;
        var max = Mathf.Max(color.r,color.g,color.b);
        if (((int)(max * 255)) > 255)
        { 
            var ff = max / 0.75f;
            var re = color / ff;
            var er = ((int)(re.r * 255)) / 255.0f;
            var eg = ((int)(re.g * 255)) / 255.0f;
            var eb = ((int)(re.b * 255)) / 255.0f;
            re = new Color(er, eg, eb);
            // Intensity is measured against the quantized maximum, so passing it to the other HDR
            // overload brings the brightest channel back to the original max.
            ff = max / Mathf.Max(er, eg, eb);
            intensity = Mathf.Log(ff, 2);
            return re;
        }

        return color;
    }
    /// <summary>
    /// Makes the render texture the active target so ReadPixels can copy it into a new RGB24
    /// texture, which drops alpha, and then restores the previously active target. The caller owns
    /// the new Texture2D.
    /// </summary>
    public static Texture2D toTexture2D(this RenderTexture rTex)
    {
        if (rTex == null) return null;

        Texture2D tex = new Texture2D(rTex.width, rTex.height, TextureFormat.RGB24, false);
        RenderTexture currentRT = RenderTexture.active;
        RenderTexture.active = rTex;
        tex.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
        tex.Apply();
        RenderTexture.active = currentRT;
        return tex;
    }
    /// <summary>
    /// Reverses the out overload: multiplies every channel by 2^intensity (intensity clamped to
    /// ±1024) and sets alpha to 1, so intensity 1 doubles each channel.
    /// </summary>
    public static Color HDR(this Color rgb, float intensity)
    {
        intensity = Mathf.Clamp(intensity, -1024, 1024);
        float a = Mathf.Pow(2, intensity);
        Color finalRGB = rgb * a;
        finalRGB.a = 1;
        return finalRGB;
    }
    /// <summary>
    /// Duration is end minus start; any exception while reading them gives 0.
    /// </summary>
    public static float GetDuration(this ClipRange clip)
    {
        try
        {
            return clip.end - clip.start;
        }
        catch
        {

        }
        return 0;
    }
    /// <summary>
    /// Centre of the rect, i.e. GetPosition with pv (0.5, 0.5).
    /// </summary>
    public static Vector2 GetPosition55(this RectTransform rect)
    {
        return rect.GetPosition(Vector2.one * 0.5f);
    }
    /// <summary>
    /// Lower-left corner, i.e. GetPosition with pv (0, 0).
    /// </summary>
    public static Vector2 GetPosition00(this RectTransform rect)
    {
        var s = rect.rect.size;
        return rect.anchoredPosition - rect.pivot * s;
    }
    /// <summary>
    /// anchoredPosition marks the pivot, so subtracting pivot*size reaches the lower-left corner
    /// and adding pv*size moves to the normalized point pv. Example: size (100, 50), pivot (0.5,
    /// 0.5), anchoredPosition (0, 0) and pv (1, 1) give (50, 25).
    /// </summary>
    public static Vector2 GetPosition(this RectTransform rect, Vector2 pv)
    {
        var s = rect.rect.size;
        return rect.anchoredPosition - rect.pivot * s + pv * s;
    }
    public static string TimeSpanToTimeString(this float secs)
    {
        // Seconds become ticks at 10,000,000 per second, and anything below 100 ns is truncated.
        return (new System.TimeSpan((long)(secs * 10000000))).TimeSpanToTimeString();
    }
    public static string TimeSpanToTimeString(this System.TimeSpan ds)
    {
        // Days are not shown, and hours and minutes appear only when non-zero, with nothing
        // padded: 3725.5 seconds gives "1:2:5.500", and one hour plus 5.5 seconds gives "1:5.500".
        int hours = ds.Hours;
        int minutes = ds.Minutes;
        int seconds = ds.Seconds;
        int milliseconds = ds.Milliseconds;

        StringBuilder sb = new StringBuilder();

        if (hours > 0)
            sb.Append($"{hours}:");
        if (minutes > 0)
            sb.Append($"{minutes}:");

        sb.Append($"{seconds}.{milliseconds}");

        return sb.ToString();
    }
    public static int CurrentFPS { 
        // Instant rate from the last frame's deltaTime, truncated; deltaTime 0.016 gives 62.
        get { return (int)(1 / Time.deltaTime); } 
    } 
    public static bool IsJson(this string str)
    {
        if (string.IsNullOrWhiteSpace(str)) return false;
        // Only the first and last characters are checked and the content is not parsed; leading or
        // trailing whitespace makes it return false.
        return (str.StartsWith("{") && str.EndsWith("}")) || (str.StartsWith("[") && str.EndsWith("]"));
    }
    public static string Ellipsis(this string ori, int length)
    {
        if (string.IsNullOrEmpty(ori)) return "";
        // Strings longer than length keep their first length-3 characters plus "...", so the
        // result is exactly length long; ("abcdefgh", 6) gives "abc...".
        if (ori.Length > length)
        {
            ori = ori.Remove(length - 3);
            return ori + "...";
        }
        return ori;
    }

    public static string toPlain(this string ori)
    {
        try
        {
            // Removes every occurrence of the document root's full path from ori's full path, so
            // results are relative to Storage.DocumentRoot; any exception returns ori unchanged.
            string currentDirectory = new DirectoryInfo(Storage.DocumentRoot).FullName;
            var fullPath = new FileInfo(ori).FullName;
            return System.Text.RegularExpressions.Regex.Replace(fullPath, System.Text.RegularExpressions.Regex.Escape(currentDirectory), string.Empty);
        }
        catch
        {
            return ori;
        }
    }

    /// <summary>
    /// 设置RectTransform到目标RectTransform附近（右侧，间距pixOffset）
    /// 保持两者所在同一个Canvas下的效果
    /// </summary>
    internal static void SetNearBy(this RectTransform owner, RectTransform target, float pixOffset = 5)
    {
        // Both rectangles must sit under a Canvas; if either has none, nothing moves.
        var tgc = target.GetComponentInParent<Canvas>();
        if (!tgc) return;
        var myc = owner.GetComponentInParent<Canvas>();
        if (!myc) return;

        // The target's offset from its own canvas origin is reapplied from the owner's canvas
        // origin and then shifted right by half of both widths plus pixOffset, so the facing edges
        // end up pixOffset apart.
        var offsetInTagetCanvas = (Vector2)(target.position - tgc.transform.position);
        owner.position = myc.transform.position + (Vector3)(offsetInTagetCanvas)
            + Vector3.right * (((owner.rect.width + target.rect.width) / 2f + pixOffset));
    }

    public static void AlwaysSetLastSibling(this Transform transform)
    {
        transform.gameObject.RawComponent<TransformSetAsLastSibling>();
    }
    public static void RectTransformAutoSync(this RectTransform rect, RectTransform target)
    {
        rect.gameObject.RawComponent<TransformAutoSync>().target = target;
    }

    public static Color From0xX2Color(int r, int g, int b)
    {
        float err = 0;
        // Maps 0–255 channel values to the 0–1 range with alpha 1.
        return new Color(r / 255f + err, g / 255f + err, b / 255f + err, 1);
    }
    public static Color ToColor(this int cc)
    {
        // Reads a packed 0xRRGGBB integer one byte per channel; 0xFF8000 gives r 255, g 128, b 0.
        int size = 256;
        int b = cc % size;
        int g = cc / size % size;
        return From0xX2Color(cc / (size * size), g, b);
    }

    public static Vector2 ZoomFromScreenResolution(this Canvas canvas, Vector2 input)
    {
        // Rescales a screen-pixel position into the canvas's sizeDelta units on each axis; on a
        // 1920-wide screen with a 960-wide canvas, x 1000 becomes 500.
        Vector2 transSize = (canvas.transform as RectTransform).sizeDelta;
        float w = Screen.width;
        float h = Screen.height;
        input.x = (input.x / w * transSize.x);
        input.y = (input.y / h * transSize.y);
        return input;
    }


    public static void Append<Tk,Tv>(this Dictionary<Tk,Tv>dict,Tk key,Tv value)
    {
        // Inserts the key or overwrites its value; a null dictionary is ignored.
        if (dict == null) return;

        if (dict.ContainsKey(key) == false)
        {
            dict.Add(key, default(Tv));
        }
        dict[key] = value;
    }
    public static string Between(this string str, string firstString, string lastString)
    {
        try
        {
            // Returns the text from the end of the first firstString up to the next lastString,
            // e.g. "a[b]c".Between("[", "]") gives "b". If lastString is not found, the negative
            // length throws and the result is empty. If firstString is missing, the search starts
            // at index firstString.Length - 1.
            int pos1 = str.IndexOf(firstString) + firstString.Length;
            int pos2 = str.Substring(pos1).IndexOf(lastString);
            return str.Substring(pos1, pos2);
        }
        catch
        {
            return string.Empty;
        }
    }
    public static T ToObjectReadFromFile<T>(this string fileName)
    {
        try
        {
            // Gives default(T) when the file is missing, and also when reading or parsing fails,
            // in which case the exception message is logged.
            if (File.Exists(fileName))
            {
                return File.ReadAllText(fileName).ToObject<T>();
            }
        }
        catch (Exception ex)
        {
            EvravelDebug.LogError(ex.Message);
        }
        return default;
    }
    public static string ToJson(this object obj,bool isPretty = false)
    {
        if (isPretty)
        {
            return LitJson.PrettyJsonMapper.ToPrettyJson(obj);
        }
        else
        {
            return LitJson.JsonMapper.ToJson(obj);
        }
    }
    public static string GetExtension(this AudioType type)
    {
        // Returns the extension without a dot; any type not listed gives "audio".
        switch (type)
        {
            case AudioType.AIFF:
                return "aiff";
            case AudioType.MPEG:
                return "mp3";
            case AudioType.OGGVORBIS:
                return "ogg";
            case AudioType.WAV:
                return "wav";
            case AudioType.AUDIOQUEUE:
                return "aac";
        }
        return "audio";
    }
    public static AudioType GetAudioTypeFromCodecString(this string codec)
    {
        AudioType _type = AudioType.UNKNOWN;
        if (string.IsNullOrEmpty(codec)) return _type;
        // First tries the codec as an AudioType name, which also accepts a numeric string as the
        // matching enum value, and then falls back to known codec names in lower case. An
        // unrecognised name is logged, and _type stays at the enum default that the failed
        // TryParse leaves.
        if (Enum.TryParse(codec, out _type))
        {
            return _type;
        }
        else
        {
            codec = codec.ToLower();
            switch (codec)
            {
                case "acc":
                    _type = AudioType.ACC;
                    break;
                case "aiff":
                case "aif":
                case "aifc":
                    _type = AudioType.AIFF;
                    break;
                case "it":
                    _type = AudioType.IT;
                    break;
                case "mp2":
                case "mp3":
                case "mpeg audio":
                    _type = AudioType.MPEG;
                    break;
                case "ogg":
                    _type = AudioType.OGGVORBIS;
                    break;
                case "s3m":
                    _type = AudioType.S3M;
                    break;
                case "wav":
                case "pcm":
                    _type = AudioType.WAV;
                    break;
                case "xm":
                    _type = AudioType.XM;
                    break;
                case "xma":
                    _type = AudioType.XMA;
                    break;
                case "vag":
                    _type = AudioType.VAG;
                    break;
                case "aac":
                case "alac":
                    _type = AudioType.AUDIOQUEUE;
                    break;
                default:
                    EvravelDebug.LogError("Unknow Audio Format: " + codec);
                    break;
            }
        }
        return _type;
    }
    public static AudioType GetAudioType(this AudioInfo info)
    {
        // A null info passes a null codec, which returns UNKNOWN straight away.
        return GetAudioTypeFromCodecString(info?.Codec);
    }

    public static float GetNumber(this JsonData dat)
    {
        // Int, double and long JSON numbers are all returned as float, so large longs and precise
        // doubles lose digits; any other kind of value gives 0.
        if (dat.IsInt)
        {
            return (int)dat;
        }
        else if (dat.IsDouble)
        {
            return (float)(double)dat;
        }
        else if (dat.IsLong)
        {
            return (long)dat;
        }
        return 0;
    }
    internal static string GetRGBHexString(this Color color)
    {
        // Gives six uppercase hex digits, two per channel, with no alpha; (1, 0.5, 0) gives
        // "FF7F00".
        string r = GetRGBHexString(color.r);
        string g = GetRGBHexString(color.g);
        string b = GetRGBHexString(color.b);

        return r + g + b;
    }
    private static string GetRGBHexString(float value)
    {
        // Channels are truncated rather than rounded, and values above 1 give more than two
        // digits, e.g. 2.0 gives "1FE".
        int byteValue = (int)(value * 255.0f);
        return (byteValue <= 15) ? "0" + byteValue.ToString("X") : byteValue.ToString("X");
    }






    public static string ToYaml(this object obj)
    {
        if (serializer == null)
            serializer = new YamlDotNet.Serialization.Serializer();

        return serializer.Serialize(obj);
    }
    public static T YamlToObject<T>(this string yaml)
    {
        if (deserializer == null)
            deserializer = new YamlDotNet.Serialization.Deserializer();

        return deserializer.Deserialize<T>(yaml);
    }
    public static T JsonToObject<T>(this string json)
    {
        return JsonMapper.ToObject<T>(json);
    }
    public static AudioType ComputeAudioType(string file)
    {
        try
        {
            // Any failure while opening the file or reading its info gives UNKNOWN.
            MediaInfo mediaInfo = new MediaInfo();
            mediaInfo.Open(file);
            return new AudioInfo(mediaInfo).GetAudioType();
        }
        catch
        {

        };
        return AudioType.UNKNOWN;

    }
    public static T ToObject<T>(this string json)
    {
        return LitJson.JsonMapper.ToObject<T>(json);
    }
    public static JsonData ToObject(this string json)
    {
        return LitJson.JsonMapper.ToObject(json);
    }

    public static float RatioOf(this Vector2 vector,Vector2 direction)
    {
        // Returns the projection of vector onto direction as a multiple of direction, i.e. dot(v,
        // d)/|d|²; (2, 0) against (4, 0) gives 0.5.
        return vector.Indirection(direction) / direction.magnitude;
    }
    public static float Indirection(this Vector2 vector, Vector2 direction)
    {
        return Vector2.Dot(vector, direction.normalized);
    }
    /// <summary>
    /// Returns the signed per-axis ratio vector/direction with the smaller magnitude, skipping an
    /// axis where direction is 0, and gives 0 for a zero direction. For vector (100, 50) and
    /// direction (4, 1) the ratios are 25 and 50, so the result is 25.
    /// </summary>
    public static float GetMiniSizeRatio(this Vector2 vector,Vector2 direction)
    {
        if (direction.Equals(Vector2.zero))
            return 0;

        if (direction.x == 0)
        {
            return vector.y / direction.y;
        }
        if (direction.y == 0)
        {
            return vector.x / direction.x;
        }
        if (Mathf.Abs(vector.x / direction.x) < Mathf.Abs(vector.y/direction.y))
        {
            return vector.x / direction.x;
        }
        else
        {
            return vector.y / direction.y;
        }
    }
    public static Vector2 Multiple(this Vector2 l, float r, float s)
    {
        return new Vector2(l.x * r, l.y * s);
    }
    public static Vector2 Multiple(this Vector2 l, Vector2 r)
    {
        return new Vector2(l.x * r.x, l.y * r.y);
    }
    public static Vector3 Multiple(this Vector3 left, Vector3 right)
    {
        return new Vector3(left.x * right.x, left.y * right.y, left.z * right.z);
    }
    public static float GetMiniSizeRatio(this Vector3 vector, Vector3 direction)
    {
        // When direction.x is 0 the y and z axes are compared through the 2D overload; in every
        // other case only x and y are used and z is ignored.
        if (direction.Equals(Vector3.zero))
            return 0;

        if (direction.x == 0)
        {
            return GetMiniSizeRatio(new Vector2(vector.y, vector.z), new Vector2(direction.y, direction.z));
        }
        if (direction.y == 0)
        {
            return vector.x / direction.x;
        }
        if (Mathf.Abs(vector.x / direction.x) < Mathf.Abs(vector.y / direction.y))
        {
            return vector.x / direction.x;
        }
        else
        {
            return vector.y / direction.y;
        }
    }
    public static List<FileInfo> GetAllFileInfo(this DirectoryInfo dirRoot)
    {
        List<FileInfo> result = new List<FileInfo>();
        // Depth-first: the files of every subdirectory are listed before the root's own files.
        var dirs = dirRoot.GetDirectories();
        for (int i = 0; i < dirs.Length; i++)
        {
            result.AddRange(dirs[i].GetAllFileInfo());
        }
        result.AddRange(dirRoot.GetFiles());
        return result;
    }
    public static List<DirectoryInfo> GetAllDirectoryInfo(this DirectoryInfo directoryRoot)
    {
        List<DirectoryInfo> result = new List<DirectoryInfo>();
        // The descendants of each subdirectory are added before the subdirectories themselves.
        var dirs = directoryRoot.GetDirectories();
        for (int i = 0; i < dirs.Length; i++)
        {
            result.AddRange(dirs[i].GetAllDirectoryInfo());
        }
        result.AddRange(dirs);
        return result;
    }
    public static string RemoveExtension(this string str)
    {
        try
        {
            // Cuts from the last dot only, so "a.tar.gz" becomes "a.tar"; a string without an
            // extension, or one that makes Path throw, is returned as is.
            if (Path.HasExtension(str))
                return str.Remove(str.LastIndexOf('.'));
            else
                return str;
        }
        catch
        {
            return str;
        }
    }
}
