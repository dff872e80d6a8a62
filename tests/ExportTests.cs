using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using RenderHeads.Media.AVProMovieCapture;
using UnityEngine;
using Xunit;

/// <summary>The export's capture: the output module's capture component records the frames of the timeline into a video file.</summary>
public class ExportTests : EngineTest
{
    /// <summary>The capture component as the output module sets it up: the render cameras, then the export page's size and rate.</summary>
    static VisionVideoCapturePro Capture(int width, int height, CaptureBase.FrameRate rate)
    {
        var capture = new GameObject("[Video Capture Pro]").AddComponent<VisionVideoCapturePro>();
        capture.SetCameras(new RendererCamera { camera = new GameObject("Main").AddComponent<Camera>(), Name = "Main" },
            new RendererCamera { camera = new GameObject("Main2D").AddComponent<Camera>(), DeepIndex = 1, Name = "Main2D" });
        capture._renderAntiAliasing = 8;
        capture._renderSize = new Vector2(width, height);
        capture._frameRate = rate;
        return capture;
    }

    static string Probe(string file)
    {
        var info = new ProcessStartInfo("ffprobe", $"-v error -show_entries stream=width,height,r_frame_rate,nb_frames:format=duration -of compact=p=0 \"{file}\"")
        { UseShellExecute = false, RedirectStandardOutput = true };
        using (var p = Process.Start(info)) return p.StandardOutput.ReadToEnd().Replace("\n", "|");
    }

    [Fact]
    public void ASecondCapturedAtTheExportRateIsAVideoOfThatSizeRateAndLength()
    {
        var capture = Capture(800, 450, CaptureBase.FrameRate.TwentyFive);
        Time.captureFramerate = 25;
        try
        {
            Assert.True(capture.StartCapture());
            // A second of frames at the capture rate: each frame's end sends one frame.
            PlayerLoop.RunFrames(25);
            capture.StopCapture();
        }
        finally { Time.captureFramerate = 0; }

        Assert.Equal("width=800|height=450|r_frame_rate=25/1|nb_frames=25|duration=1.000000|", Probe(capture.LastFilePath));
        File.Delete(capture.LastFilePath);
    }

    [Fact]
    public void ACancelledCaptureStopsAndLeavesNoFile()
    {
        var capture = Capture(320, 180, CaptureBase.FrameRate.Fifteen);
        Assert.True(capture.StartCapture());
        PlayerLoop.RunFrames(5);
        capture.CancelCapture();

        Assert.False(capture.IsCapturing());
        Assert.True(capture.CheckCaptureState(out _));
        Assert.False(File.Exists(capture.LastFilePath));
    }
}

/// <summary>The export and shortcut jobs, run from the start through the player with a script, as a user runs them.</summary>
public class ExportPlayerTests
{
    const string ToTheEditor = "wait-for 初始化主页界面 - 检查软件更新 finished\nwait 60\nclick \"evravel.login.main/Button (UGUI-FW)\"\n"
        + "click NewProject/button\nwait-for 初始化主页界面 - 结束设置 finished\n";

    static string Run(string script, Action<string> desktop = null)
    {
        // A user's home has a desktop, where the save browser opens.
        var (code, output) = StartTests.RunScript(script, home =>
        {
            var folder = Directory.CreateDirectory(Path.Combine(home, "Desktop")).FullName;
            desktop?.Invoke(folder);
        });
        Assert.True(code == 0, output);
        return output;
    }

    static string Dump(string output, int index, string action = "dump") =>
        output.Split(new[] { "[script] > " + action }, StringSplitOptions.None)[index + 1].Split(new[] { "[script] >" }, StringSplitOptions.None)[0];

