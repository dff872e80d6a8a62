/*
 * Drives the player end to end through scripted runs and checks the editor's behaviour from the
 * text log each run returns. Each script is one command per line: wait-for a logged step, wait,
 * click a named object, dump, scene or quit. Each test cuts the log from the echo of its own first
 * action ("[script] > ..."), so start-up output can neither satisfy nor fail its asserts. Tests
 * that need state to carry over between two starts make their own home folder, run twice against
 * it and delete it in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

public class EditorTests
{
    /// <summary>Runs the player as the README's start command does, with a script, in a fresh working folder and home.</summary>
    static string RunScript(params string[] script) => RunScriptAt(null, script);

    /// <summary>The same, with the given home kept after the run (a fresh one when null).</summary>
    static string RunScriptAt(string home, params string[] script) => StartTests.RunScript(string.Join("\n", script), home: home).output;

    [Fact]
    public void NewBlankProjectOpensTheEditorOnTheStageAndTheNavigationBarSwitchesItsPages()
    {
        // A speech history entry, as a saved synthesis leaves it: the editor's speech panel builds its row as it opens.
        var icon = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Profile", "GeneralIcon", "TTS_History.png");
        // The script logs in, creates a new project, then clicks each of the four navigation pages
        // in turn; the second argument receives the run's home folder and writes the history entry
        // there.
        var output = StartTests.RunScript(string.Join("\n",
            "wait-for 初始化主页界面 - 检查软件更新 finished", "wait 60", "click evravel.login.main/Button (UGUI-FW)",
            "wait-for 初始化主页界面 - 自动登录 finished", "click NewProject/button", "wait-for 初始化主页界面 - 结束设置 finished",
            "wait 60", "click createAnimation", "wait 30", "click setShot", "wait 30", "click exportVideo", "wait 30", "click buildScene", "wait 30", "quit"), home =>
            {
                // The entry's JSON records its own path as historyUrl, and its icon path points at
                // the image copied beside the test binaries.
                var entry = Path.Combine(Directory.CreateDirectory(Path.Combine(home, "万彩3D", "TTS", "History")).FullName, "638700000000000000.json");
                File.WriteAllText(entry, $"{{\"role\":{{\"RoleName\":\"小美\",\"RoleIconUrl\":\"{icon}\"}},\"setting\":{{\"text\":\"你好\"}},\"task\":{{}},\"historyUrl\":\"{entry}\"}}");
            }).output;
        var editor = output.Substring(output.IndexOf("[script] > click NewProject/button", StringComparison.Ordinal));
        var steps = new[]
        {
            "初始化主页界面 - 初始化编辑器 finished", "初始化主页界面 - 初始化编辑器全局UI finished", "激活:搭建场景",
            "初始化主页界面 - 初始化完成 finished", "初始化主页界面 - 结束设置 finished",
            "激活:创建动画", "激活:设置镜头", "激活:输出视频", "激活:搭建场景",
        };
        // Each marker is searched from where the previous one was found, so the loop checks order
        // as well as presence; the stage page's activation must appear twice, once as the editor
        // opens and again after the last click.
        var at = 0;
        foreach (var step in steps)
        {
            at = editor.IndexOf(step, at, StringComparison.Ordinal);
            Assert.True(at >= 0, step + "\n" + editor);
        }
        Assert.DoesNotContain("NullReferenceException", editor);
        Assert.DoesNotContain("no UI prefab", editor);
        Assert.DoesNotContain("[script] not found", editor);
    }
    [Fact]
    public void TheEditorGoesBackHomeWithoutSavingAndContinueEditingOpensItAgain()
    {
        var output = RunScript(
            "wait-for 初始化主页界面 - 检查软件更新 finished", "wait 60", "click evravel.login.main/Button (UGUI-FW)",
            "wait-for 初始化主页界面 - 自动登录 finished", "click NewProject/button", "wait-for 初始化主页界面 - 结束设置 finished",
            "wait 60", "click Button-主页", "wait 30", "click Button-否", "wait-for 初始化主页界面 - <---清理UI遮挡板 finished",
            "wait 100", "click EditProject/button", "wait-for 初始化主页界面 - 初始化完成 finished", "wait 60", "scene", "quit");
        // Keeps the log from the click that declines saving onward; the home page's
        // overlay-cleanup step must finish before the continue-editing click, and initialisation
        // must finish again after it.
        var home = output.Substring(output.IndexOf("[script] > click Button-否", StringComparison.Ordinal));
        var again = home.IndexOf("[script] > click EditProject/button", StringComparison.Ordinal);
        Assert.True(home.IndexOf("初始化主页界面 - <---清理UI遮挡板 finished", StringComparison.Ordinal) is int shown && shown >= 0 && shown < again, home);
        Assert.Contains("初始化主页界面 - 初始化完成 finished", home.Substring(again));
        Assert.DoesNotContain("[script] timed out", home);
        Assert.DoesNotContain("NullReferenceException", home);
        Assert.DoesNotContain("[script] not found", home);
        // the first editor's scene went with it: its root objects are there once
        var roots = home.Substring(home.IndexOf("[script] > scene", StringComparison.Ordinal)).Split('\n').Where(l => l.Contains(" position=") && !l.StartsWith(" ")).ToList();
        foreach (var root in new[] { "Editor", "[摄像机]", "[SceneView]", "[实体场景]", "Pointer(Clone)", "[相机模式专用编辑器]" })
            Assert.Single(roots, l => l.StartsWith(root + " position="));
    }
    [Fact]
    public void ContinueEditingAfterTheProgramIsStartedAgainOpensTheProjectLeftInTheWorkCache()
    {
        // One fresh home with a Desktop folder serves both runs, so the second start sees what the
        // first left behind.
        var home = Path.Combine(Path.GetTempPath(), "editor-home-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(home, "Desktop"));
        try
        {
            RunScriptAt(home,
                "wait-for 初始化主页界面 - 检查软件更新 finished", "wait 60", "click evravel.login.main/Button (UGUI-FW)",
                "wait-for 初始化主页界面 - 自动登录 finished", "click NewProject/button", "wait-for 初始化主页界面 - 结束设置 finished", "wait 60", "quit");
            // The first run quits from the editor without saving, yet the work cache under the
            // home's config folder must already hold files.
            var cache = Directory.GetFiles(Path.Combine(home, ".config", "com.obmezo.peldarel", "cache"), "*", SearchOption.AllDirectories);
            Assert.NotEmpty(cache);
            var output = RunScriptAt(home,
                "wait-for 初始化主页界面 - 检查软件更新 finished", "wait 60", "click evravel.login.main/Button (UGUI-FW)",
                "wait-for 初始化主页界面 - 自动登录 finished", "click EditProject/button", "wait-for 初始化主页界面 - 结束设置 finished", "wait 60", "quit");
            var editor = output.Substring(output.IndexOf("[script] > click EditProject/button", StringComparison.Ordinal));
            Assert.Contains("激活:搭建场景", editor);
            Assert.DoesNotContain("[script] timed out", editor);
            Assert.DoesNotContain("NullReferenceException", editor);
            // Reopening the cached project must not remove it: every file listed after the first
            // run still exists.
            Assert.All(cache, file => Assert.True(File.Exists(file), file));
        }
        finally
        {
            Directory.Delete(home, true);
        }
    }
    [Fact]
    public void TheEditorMenusQuitAsksAboutTheUnsavedProjectAndEndsTheProgram()
    {
        var output = RunScript(
            "wait-for 初始化主页界面 - 检查软件更新 finished", "wait 60", "click evravel.login.main/Button (UGUI-FW)",
            "wait-for 初始化主页界面 - 自动登录 finished", "click NewProject/button", "wait-for 初始化主页界面 - 结束设置 finished",
            "wait 60", "click 文件", "click 退出程序", "wait 30", "dump 信息盒子 - BTNS", "click Button-是", "wait 100", "quit");
        var quit = output.Substring(output.IndexOf("[script] > click 退出程序", StringComparison.Ordinal));
        Assert.Contains("还有内容没有保存", quit);
        // The confirm click ends the program, so neither the script's next command nor the
        // player's stopped line may be logged after it.
        Assert.DoesNotContain("[script] > wait 100", quit);
        Assert.DoesNotContain("[player] stopped", quit);
    }
    [Fact]
    public void TheEditorsHelpMenuOpensTheAboutWindowWithTheProductAndItsVersion()
    {
        var output = RunScript(
            "wait-for 初始化主页界面 - 检查软件更新 finished", "wait 60", "click evravel.login.main/Button (UGUI-FW)",
            "wait-for 初始化主页界面 - 自动登录 finished", "click NewProject/button", "wait-for 初始化主页界面 - 结束设置 finished",
            "wait 60", "click 帮助", "click 关于万彩3D", "wait 30", "dump AboutWindow", "click AboutWindow/close", "quit");
        var about = output.Substring(output.IndexOf("[script] > click 关于万彩3D", StringComparison.Ordinal));
        // The dump must show a version text beginning with the product name, a space and a digit.
        Assert.Matches(@"version text=""万彩3D \d", about);
        Assert.DoesNotContain("NullReferenceException", about);
        Assert.DoesNotContain("[script] not found", about);
    }
    [Fact]
    public void AResolutionAndUIScaleChosenInTheTitleBarsDropDownAreKeptAndAppliedAtTheNextStart()
    {
        var home = Path.Combine(Path.GetTempPath(), "editor-home-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(home, "Desktop"));
        try
        {
            var login = new[] { "wait-for 初始化主页界面 - 检查软件更新 finished", "wait 60", "click evravel.login.main/Button (UGUI-FW)", "wait-for 初始化主页界面 - 自动登录 finished" };
            // The drop-down is opened twice: once to pick 1366x768, once to pick the 150% UI
            // scale.
            RunScriptAt(home, login.Concat(new[]
            {
                "click 分辨率下拉按钮/resolutionDropdownButton", "wait 10", "click 1366x768", "wait 10",
                "click 分辨率下拉按钮/resolutionDropdownButton", "wait 10", "click 150%", "wait 10", "quit",
            }).ToArray());
            // The choices are kept in EditorSetting.json under the home's program folder, with the
            // resolution's height as 768 and 150% stored as the factor 1.5.
            var setting = File.ReadAllText(Path.Combine(home, "万彩3D", "EditorSetting.json"));
            Assert.Contains("\"ResolutionHeight\":768", setting);
            Assert.Contains("\"UIScale\":1.5", setting);
            var output = RunScriptAt(home, login.Concat(new[] { "wait 30", "dump 分辨率下拉按钮", "quit" }).ToArray());
            // After a restart, the drop-down's dump must end with the kept height and scale, as in
            // "X 768 / 1.5X".
            Assert.Contains("X 768 / 1.5X", output.Substring(output.IndexOf("[script] > dump", StringComparison.Ordinal)));
        }
        finally
        {
            Directory.Delete(home, true);
        }
    }
}
