// Stand-in for the Unity player: it makes the startup scene's object (a GameObject holding
// PeldaRel.AM3D), then runs frames until Application.Quit, or for --frames N. The program reads the
// command line itself (Environment.GetCommandLineArgs); --frames N is the player's own option.
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;

static class Player
{
    /// <summary>The player's main window, made in the Windows stand-in (stubs/Win32).</summary>
    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    static extern IntPtr Stub_CreateWindow(string title, int width, int height);

    static int Arg(string[] args, string name, int fallback)
    {
        var i = Array.IndexOf(args, name);
        return i >= 0 && i + 1 < args.Length ? int.Parse(args[i + 1]) : fallback;
    }

    static int Main(string[] args)
    {
        var frames = Arg(args, "--frames", -1);
        Application.productName = "PeldaRel";
        Application.version = "1.0.0";
        Screen.SetResolution(Arg(args, "-screen-width", Screen.width), Arg(args, "-screen-height", Screen.height), false);
        Stub_CreateWindow(Application.productName, Screen.width, Screen.height);

        new GameObject("AM3D").AddComponent<PeldaRel.AM3D>();
        var clock = Stopwatch.StartNew();
        for (var n = 0; frames < 0 || n < frames; n++)
        {
            var start = clock.Elapsed.TotalMilliseconds;
            PlayerLoop.RunFrame();
            if (PlayerLoop.QuitRequested) break;
            var rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
            var wait = 1000.0 / rate - (clock.Elapsed.TotalMilliseconds - start);
            if (wait > 1) Thread.Sleep((int)wait);
        }
        Console.WriteLine($"[player] stopped after {Time.frameCount} frames, {Time.realtimeSinceStartup:F1} s");
        return 0;
    }
}