    [Fact]
    public void TheExportPageWritesTheProjectAtTheChosenRateAndSizeAndRefusesPlanOptionsToAnUnsignedUser()
    {
        var dir = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        var file = Path.Combine(dir, "out.mp4");
        // The project of the editor's jobs: a model imported from the desktop, a canvas with a text, and a
        // three-second tone imported through the file menu's audio import.
        const string MakeTheProject = "click Button-是\nclick 文件\nclick \"导入模型 - FBX\"\nclick fileTypeDropdown\nclick \"Item 1: 所有文件(*.*)\"\n"
            + "double-click house.obj\nwait-for 3D对象加载完毕\nclick Navigation Bar/导航/createAnimation\nwait 100\nclick 类型选择器/画布\nwait 60\n"
            + "click 画布资源绘制器/Button-6px-2(Clone)\nwait 60\nclick [DisplayBlock]\nwait 60\nclick [DisplayBlock]\nwait 60\nclick buttonsViewUI/view/prefab(Clone)\n"
            + "wait-for 激活文本样式资源列表\nwait 30\nclick AddTextButton(Clone)\nwait 60\nclick CanvasEditorTip/exit\nwait 60\n"
            + "click 编辑器菜单/文件\nwait 20\nclick \"导入音频 - MP3\"\nwait 60\nclick tone.mp3/fileItemButton\nwait 10\nclick StatusBar/open\nwait 200\nscene [3DRoot]\n";
        // 25 FPS and 720P are free; 30 FPS (particularly) and 1080 (vip) open the sign-in window instead.
        var output = Run(ToTheEditor + MakeTheProject + "click exportVideo\nwait 30\nclick ExportCheckToggleBlock#6\nclick ExportCheckToggleBlock#7\nwait 30\ndump\n"
            + "click \"evravel.login.main/Button (UGUI-FW)\"\nclick ExportCheckToggleBlock#12\nclick ExportCheckToggleBlock#13\nwait 30\ndump\n"
            + $"type ExportPreviewBar/path {file}\nclick ExportButtonBlock\nwait-for \"Stop player\" 20000\nwait 300\ndump 视频输出进度盒子\nclick 视频输出进度盒子/opt1\nclick 视频输出进度盒子/opt2\nwait 30\nquit\n",
            desktop =>
            {
                Process.Start("ffmpeg", $"-v error -f lavfi -i sine=frequency=440:duration=3 \"{Path.Combine(desktop, "tone.mp3")}\"").WaitForExit();
                File.WriteAllText(Path.Combine(desktop, "house.obj"), "v 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 3\n");
            });
        Assert.Matches(@"house .*\n.*\n\s+新建画布 ", output);
        Assert.Contains("注册文本内容", output);
        Assert.Contains("tone position", output);
        Assert.Contains("evravel.login.main", Dump(output, 0));
        Assert.Contains("evravel.login.main", Dump(output, 1));
        Assert.Contains("result text=\"恭喜, 输出完成 !\"", Dump(output, 2));
        // The project's length, thirty seconds, at 25 frames a second and the 720P size, with the tone as its sound.
        Assert.Matches(@"^codec_type=video\|width=1280\|height=720\|r_frame_rate=25/1\|nb_frames=750\|codec_type=audio\|.*\|duration=30\.000000\|$", Probe(file));
        // 打开位置 and 查看视频 run the system's file explorer (the stand-in prints what it is asked), the first selecting the file, the second opening it.
        var shown = output.Substring(output.IndexOf("[script] > click 视频输出进度盒子/opt1", StringComparison.Ordinal));
        Assert.Contains($"[explorer] select {file} in {dir}", shown);
        Assert.Contains("[explorer] open " + file, shown);
        Assert.DoesNotContain("Exception", shown);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void AnUnwritableFolderFailsThroughTheProgressBoxAndACancelledRetryLeavesNoFile()
    {
        var dir = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N"));
        var videos = Directory.CreateDirectory(Path.Combine(dir, "videos")).FullName;
        // The chosen folder is a file, so the video can't be written there.
        File.WriteAllText(Path.Combine(dir, "blocker"), "");
        var output = Run(ToTheEditor + "click Button-是\nclick exportVideo\nwait 30\n"
            + $"type ExportPreviewBar/path {Path.Combine(dir, "blocker", "out.mp4")}\nclick ExportButtonBlock\nwait-for \"Stop player\" 20000\nwait 300\ndump 视频输出进度盒子\n"
            + "click 视频输出进度盒子/opt2\nwait-for audioType\nwait 100\ndump 视频输出进度盒子\nclick 视频输出进度盒子/Close\nwait 10\nclick Button-是\nwait 30\ndump\nquit\n",
            // The capture's own file goes to the user's video folder, here one the test can look into.
            desktop => File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(desktop, "..", ".config")).FullName, "user-dirs.dirs"), $"XDG_VIDEOS_DIR=\"{videos}\"\n"));
        Assert.Contains("result text=\"视频文件无法写入:\\n" + Path.Combine(dir, "blocker", "out.mp4"), Dump(output, 0));
        // 重新输出 starts the export again; closing the box, confirmed, cancels it.
        Assert.Contains("message text=\"视频渲染中", Dump(output, 1));
        Assert.DoesNotContain("视频输出进度盒子", Dump(output, 2));
        Assert.Empty(Directory.GetFiles(videos));
        Directory.Delete(dir, true);
    }

    static string Probe(string file)
    {
        var info = new ProcessStartInfo("ffprobe", $"-v error -show_entries stream=codec_type,width,height,r_frame_rate,nb_frames:format=duration -of compact=p=0 \"{file}\"")
        { UseShellExecute = false, RedirectStandardOutput = true };
        using (var p = Process.Start(info)) return p.StandardOutput.ReadToEnd().Replace("\n", "|");
    }

    [Fact]
    public void ShortcutKeysOfTheTableActButNotWhileATextFieldHasTheFocus()
    {
        const string ImportTheModel = "click 文件\nclick \"导入模型 - FBX\"\nclick fileTypeDropdown\nclick \"Item 1: 所有文件(*.*)\"\n"
            + "double-click house.obj\nwait-for 3D对象加载完毕\nwait 30\n";
        // Typing in the selected model's X field: copy, paste and play go to the text.
        const string TypeWithShortcuts = "click Property_Position/X/input\nkey ctrl+C\nkey ctrl+V\nkey Space\nwait 30\ndump PlayerButtonBlock\ntype Property_Position/X/input 0\n";
        // 旋转视角: a drag with the right button turns the stage's camera.
        const string TurnTheView = "click Button-是\nwait 30\nscene [摄像机]\nright-drag [DisplayBlock] 100 0\nwait 10\nscene [摄像机]\n";
        var output = Run(ToTheEditor + TurnTheView + ImportTheModel + TypeWithShortcuts
            + "key ctrl+C\nkey ctrl+V\nwait-for 准备重新放置位置\nclick [DisplayBlock]\nwait 10\nkey ctrl+Z\nwait 10\nscene [3D对象]\nkey ctrl+Y\nwait 10\nscene [3D对象]\n"
            + "click PlayerButtonBlock/playBtn\nwait 30\nkey Space\nwait 10\ndump PlayerButtonBlock\nkey Space\nwait 10\ndump PlayerButtonBlock\nkey Delete\nwait 10\n"
            + "key ctrl+S\nwait 60\ndump StatusBar\nclick StatusBar/save\nwait 60\nkey ctrl+O\nwait 60\ndump StatusBar\nclick 帮助按钮\nwait 60\ndump 帮助信息面板\nquit\n",
            desktop => File.WriteAllText(Path.Combine(desktop, "house.obj"), "v 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 3\n"));
        Assert.Matches(@"rotation=\([\d.]+, 0, 0\)", Dump(output, 0, "scene"));
        Assert.Matches(@"rotation=\([\d.]+, [1-9][\d.]*, ", Dump(output, 1, "scene"));
        Assert.DoesNotContain("pauseBtn", Dump(output, 0));
        Assert.Single(output.Split(new[] { "内容加载完成, 准备重新放置位置" }, StringSplitOptions.None).Skip(1));
        // Once the edit ends, ctrl+C and ctrl+V copy the model and place its copy; ctrl+Z takes it away and ctrl+Y puts it back.
        Assert.DoesNotContain("house_1", Dump(output, 2, "scene"));
        Assert.Contains("house_1", Dump(output, 3, "scene"));
        // Space pauses the playing timeline, and plays it again.
        Assert.DoesNotContain("pauseBtn", Dump(output, 1));
        Assert.Contains("pauseBtn", Dump(output, 2));
        // Delete reaches the editor's delete, which finds nothing selected after the copy was placed.
        Assert.Contains("未找到要删除的对象", output);
        // ctrl+S opens the save browser for the unsaved project, and its save writes it; ctrl+O opens the open browser.
        Assert.Contains("fileNameInputField input=\"未命名-星图3D工程\"", Dump(output, 3));
        Assert.Contains("[MessageBox] : 保存完成!", output);
        Assert.Contains("open interactable=True", Dump(output, 4));
        // The help button beside the resources shows the shortcut table.
        Assert.Contains("keyName text=\"保存\"", Dump(output, 5));
    }
}
