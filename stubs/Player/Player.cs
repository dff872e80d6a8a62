// Stand-in for the Unity player: it makes the startup scene's object (a GameObject holding
// PeldaRel.AM3D), then runs frames until Application.Quit, or for --frames N. The program reads the
// command line itself (Environment.GetCommandLineArgs); --frames N is the player's own option.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

static class Player
{
    static int Main(string[] args)
    {
        var frames = -1;
        var i = Array.IndexOf(args, "--frames");
        if (i >= 0 && i + 1 < args.Length) frames = int.Parse(args[i + 1]);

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
