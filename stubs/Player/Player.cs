// Stand-in for the Unity player: it makes the startup scene's object (a GameObject holding
// PeldaRel.AM3D), then runs frames until Application.Quit, or for --frames N. The program reads the
// command line itself (Environment.GetCommandLineArgs); --frames N and --script FILE (the user's
// input, see Script.cs) are the player's own options.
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

    static int s_Frames = -1;
    static readonly Stopwatch s_Clock = Stopwatch.StartNew();

    /// <summary>Runs one frame at the target frame rate; false once the run is over.</summary>
    static bool Frame()
    {
        if (PlayerLoop.QuitRequested || (s_Frames >= 0 && Time.frameCount >= s_Frames)) return false;
        var start = s_Clock.Elapsed.TotalMilliseconds;
        PlayerLoop.RunFrame();
        if (PlayerLoop.QuitRequested) return false;
        var rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
        var wait = 1000.0 / rate - (s_Clock.Elapsed.TotalMilliseconds - start);
        if (wait > 1) Thread.Sleep((int)wait);
        return true;
    }

    static int Main(string[] args)
    {
        s_Frames = Arg(args, "--frames", -1);
        var script = Array.IndexOf(args, "--script") is int at && at >= 0 && at + 1 < args.Length ? System.IO.File.ReadAllLines(args[at + 1]) : null;
        Application.productName = "PeldaRel";
        Application.version = "1.0.0.0 Release";   // the player settings' version, in the form the program reads (numbers, then the build state)
        Screen.SetResolution(Arg(args, "-screen-width", Screen.width), Arg(args, "-screen-height", Screen.height), false);
        Stub_CreateWindow(Application.productName, Screen.width, Screen.height);

        if (script != null) Script.Listen();
        new GameObject("AM3D").AddComponent<PeldaRel.AM3D>();
        if (script == null || Script.Run(script, Frame))
            while (Frame()) { }
        Console.WriteLine($"[player] stopped after {Time.frameCount} frames, {Time.realtimeSinceStartup:F1} s");
        // The player's process ends here, as Unity's does, without waiting for the program's own threads.
        Environment.Exit(0);
        return 0;
    }
}
