using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

public class StartTests
{
    /// <summary>Runs the player as the README's start command does, in a fresh working folder.</summary>
    static (int code, string output) StartPlayer(int frames)
    {
        var dir = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        var info = new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Player.exe")}\" -popupwindow --frames {frames}")
        {
            WorkingDirectory = dir,
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        using (var p = Process.Start(info))
        {
            var error = p.StandardError.ReadToEndAsync();
            var output = p.StandardOutput.ReadToEnd();
            Assert.True(p.WaitForExit(240000), "the player did not stop");
            Directory.Delete(dir, true);
            return (p.ExitCode, output + error.Result);
        }
    }

    [Fact]
    public void TheProgramStartsItsJobsInOrderAndShowsTheHomePage()
    {
        var (code, output) = StartPlayer(40000);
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
