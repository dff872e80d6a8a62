/*
 * Checks how the process was launched, then builds the shared program and window objects and shows
 * a centred, borderless 620×362 loading window. Awake runs the launch check first. If the command
 * line lacks -popupwindow, the process schedules a relaunch of itself through cmd.exe with that
 * flag and kills itself. Start creates the static program, wraps the main window handle in w32 and
 * gives it to the program as its window manager. It then lays out the window before and after
 * program.Run. UpdateLoadingView reads the static w32, so Start must have set w32 before
 * UpdateLoadingView is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HinxCor.Win32;
using QualaDex.Menu;
using UnityEngine;

namespace PeldaRel
{
    [AddComponentMenu("ixlalin/万彩3D应用")]
    public class AM3D : MonoBehaviour
    {
        /// <summary>
        /// 假装缓存的操作, 避免重复
        /// </summary>
        static int gccount = 0;
        public static PeldaRel.Common.EwbConfig Config;

        public static PeldaRelProgram program;
        public static NewWin32Api w32;

        /// <summary>
        /// IWindowManager whose members do nothing, apart from ReTestCurrentDisplay logging an
        /// error; isFullScreen is always true.
        /// </summary>
        private class DebugWinMgr : IWindowManager
        {
            public Vector2Int localtion { get; set; }
            public Vector2Int size { get; set; }
            public Vector2Int maxSize { get; set; }
            public Vector2Int minSize { get; set; }

            public void Close()
            {
            }

            public void DragMove()
            {
            }

            public void FlexSize()
            {
            }

            public void MaxSize()
            {
            }

            public void Minisize()
            {
            }

            public void ReTestCurrentDisplay()
            {
                EvravelDebug.LogError("重新测试一下当前的显示屏幕.毕竟, 屏幕已经拖动了");
            }
            
            public bool isFullScreen => true;
        }

        private void Awake()
        {
            // If the launch check fails, the process is killed inside this call, so
            // DontDestroyOnLoad is reached only on a normal launch.
            this.CheckCouldRunApplication();
            DontDestroyOnLoad(gameObject);
        }

        void Start()
        {
            program = new PeldaRelProgram();
            program.MainWindowHwd = NewWin32Api.GetMainWindowHwd();
            // w32 must exist before UpdateLoadingView, which writes the window position and size
            // through it.
            w32 = new NewWin32Api(program.MainWindowHwd);
            program.WmdMgr = w32;

            UpdateLoadingView();

            Config = new Common.EwbConfig();

            program.Run();

            // The layout is applied again after Run returns, so the window ends up centred and
            // borderless whatever Run changed.
            UpdateLoadingView();
        }

        void CheckCouldRunApplication()
        {
            // Element 0 of GetCommandLineArgs is the program name; RestartLaterWithNewArgs skips
            // it when rebuilding the command.
            var args = Environment.GetCommandLineArgs();
            var passed = testPassed(args);

            if (!passed)
            {
                FallbackLauncher();
                return;
            }

            if (!IsUserAdministrator())
            {
                var currentDir = Environment.CurrentDirectory;
                // Only a current directory on a drive lettered C or c shows the warning; other
                // drives and UNC paths never do.
                if (currentDir.StartsWith("C") || currentDir.StartsWith("c"))
                {
                    MessageBox.ShowTopMost("当前以普通用户运行于C盘,如有遇到问题\n请尝试用管理员账户运行重试");
                }
            }
        }

        void FallbackLauncher()
        {
            // The flags are one unquoted string, so the relaunched command line splits it into
            // -popupwindow, -screen-height 362 and -screen-width 620.
            RestartLaterWithNewArgs(new string[] { "-popupwindow -screen-height 362 -screen-width 620" },2);
        }

        static void RestartLaterWithNewArgs(string[] newArgs, float delay = 2)
        {
            var exePath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;

            // Each original argument except the program name is quoted and caret-escaped by
            // QuoteForCmd, then joined with spaces.
            var command = string.Join(" ", Environment.GetCommandLineArgs().Skip(1).Select(QuoteForCmd));

            // Original arguments come first and the new ones after; Trim drops the leading space
            // when there were no original arguments.
            var prefixArg = $"{command} {string.Join(" ", newArgs)}".Trim();

            // /C makes cmd run the line and exit: timeout waits delay seconds, then start with an
            // empty title launches the exe. With no original arguments this ends in start "" "exe"
            // -popupwindow -screen-height 362 -screen-width 620.
            var batchCommand = $"/C timeout /t {delay} /nobreak & start \"\" \"{exePath}\" {prefixArg}";

            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                FileName = "cmd.exe",
                Arguments = batchCommand,
                CreateNoWindow = true,
                UseShellExecute = false,
                WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                Verb = "runas",
            });

            // Kill runs right after the helper cmd is spawned, and the helper's timeout means the
            // new instance starts only after this one is gone.
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Quotes one argument so the launched program parses it back intact. A run of backslashes
        /// before an embedded quote or before the end is doubled, and the quote becomes \". Then
        /// every cmd metacharacter, including the wrapping quotes, is prefixed with ^ so cmd passes
        /// it through literally. Example: C:\dir\ becomes "C:\dir\\" and then ^"C:\dir\\^".
        /// </summary>
        private static string QuoteForCmd(string arg)
        {
            var quoted = "\"" + System.Text.RegularExpressions.Regex.Replace(arg, @"(\\*)(""|$)",
                m => m.Groups[1].Value + m.Groups[1].Value + (m.Groups[2].Value == "\"" ? "\\\"" : "")) + "\"";
            return System.Text.RegularExpressions.Regex.Replace(quoted, @"[()%!^""<>&|]", "^$0");
        }

        bool testPassed(string[] args)
        {
            // A missing or empty argument list counts as a launch without the required flag.
            if (args == null || args.Length == 0)
            {
                return false;
            }
            var list = new List<string>(args);
            if (!list.Contains("-popupwindow"))
            {
                return false;
            }

            // -debug is honoured only when -popupwindow is also present, because the earlier
            // return skips this check.
            if (list.Contains("-debug"))
            {
                global::Program.IsDebug = true;
            }

            return true;
        }

        internal static void UpdateLoadingView()
        {
            var w = 620;
            var h = 362;
            var screenSize = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Size;
            // Centres the window in the primary working area with integer halves: on 1920×1040, X
            // = (1920−620)/2 = 650 and Y = (1040−362)/2 = 339.
            var schedule = screenSize - new System.Drawing.Size(w, h);
            w32.X = schedule.Width / 2;
            w32.Y = schedule.Height / 2;
            w32.Width = 620;
            w32.Height = 362;

            w32.RemoveBorder();
        }

        /// <summary>
        /// 获取菜单中的功能项
        /// </summary>
        internal static MenuLi[] GetHomeTitleFunctions()
        {
            var list = new List<MenuLi>();
            list.Add(new MenuLi() { name = "about" });
            return list.ToArray();
        }

        internal static void CLC()
        {
            // Runs at most once per 16 frames: after a collection on frame f, gccount is f+15, so
            // the next run needs frame f+16 or later.
            if (gccount < Time.frameCount)
            {
                EvravelDebug.Log("Clear GC");
                Resources.UnloadUnusedAssets();
                GC.Collect();
                gccount = Time.frameCount + 15;
            }
        }

        static bool IsUserAdministrator()
        {
            var identity = new System.Security.Principal.WindowsPrincipal(
                System.Security.Principal.WindowsIdentity.GetCurrent()
            );
            return identity.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
        }


        /// <summary>
        /// Creates the extension key under HKEY_CLASSES_ROOT if it is absent. DefaultIcon is
        /// written only when the key's default value is unset, so an extension already mapped to a
        /// file type is left as it is. Any exception is printed to the console and swallowed.
        /// </summary>
        static void SetIconForFileType(string extension, string iconFilePath)
        {
            try
            {
                using (var key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(extension))
                {
                    if (key.GetValue("") == null)
                    {
                        using (var iconKey = key.CreateSubKey("DefaultIcon"))
                        {
                            iconKey.SetValue("", iconFilePath);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error setting icon for file type: " + e.Message);
            }
        }

        /// <summary>
        /// Uses the same guard as SetIconForFileType and writes executablePath as given to
        /// shell\open\command. Errors go to Unity's log instead of the console.
        /// </summary>
        static void SetDefaultOpenAction(string extension, string executablePath)
        {
            try
            {
                using (var key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(extension))
                {
                    if (key.GetValue("") == null)
                    {
                        using (var shellKey = key.CreateSubKey("shell"))
                        using (var openKey = shellKey.CreateSubKey("open"))
                        using (var commandKey = openKey.CreateSubKey("command"))
                        {
                            commandKey.SetValue("", executablePath);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Error setting default open action for file type: " + e.Message);
            }
        }
    }
}
