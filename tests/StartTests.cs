using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

public class StartTests
{
    /// <summary>
    /// Runs the player as the README's start command does, in a fresh working folder that holds the
    /// install folder's data (Data_RT, Managed), with a fresh home folder (the program's settings);
    /// prepare may write into the home folder first; assetHost points the program at a service; keep reads the home
    /// folder before it goes, and a given home is kept.
    /// </summary>
    internal static (int code, string output) StartPlayer(string arguments, Action<string> prepare = null, string assetHost = null, Action<string> keep = null, string home = null)
    {
        var dir = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
        home = home ?? Path.Combine(dir, "home");
        Directory.CreateDirectory(home);
        foreach (var folder in new[] { "Data_RT", "Managed" })
        {
            var from = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder);
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var to = Path.Combine(dir, folder, file.Substring(from.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
        }
        foreach (var helper in new[] { "WinPxFormDetailProvider.exe", "explorer.exe" })
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, helper), Path.Combine(dir, helper));
        prepare?.Invoke(home);
        var info = new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Player.exe")}\" -popupwindow {arguments}")
        {
            WorkingDirectory = dir,
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        info.EnvironmentVariables["HOME"] = home;
        if (assetHost != null) info.EnvironmentVariables["PELDAREL_ASSET_HOST"] = assetHost;
        using (var p = Process.Start(info))
        {
            var error = p.StandardError.ReadToEndAsync();
            var output = p.StandardOutput.ReadToEndAsync();
            var stopped = p.WaitForExit(300000);
            if (!stopped) p.Kill();
            Assert.True(stopped, "the player did not stop: " + output.Result);
            try { keep?.Invoke(home); }
            finally { Directory.Delete(dir, true); }
            return (p.ExitCode, output.Result + error.Result);
        }
    }

    /// <summary>StartPlayer with the script in a temp file, for at most a million frames; options go first (e.g. -debug).</summary>
    internal static (int code, string output) RunScript(string script, Action<string> prepare = null, string assetHost = null, Action<string> keep = null,
        string home = null, string options = "")
    {
        var file = Path.Combine(Path.GetTempPath(), "script-" + Guid.NewGuid().ToString("N") + ".txt");
        File.WriteAllText(file, script);
        try { return StartPlayer($"{options} --frames 1000000 --script \"{file}\"", prepare, assetHost, keep, home); }
        finally { File.Delete(file); }
    }

    [Fact]
    public void TheProgramStartsItsJobsInOrderAndShowsTheHomePage()
    {
        var (code, output) = StartPlayer("--frames 40000");
        Assert.Equal(0, code);
        var steps = new[]
        {
            "[Tips] ProgramInit", "[Tips] Program Init Finished", "[PeldaRel] InitialJobs finished",
            "初始化主页界面 - 前置准备 finished", "初始化主页界面 - 初始化全局画布 finished",
            "初始化主页界面 - 初始化全局UI finished", "初始化主页界面 - 实例化UI finished",
            "初始化主页界面 - 完成UI加载 finished", "初始化主页界面 - <---清理UI遮挡板 finished",
        };
        var at = steps.Select(s => output.IndexOf(s, StringComparison.Ordinal)).ToArray();
        Assert.All(at, i => Assert.True(i >= 0, output));
        Assert.Equal(at.OrderBy(i => i), at);
        Assert.DoesNotContain("NullReferenceException", output);
    }
}
