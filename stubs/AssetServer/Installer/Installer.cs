// Stand-in for the vendor's installer, the update's file that the services' replacement serves
// (content/update/setup.exe) and the update window starts once it is downloaded (UpdateWindow.DownloadFinish).
// It installs nothing: it prints where it was started from, and ends.
using System;

static class Installer
{
    static int Main(string[] args)
    {
        Console.WriteLine("[installer] started: " + Environment.GetCommandLineArgs()[0]);
        return 0;
    }
}
