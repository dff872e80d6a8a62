/*
 * Application-wide static helpers in nested classes. Data holds only obsolete getters that log an
 * error and return nothing. Environment builds paths under a folder in the user's application
 * data, and Converter writes hash bytes as hex. Program turns a UI scale ratio into one of the
 * AppUiScale levels and applies it. Program.UIScale is shared state: UpdateResolution and
 * SetUIScaleLevel write it, then onSetUIScale passes it on, multiplied by the working area's own
 * scale.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class Global
{
    /// <summary>
    /// Every getter here logs an error and returns null or default; DefaultFont is a plain static
    /// field that nothing in this class assigns.
    /// </summary>
    [Obsolete("不在使用此方法去加载资源.可以试试ResMgr.Data")]
    public static class Data
    {
        //公共的缺省字体
        public static TMPro.TMP_FontAsset DefaultFont;
        public static T Get<T>(string name)
        {
            EvravelDebug.LogError("请勿使用此方法加载内容");
            return default(T);
        }

        public static UnityEngine.Object GetNamedTexture(string name)
        {
            EvravelDebug.LogError("请勿使用此方法加载内容");
            return null;
        }
        public static T GetNamedAssets<T>(string name) where T : UnityEngine.Object
        {
            EvravelDebug.LogError("请勿使用此方法加载内容");
            return default(T);
        }


        internal static Sprite GetSpriteByName(string v)
        {
            EvravelDebug.LogError("请勿使用此方法加载内容");
            return null;
        }
    }

    public static class Environment
    {
        private static string programName = "com.obmezo.peldarel";

        /// <summary>
        /// Computed once at type initialization; the folder itself is created only when
        /// GetTempFolder runs.
        /// </summary>
        static readonly string tempFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), programName);

        public static string GetTempCacheFolder()
        {
            // The cache folder goes through Storage.EnsureFolder on each call before its path is
            // returned.
            var folderPath = Path.Combine(GetTempFolder(), "cache");
            Storage.EnsureFolder(folderPath);
            return folderPath;
        }
        public static string GetTempFolder()
        {
            if (!Directory.Exists(tempFolder))
                Directory.CreateDirectory(tempFolder);
            return tempFolder;
        }



        public static string GetDownloadedFullName(string shortName)
        {
            // Shards by the first two characters, e.g. "ab12" goes to Download/ab/ab12; a name
            // shorter than two characters throws, and no folder is created here.
            string childFolder = shortName.Substring(0, 2);
            return Path.Combine(tempFolder, "Download", childFolder, shortName);
        }

        public static string GetSaveName(string source = "")
        {
            // Without a source the current tick count is hashed, so calls made at different ticks
            // get different names.
            if (string.IsNullOrEmpty(source))
                source = DateTime.Now.Ticks + "";

            MD5 md = MD5.Create();
            byte[] nmd5 = Encoding.UTF8.GetBytes(source);
            string name = Converter.HashBytesToString(md.ComputeHash(nmd5));
            string childFolder = name.Substring(0, 2); //只保留标识,前两位.
            return Path.Combine(tempFolder, "Download", childFolder, name);

        }

        /// <summary>
        /// 实际路径为 /Download/Raw/$MD5
        /// </summary>
        /// <param name="identitySource"></param>
        /// <returns></returns>
        public static string GetSaveNameCurrDir(string identitySource)
        {
            // Unlike GetSaveName, the result is relative, is not rooted in tempFolder and has no
            // two-character shard; empty input gives an empty string.
            if (string.IsNullOrEmpty(identitySource))
                return string.Empty;
            MD5 md = MD5.Create();
            byte[] nmd5 = Encoding.UTF8.GetBytes(identitySource);
            var name = Converter.HashBytesToString(md.ComputeHash(nmd5));
            return $"Download/Raw/{name}";
        }

        internal static void CheckFolderFor(string fileName)
        {

            // Creates the file's parent directory if needed; any exception, including one for an
            // invalid path, is swallowed, so callers get no signal.
            try
            {
                var file = new FileInfo(fileName);
                if (!file.Directory.Exists)
                {
                    file.Directory.Create();
                }
            }
            catch
            {
            }
        }
    }

    public static class Converter
    {

        public static string HashBytesToString(byte[] bs)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < bs.Length; i++)
            {
                // Each byte is written in lowercase hex without zero padding, so 0x0A becomes "a"
                // and a 16-byte MD5 yields between 16 and 32 characters.
                sb.Append(bs[i].ToString("x"));
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Each value is its scale in percent, so X125_CENT is 125.
    /// </summary>
    public enum AppUiScale
    {
        X75_CENT = 75,
        X100_CENT = 100,
        X125_CENT = 125,
        X150_CENT = 150,
        X175_CENT = 175,
        X200_CENT = 200,
        X225_CENT = 225,
        X250_CENT = 250,
    }

    /// <summary>
    /// Each value is the width of the named resolution.
    /// </summary>
    public enum AppResolution
    {
        _1366x768 = 1366,
        _1920x1080 = 1920,
        _2560x1440 = 2560,
        _3840x2160 = 3840,
    }

    public static class Program
    {
        internal static void AdaptResolutionScale()
        {
            AdaptResolutionScale(NewWin32Api.currentWorkingArea);
        }
        private static void onSetUIScale()
        {
            // The scale sent on is the app level times the working area's scale, e.g. 1.25 × 1.5 =
            // 1.875.
            PeldaRel.AM3D.program.UpdateUIScale(UIScale * (float)NewWin32Api.currentWorkingArea.UIScale);
        }

        internal static void AdaptResolutionScale(DisplayRectangle displayRectangle)
        {
            // Snaps the current UIScale to a level and reapplies it, which also triggers
            // onSetUIScale.
            SetUIScaleLevel(ReadUIScale());
        }

        private static float ConvertScale(AppUiScale scale)
        {
            return 1 + ((int)(scale)) * 0.25f;
        }
        private static AppUiScale ReadUIScale()
        {
            // Rounds up to the next level: 1.1 gives X125_CENT, values at or below 0.75 give
            // X75_CENT, and anything above 2.5 falls back to X100_CENT.
            if (UIScale <= 0.75f)
            {
                return AppUiScale.X75_CENT;
            }
            else if (UIScale <= 1)
            {
                return AppUiScale.X100_CENT;
            }
            else if (UIScale <= 1.25f)
            {
                return AppUiScale.X125_CENT;
            }
            else if (UIScale <= 1.50f)
            {
                return AppUiScale.X150_CENT;
            }
            else if (UIScale <= 1.75f)
            {
                return AppUiScale.X175_CENT;
            }
            else if (UIScale <= 2f)
            {
                return AppUiScale.X200_CENT;
            }
            else if (UIScale <= 2.25f)
            {
                return AppUiScale.X225_CENT;
            }
            else if (UIScale <= 2.50f)
            {
                return AppUiScale.X250_CENT;
            }
            else
            {
                return AppUiScale.X100_CENT;
            }
        }

        internal static void UpdateResolution(float ratio, Vector2Int size)
        {
            // After clamping, UIScale may hold an in-between value such as 1.1, which a later
            // AdaptResolutionScale snaps up to 1.25.
            ratio = Mathf.Clamp(ratio, 0.75f, 2.5f);
            UIScale = ratio;
            var wmd = PeldaRel.AM3D.program.WmdMgr;
            // The window size loses 40 pixels of height and is centred in maxSize with integer
            // halving; size (1920, 1080) with maxSize (1920, 1080) gives size (1920, 1040) at
            // localtion (0, 20).
            var ns = size - Vector2Int.up * 40;
            wmd.localtion = ( wmd.maxSize - ns) * 1 / 2; ;
            wmd.size = ns;


            EvravelDebug.Log($"分辨率：{wmd.size}\t比例：{ratio}");
            onSetUIScale();
        }

        /// <summary>
        /// Shared by every Program method; it starts at 1 and is written here by UpdateResolution
        /// and SetUIScaleLevel.
        /// </summary>
        public static float UIScale = 1;
        internal static void SetUIScaleLevel(AppUiScale uiScale)
        {

            switch (uiScale)
            {
                case AppUiScale.X75_CENT:
                    UIScale = 0.75f;
                    break;
                case AppUiScale.X100_CENT:
                    UIScale = 1f;
                    break;
                case AppUiScale.X125_CENT:
                    UIScale = 1.25f;
                    break;
                case AppUiScale.X150_CENT:
                    UIScale = 1.5f;
                    break;
                case AppUiScale.X175_CENT:
                    UIScale = 1.75f;
                    break;
                case AppUiScale.X200_CENT:
                    UIScale = 2f;
                    break;
                case AppUiScale.X225_CENT:
                    UIScale = 2.25f;
                    break;
                case AppUiScale.X250_CENT:
                    UIScale = 2.50f;
                    break;
                default:
                    // Any value outside the defined levels resets the scale to 1.
                    UIScale = 1;
                    break;
            }
            onSetUIScale();
        }

        private static AppUiScale displayToScledRect(DisplayRectangle rect)
        {
            switch ((int)(rect.UIScale * 100))
            {
                case 100:
                    return AppUiScale.X100_CENT;

                case 75:
                    return AppUiScale.X75_CENT;

                case 125:
                    return AppUiScale.X125_CENT;
                case 150:
                    return AppUiScale.X150_CENT;
                case 175:
                    return AppUiScale.X175_CENT;
                case 200:
                    return AppUiScale.X200_CENT;
                case 225:
                    return AppUiScale.X225_CENT;
                default:
                    return AppUiScale.X100_CENT;
            }
        }
    }
}
