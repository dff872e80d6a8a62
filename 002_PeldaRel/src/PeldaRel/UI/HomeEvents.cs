/*
 * Static handlers for the home menu, each tied to an entry by a HomeMenu attribute whose
 * slash-separated path gives the top-level menu and the item. Most handlers forward to a named
 * App.Invoke action, to a GlobalCanvas window, or to a SoftwareModeMgr frame-rate call wrapped in
 * Program.SafeRun.
 */
using QualaDex.Attributes;
using UnityEngine;
using PeldaRel.Common;

namespace PeldaRel.UI {

    internal class HomeEvents
    {
        /// <summary>
        /// The trigger binds Ctrl+O as a keyboard shortcut for this entry, and the check-update
        /// entry uses F5 the same way.
        /// </summary>
        [HomeMenu(path = "文件/打开",trigger = QualaDex.Menu.MenuKey.Ctrl_O)]
        public static void OpenTemplate() => AM3D.program.App.Invoke("BrowserAndOpenProject");
        [HomeMenu(path = "文件/新建")]
        public static void NewBlankProject() => AM3D.program.App.Invoke("NewBlankProject");
        [HomeMenu(path = "文件/登录")]
        public static void Login() => GlobalCanvas.Singleton.Login();
        [HomeMenu(path = "文件/退出程序")]
        public static void Exit() => AM3D.program.ForceQuit(false);



        [HomeMenu(path = "帮助/编辑器-全速运行")]
        public static void FullSpeedMode()
        {
            // The three editor modes differ only in which SoftwareModeMgr frame-rate call they
            // make, and all three pass the same error message to SafeRun.
            Program.SafeRun(() => SoftwareModeMgr.Instance.FullFPS(), "安全运行的时候发生了错误");
        }

        [HomeMenu(path = "帮助/编辑器-均衡模式")]
        public static void BalanceMode()
        {
            Program.SafeRun(() => SoftwareModeMgr.Instance.AUTOFPS(), "安全运行的时候发生了错误");
        }

        [HomeMenu(path = "帮助/编辑器-节能模式")]
        public static void LowPowerMode()
        {
            Program.SafeRun(() => SoftwareModeMgr.Instance.HalfFPS(), "安全运行的时候发生了错误");
        }

        [HomeMenu(path = "帮助/公告")]
        public static void Notification() => CoroutineProcessor.Begin(GlobalCanvas.ManualCheckNotification(), "查看公告");

        [HomeMenu(path = "帮助/检查更新",trigger = QualaDex.Menu.MenuKey.F5)]
        public static void CheckUpate() => GlobalCanvas.Singleton.OpenUpdateWindow();

        [HomeMenu(path = "帮助/查看帮助")]
        public static void CheckHelp() => UnityEngine.Application.OpenURL("https://docs.example/kb/topic-1.html");
        [HomeMenu(path = "帮助/反馈")]
        public static void Feedback() => AM3D.program.App.Invoke("HomeTitleFeedback");
        [HomeMenu(path = "帮助/系统信息")]
        public static void SysInfo() => GlobalCanvas.Singleton.OpenSysInfoWindow();
        [HomeMenu(path = "帮助/关于")]
        public static void About() => GlobalCanvas.Singleton.OpenAboutWindow();
    }
}
