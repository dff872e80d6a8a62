/*
 * Manages the borderless player window on Windows through Win32 calls. The constructor learns the
 * monitors from a helper executable's output when it answers, or otherwise from WinForms screen
 * working areas, and makes the first one current. NorScreen holds the restored window rectangle
 * and currentDisplayer the active display's scaled bounds. UpdateResolution resets both, and
 * RemoveBorder and MaxSize push them to the window with SetWindowPos. Dragging, restoring and
 * maximizing first ask the helper which working area holds the window, so the rectangles follow
 * the monitor the window is on. The constructor must fill the static displays array before any of
 * this runs.
 */
using HinxCor.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using UnityEngine;
using Size = System.Drawing.Size;

/// <summary>
/// 封装的Win32 操作函数
/// </summary>
public class NewWin32Api : IWindowManager
{
    public const int MOUSE_MOVE = 0xF012;

    public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);
    [DllImport("user32.dll")]
    private static extern bool EnumWindows(EnumWindowsProc enumProc, IntPtr lParam);

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern int GetWindowText(IntPtr hWnd, StringBuilder strText, int maxCount);

    private const int GWL_STYLE = -16;
    private const int WS_POPUP = unchecked((int)0x80000000);
    private const int WS_BORDER = 0x00800000;

    private const int WM_SYSCOMMAND = 0x0112;
    private const int WM_LBUTTONUP = 0x0202;
    private const int SW_SHOWNORMAL = 1;
    private const int SW_SHOWMINIMIZED = 2;
    private const int SWP_SHOWWINDOW = 0x0040;

    public const string WinPxFormDetailProviderName = "WinPxFormDetailProvider.exe";
    public static DisplayRectangle[] displays;
    public static DisplayRectangle currentWorkingArea;
    /// <summary>
    /// file stays null when the owning process's path cannot be read.
    /// </summary>
    public struct WIN_HWND_SET
    {
        public string name;
        public IntPtr hwnd;
        public string file;
    }
    
    /// <summary>
    /// Goes from the window handle to the owning process id, then to the path of that process's
    /// main module. Process.MainModule can throw, and FindWindows catches that.
    /// </summary>
    static string GetExecutableName(IntPtr hWnd)
    {
        uint proceedID = 0;
        User32.GetWindowThreadProcessId(hWnd, ref proceedID); // 直接获取进程的ID

        return Process.GetProcessById((int)proceedID).MainModule.FileName;
    }

    /// <summary>
    /// 窗口句柄
    /// </summary>
    /// <returns></returns>
    public static IntPtr GetMainWindowHwd()
    {
        try
        {
            // Only windows whose title equals the product name exactly are candidates. With none,
            // indexing the empty list throws, so the catch shows a message box and returns
            // IntPtr.Zero.
            var windows = FindWindowsWithText(UnityEngine.Application.productName);
            if (windows != null)
            {
                var lists = windows.ToList();
                if (lists.Count == 1)
                    return lists[0].hwnd;
                lists.Sort(SortWindowsByMatchLevel);//按匹配程度排序, 取最匹配的窗口.
                return lists[0].hwnd;
            }
            else
                return IntPtr.Zero;
        }
        catch (Exception excetion)
        {
            HinxCor.Win32.MessageBox.ShowTopMost("获取窗口句柄的时候发生了错误", excetion.Message);
            return IntPtr.Zero;
        }
    }

    private static int SortWindowsByMatchLevel(WIN_HWND_SET x, WIN_HWND_SET y)
    {
        // Comparing y with x sorts in descending order, which puts the highest score first.
        return GetWindowSortOrder(y).CompareTo(GetWindowSortOrder(x));
    }

    /// <summary>
    /// 进行一个匹配, 有匹配的进程名字, 有匹配的进程路径, 获取排序的整数.
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    private static int GetWindowSortOrder(WIN_HWND_SET i)
    {
        // Weights of 1000, 100, 10 and 1 let each test outrank all lower ones together, since 100
        // + 10 + 1 < 1000. Candidates from FindWindowsWithText already match the title exactly and
        // score 11 from the last two tests, so the path tests decide the order. For example, a
        // window whose executable lies under the working directory and has the fixed file name
        // scores 1111.
        int order = 0;
        if (Path.GetDirectoryName(i.file).StartsWith(Environment.CurrentDirectory))
            order += 1000;
        if (i.file.EndsWith("万彩3D.exe"))
            order += 100;
        if (string.Equals(i.name, UnityEngine.Application.productName))
            order += 10;
        if (i.name.StartsWith(UnityEngine.Application.productName))
            order += 1;

        return order;
    }


    public static IEnumerable<WIN_HWND_SET> FindWindowsWithText(string titleText)
    {
        return FindWindows((wnd, param) => string.Equals(GetWindowText(wnd), titleText));
    }

    public static IEnumerable<WIN_HWND_SET> FindWindows(EnumWindowsProc filter)
    {
        List<WIN_HWND_SET> windows = new List<WIN_HWND_SET>();

        // Returning true keeps EnumWindows going over every top-level window, and the list is
        // complete when EnumWindows returns.
        EnumWindows((wnd, param) =>
        {
            if (filter(wnd, param))
            {
                WIN_HWND_SET wind = new WIN_HWND_SET()
                {
                    hwnd = wnd,
                    name = GetWindowText(wnd),
                };
                try
                {
                    wind.file = (GetExecutableName(wnd));
                }
                catch (Exception excetoin)
                {

                }
                windows.Add(wind);
            }
            return true;
        }, IntPtr.Zero);

        return windows;
    }

    /// <summary>
    /// 根据句柄的值来获取文字
    /// </summary>
    /// <param name="hWnd"></param>
    /// <returns></returns>
    public static string GetWindowText(IntPtr hWnd)
    {
        int nLen = User32.GetWindowTextLength(hWnd);
        if (nLen > 0)
        {
            // One extra slot leaves room for the terminating null, which GetWindowText counts in
            // maxCount. An untitled window gives an empty string.
            StringBuilder stringBuilder = new StringBuilder(nLen + 1);
            GetWindowText(hWnd, stringBuilder, stringBuilder.Capacity);
            return stringBuilder.ToString();
        }
        return string.Empty;
    }

    /// <summary>
    /// 获取显示信息辅助程序的路径
    /// </summary>
    /// <returns></returns>
    public static string GetWpfDpriExe()
    {
        // The path is resolved against the process's current directory, so it depends on where the
        // program was started from.
        var dprifile = Path.Combine(Environment.CurrentDirectory, WinPxFormDetailProviderName);
        return dprifile;
    }

    private static string winformHelperExe;
    public static string GetWinformHelpString(string arg = "", int timeout = 1000, int step = 10)
    {
        // The path is cached after the first call, and any exception from running the helper
        // becomes an empty string.
        if (string.IsNullOrEmpty(winformHelperExe))
        {
            winformHelperExe = GetWpfDpriExe();
        }

        try
        {
            return GetExecuteString(winformHelperExe, arg, timeout, step);
        }
        catch
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// A missing file gives an empty string without starting anything.
    /// </summary>
    public static string GetExecuteString(string file, string arg, int timeout = 5000, int step = 100)
    {
        if (string.IsNullOrEmpty(file) || !File.Exists(file))
        {
            return string.Empty;
        }

        var str = string.Empty;
        ProcessStartInfo processStartInfo = new ProcessStartInfo(file);
        processStartInfo.Arguments = arg;
        processStartInfo.UseShellExecute = false;
        processStartInfo.RedirectStandardOutput = true;
        processStartInfo.RedirectStandardInput = true;
        processStartInfo.RedirectStandardError = true;


        using (Process p = new Process())
        {
            p.StartInfo = processStartInfo;
            p.Start();
            // A background task reads output lines until the first non-empty one and then kills
            // the process. str is shared with the calling thread, so the result is whatever was
            // read last when the wait ends, which can be empty or null.
            Task.Run(() =>
            {
                while (!p.HasExited)
                {
                    try
                    {
                        str = p.StandardOutput.ReadLine();
                        if (!string.IsNullOrEmpty(str))
                        {
                            p.Kill();
                            break;
                        }
                    }
                    catch
                    {
                    }
                }
            });
            // Polls every step milliseconds until the process exits or the budget runs out. For
            // example, 1000 ms at 10 ms steps allows about 100 sleeps.
            while (!p.HasExited)
            {
                if (timeout <= 0)
                    break;
                timeout -= step;
                Thread.Sleep(step);
            }

            return str;
        }
    }

    /// <summary>
    /// 拖动窗口
    /// </summary>
    /// <param name="Unity"></param>
    private void DragWindow(IntPtr Unity)
    {
        // Capture is released before WM_SYSCOMMAND with MOUSE_MOVE is sent, followed by a
        // button-up message. A dragged window is no longer treated as full screen.
        User32.ReleaseCapture();
        m_IsFullScreen = false;
        User32.SendMessage(Unity, WM_SYSCOMMAND, MOUSE_MOVE, IntPtr.Zero);
        User32.SendMessage(Unity, WM_LBUTTONUP, 0, IntPtr.Zero);
    } 

    /// <summary>
    /// The position is kept as given while the size is clamped into minSize..maxSize; for example,
    /// 800x400 becomes 1200x650 outside the first-run page. The rectangle is then applied and the
    /// UI scale adapted for the display under the position.
    /// </summary>
    private void updateRectDetails(Vector2Int p, Vector2Int s)
    {
        var max = maxSize;
        var min = minSize;
        X = p.x;
        Y = p.y;
        Width = Mathf.Clamp(s.x, min.x, max.x);
        Height = Mathf.Clamp(s.y, min.y, max.y);
        m_IsFullScreen = false;
        RemoveBorder();
        Global.Program.AdaptResolutionScale(GetDisplay(p.x, p.y));
    }

    /// <summary>
    /// 根据给定的x轴和y轴位置, 返回其所在的显示器的性质
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    private DisplayRectangle GetDisplay(int x, int y)
    {
        // Only the horizontal span is tested: the first display whose X..X+Width range contains x
        // wins, y is ignored, and displays[0] is the fallback. For example, two displays at X 0
        // and X 1920, each 1920 wide, put x = 2000 on the second.
        foreach (var display in displays)
        {
            if (display.X <= x && display.X + display.Width > x)
                return display;
        }
        return displays[0];
    }   
    /// <summary>
    /// 最小化
    /// </summary>
    /// <param name="Unity"></param>
    public static void Minisize(IntPtr Unity)
    {
        User32.ShowWindow(Unity, SW_SHOWMINIMIZED);
    }

    private bool m_IsFullScreen;
    public bool isFullScreen => m_IsFullScreen;
    /// <summary>
    /// The getter first refreshes NorScreen from the real window rectangle, and the setter keeps
    /// the current size.
    /// </summary>
    public Vector2Int localtion
    {
        get
        {
            reloadnormalrectangle();
            return new Vector2Int(X, Y);
        }
        set
        {
            updateRectDetails(value, size);
        }
    }

    long lt;
    private void reloadnormalrectangle()
    {
        // Skips the refresh when called again within the same DateTime tick, so reading location
        // and size back to back reuses one query.
        if (lt == DateTime.Now.Ticks)
            return;
        lt = DateTime.Now.Ticks;

        Rectangle actual = default;
        User32.GetWindowRect(UnityWindow, ref actual);
        
        // Subtracting the location from the size treats the filled Width and Height as right and
        // bottom edges. For example, left 100 and right 1300 give a width of 1200.
        NorScreen = new Rectangle(actual.Location, actual.Size - new Size(actual.Location));
    }
    public Vector2Int size
    {
        get
        {
            reloadnormalrectangle();
            return new Vector2Int(Width, Height);
        }
        set
        {

            updateRectDetails(localtion, value);
        }
    }
    public Vector2Int minSize
    {
        get
        {
            // The first-run page gets a much smaller minimum than the 1200x650 used otherwise.
            if (PeldaRel.UI.HomePageUI.isFristRunHomePage)
            {
                return new Vector2Int(260, 120);//首次注册界面的尺寸
            }

            return new Vector2Int(1200, 650);
        }
    }
    public Vector2Int maxSize
    {
        get
        {
            var w = currentDisplayer.Width;
            var h = currentDisplayer.Height;

            // This is the display size raised to at least 1200x650, so the maximum never drops
            // below the regular minimum.
            w = w > 1200 ? w : 1200;
            h = h > 650 ? h : 650;
            
            return new Vector2Int(w, h);
        }
    }

    public void DragMove()
    {
        DragWindow(UnityWindow);
        updateCurrentZoonMonitor("move");
    }

    public void Minisize()
    {
        Minisize(UnityWindow);
    }
    /// <summary>
    /// 弹性缩放的方法
    /// </summary>
    public void FlexSize()
    {
        // When detection succeeds, UpdateResolution has already reset NorScreen to the centered
        // two-thirds rectangle of that display.
        updateCurrentZoonMonitor("flex");

        {
            // Reading Width and Height raises them to minSize, so these assignments also write
            // that minimum back into NorScreen.
            Width = NorScreen.Width;
            Height = NorScreen.Height;
            X = NorScreen.X;
            Y = NorScreen.Y;
            m_IsFullScreen = false;

            // Restoring caps both size and position at two thirds of the display, the position
            // from the display's origin. On a 1920x1080 display the window is at most 1280x720.
            var maxX = currentDisplayer.Width * 2 / 3;
            var maxY = currentDisplayer.Height * 2 / 3;

            if (Width > maxX)
                Width = maxX;
            if (Height > maxY)
                Height = maxY;
            if (X > currentDisplayer.X + maxX)
                X = currentDisplayer.X + maxX;
            if (Y > currentDisplayer.Y + maxY)
                Y = currentDisplayer.Y + maxY;
            RemoveBorder();
        }
    }
    public void MaxSize()
    {
        updateCurrentZoonMonitor();

        // RemoveBorder first places the window at NorScreen, then the final SetWindowPos covers
        // the whole current display at its scaled size. The two sleeps block the calling thread
        // for about 200 ms.
        User32.ShowWindow(Unity, SW_SHOWNORMAL);
        Thread.Sleep(100);
        m_IsFullScreen = true;
        RemoveBorder();
        User32.BringWindowToTop(Unity);
        Thread.Sleep(100);
        User32.SetWindowPos(Unity, IntPtr.Zero, currentDisplayer.X, currentDisplayer.Y, currentDisplayer.Width, currentDisplayer.Height, SWP_SHOWWINDOW);

        Global.Program.AdaptResolutionScale(GetDisplay(currentDisplayer.X, currentDisplayer.Y));
    }

    private void updateCurrentZoonMonitor(string arg = "")
    {
        // The query point is the top-centre of the window; for example, a window at 100,50 that is
        // 1200 wide asks for 700|50. The helper's answer must start with the working area's x|y,
        // which is matched exactly against display origins. An unmatched origin yields a default
        // DisplayRectangle with Width 0, and a null or malformed answer lands in the catch and is
        // only logged.
        var loca = localtion;
        loca.x += size.x / 2;
        var resut = GetWinformHelpString($"GetWorkingArea {loca.x}|{loca.y}");
        try
        {
            var xy = resut.Split('|');
            var x = int.Parse(xy[0]);
            var y = int.Parse(xy[1]);

            EvravelDebug.LogWarning(resut);
            var displayF = displays.Where(d => (d.X == x) && (d.Y == y)).FirstOrDefault();
            if (displayF.Width != 0)
            {
                UpdateResolution(displayF);
            }
            else
            {
                EvravelDebug.LogError("无效的显示空间");
            }
        }
        catch (Exception excpt)
        {
            EvravelDebug.LogError("Load cmdarg '" + resut + "' error");
            EvravelDebug.LogError("uCZM:" + excpt.Message);
            EvravelDebug.Exception(excpt);
        }
    }

    public void Close()
    {
        PeldaRel.AM3D.program.ForceQuit(false);
    }

    /// <summary>
    /// 去掉标题栏
    /// </summary>
    public void RemoveBorder()
    {
        // Shows the window normally and sets its position and size from X, Y, Width and Height, so
        // the size is at least minSize.
        User32.ShowWindow(Unity, SW_SHOWNORMAL);
        User32.SetWindowPos(Unity, IntPtr.Zero, X, Y, Width, Height, SWP_SHOWWINDOW);
    }

    public void ReTestCurrentDisplay()
    {
        EvravelDebug.LogError("重新测试一下当前的显示屏幕.毕竟, 屏幕已经拖动了");
    }

    public int WorkingAreaHeight { get; set; }

    /// <summary>
    /// 窗口句柄
    /// </summary>
    public IntPtr UnityWindow { get; set; }
    public IntPtr Unity => UnityWindow;

    /// <summary>
    /// X, Y, Width and Height read and write NorScreen directly; only the Width and Height getters
    /// apply the minSize floor.
    /// </summary>
    public int X
    {
        get => NorScreen.X;
        set => NorScreen.X = value;
    }
    public int Y
    {
        get => NorScreen.Y;
        set => NorScreen.Y = value;
    }
    public int Width
    {
        get
        {
            return NorScreen.Width > minSize.x ? NorScreen.Width : minSize.x;
        }
        set => NorScreen.Width = value;
    }
    public int Height
    {
        get
        {
            return NorScreen.Height > minSize.y ? NorScreen.Height : minSize.y;
        }
        set => NorScreen.Height = value;
    }

    /// <summary>
    /// currentDisplayer holds the active display's origin, with its size multiplied by UIScale.
    /// NorScreen is the restored window rectangle.
    /// </summary>
    public Rectangle currentDisplayer;
    public Rectangle NorScreen;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="handle"></param>
    public NewWin32Api(IntPtr handle)
    {
        UnityWindow = handle;

        string arguFirst = GetWinformHelpString();
        if (!string.IsNullOrEmpty(arguFirst))
        {
            EvravelDebug.LogError(arguFirst);
            // The helper is expected to print space-separated entries in the form
            // X|Y|Width|Height|UIScale, one per display. An entry that fails to parse leaves its
            // slot at default values. displays is static, so each construction replaces the array
            // for every user.
            var displayRectangles = arguFirst.Split(' ');
            displays = new DisplayRectangle[displayRectangles.Length];
            for (var i = 0; i < displays.Length; i++)
            {
                var statistics = displayRectangles[i].Trim().Split('|');
                try
                {
                    displays[i] = new DisplayRectangle()
                    {
                        X = int.Parse(statistics[0]),
                        Y = int.Parse(statistics[1]),
                        Width = int.Parse(statistics[2]),
                        Height = int.Parse(statistics[3]),
                        UIScale = decimal.Parse(statistics[4]),
                    };
                }
                catch
                {

                }
            }
        }
        else
        {
            EvravelDebug.LogError("无法获取到一个常规的显示设置");
            // Fallback: WinForms working areas with a UI scale of 1.
            var sss = System.Windows.Forms.Screen.AllScreens;
            var count = sss.Length;
            displays = new DisplayRectangle[count];
            for (var i = 0; i < count; i++)
            {
                var all = sss[i];
                var area = all.WorkingArea;
                displays[i] = new DisplayRectangle()
                {
                    X = area.X,
                    Y = area.Y,
                    Width = area.Width,
                    Height = area.Height,
                    UIScale = 1,
                };
            }
        }

        UpdateResolution(displays[0]);
    }

    public void UpdateResolution(DisplayRectangle workingArea)
    {
        ScreenWidth = workingArea.Width;
        ScreenHeight = workingArea.Height; 
        WorkingAreaHeight = ScreenHeight;
        {
            currentWorkingArea = workingArea;

            var diffPoint = new System.Drawing.Size(workingArea.X, workingArea.Y);

            // NorScreen becomes the centered two-thirds rectangle shifted by the display origin;
            // for example, 1920x1080 at 1920,0 gives 2240,180 with size 1280x720. currentDisplayer
            // keeps the unscaled origin but multiplies the size; for example, 1920 at 1.25 gives
            // 2400, with the cast truncating fractions.
            NorScreen = new Rectangle(ScreenWidth / 6, ScreenHeight / 6, 2 * ScreenWidth / 3, 2 * ScreenHeight / 3);
            NorScreen.Location += diffPoint;

            currentDisplayer = new Rectangle(0, 0, (int)(ScreenWidth * workingArea.UIScale), (int)(WorkingAreaHeight * workingArea.UIScale));
            currentDisplayer.Location = new Point()
            {
                X = workingArea.X,
                Y = workingArea.Y,
            };
        }
    }

    private void UpdateResolution(Rectangle workingArea, decimal scale = 1)
    {
        UpdateResolution(new DisplayRectangle(workingArea, scale));
    }

    private int ScreenWidth,
        ScreenHeight;
}

/// <summary>
/// Display bounds in pixels, together with the UI scale factor used to size currentDisplayer.
/// </summary>
public struct DisplayRectangle
{
    public int X, Y, Width, Height;
    public decimal UIScale;
    public DisplayRectangle(Rectangle workingArea, decimal scale)
            : this()
    {
        X = workingArea.X; Y = workingArea.Y; Width = workingArea.Width; Height = workingArea.Height; UIScale = scale;
    }
}
