// Stand-in for WinPxFormDetailProvider.exe, the display helper the program runs from its working
// folder (NewWin32Api.GetWinformHelpString). It answers from the machine's screens through
// System.Windows.Forms.Screen (under Mono, the X display's):
//   no argument:          "X|Y|W|H|scale" of each display's working area, separated by spaces
//   GetWorkingArea x|y:   "x|y", the origin of the working area of the display holding that point
// The caller reads the first line while the helper runs, then kills it; so, having answered, the
// helper waits until its standard input (which the caller holds open) closes.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

static class WinPxFormDetailProvider
{
    static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            decimal scale;
            using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                scale = (decimal)graphics.DpiX / 96;
            }
            Console.WriteLine(string.Join(" ", Screen.AllScreens.Select(s => s.WorkingArea)
                .Select(a => $"{a.X}|{a.Y}|{a.Width}|{a.Height}|{scale}")));
            Console.Out.Flush();
            Console.In.ReadToEnd();
            return 0;
        }
        if (args[0] == "GetWorkingArea" && args.Length > 1)
        {
            var xy = args[1].Split('|');
            var area = Screen.FromPoint(new Point(int.Parse(xy[0]), int.Parse(xy[1]))).WorkingArea;
            Console.WriteLine($"{area.X}|{area.Y}");
            Console.Out.Flush();
            Console.In.ReadToEnd();
            return 0;
        }
        Console.Error.WriteLine("unknown request: " + string.Join(" ", args));
        return 1;
    }
}
