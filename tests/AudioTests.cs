using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using NAudio.Wave;
using PeldaRel;
using PeldaRel.Common;
using PeldaRel.UI;
using PeldaRel.Medias.Audio;
using UnityEngine;
using Xunit;

/// <summary>
/// The sound jobs that run without the editor page, each in a temp working folder laid out as the program's install
/// folder (Managed/ffmpeg.exe runs Debian's ffmpeg; the mixing tool and the bundled files beside the program). The
/// audio files are made by ffmpeg.
/// </summary>
public class AudioTests : EngineTest, IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "audio-tests-" + Guid.NewGuid().ToString("N"));
    readonly string oldDir = Environment.CurrentDirectory;

    public AudioTests()
    {
        Directory.CreateDirectory(Path.Combine(dir, "Managed"));
        Directory.CreateDirectory(Path.Combine(dir, "Temp"));
        Environment.CurrentDirectory = dir;
        Run("ln", $"-s /usr/bin/ffmpeg \"{Path.Combine(dir, "Managed", "ffmpeg.exe")}\"");
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Managed", "MixingAudio.exe"), Path.Combine(dir, "Managed", "MixingAudio.exe"));
    }

    void IDisposable.Dispose()
    {
        Dispose();
        Environment.CurrentDirectory = oldDir;
        Directory.Delete(dir, true);
    }

    static void Run(string file, string args)
    {
        var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardError = true });
        p.StandardError.ReadToEnd();
        p.WaitForExit();
        Assert.Equal(0, p.ExitCode);
    }

    /// <summary>A stereo 44.1 kHz tone of the given seconds, written by ffmpeg in the format of the file's extension.</summary>
    string Tone(string file, double seconds)
    {
        Run("/usr/bin/ffmpeg", $"-hide_banner -loglevel error -f lavfi -i sine=frequency=440:duration={seconds} -ac 2 -ar 44100 \"{file}\"");
        return file;
    }

    /// <summary>The root mean square of the samples between the two times.</summary>
    static double Level(AudioFileReader wave, double from, double to)
    {
        wave.CurrentTime = TimeSpan.FromSeconds(from);
        var samples = new float[(int)((to - from) * wave.WaveFormat.SampleRate) * wave.WaveFormat.Channels];
        var n = wave.Read(samples, 0, samples.Length);
        return Math.Sqrt(samples.Take(n).Sum(x => (double)x * x) / n);
    }

    [Fact]
    public void MixDownPlacesAnMp3AndAWavAtTheirStartsWithTheirVolumes()
    {
        Tone("Temp/song.mp3", 2);
        Tone("Temp/tone.wav", 1);
        AudioMixNAudio.Process(new List<AudioMixOption>
        {
            new AudioMixOption("song.mp3", 0) { start = 0, end = 2, volume = 1 },
            new AudioMixOption("tone.wav", 0) { start = 3, end = 4, volume = 0.5f },
        });
        using (var mixed = new AudioFileReader("Temp\\mxaudio.wav"))
        {
            Assert.InRange(mixed.TotalTime.TotalSeconds, 3.95, 4.05);
            var song = Level(mixed, 0.2, 1.8);
            Assert.InRange(song, 0.05, 0.15);
            Assert.InRange(Level(mixed, 2.2, 2.8), 0, 0.001);
            Assert.InRange(Level(mixed, 3.2, 3.8) / song, 0.45, 0.55);
        }
    }

    [Fact]
    public void TheMixerSelfTestPassesThroughItsOwnCheckAndFailsWithoutTheBundledSilence()
    {
        (bool done, string log)? result = null;
        AudioMixerTest.TestAudioMixxing((done, log) => result = result ?? (done, log));
        Assert.True(PlayerLoop.RunUntil(() => result != null, 20));
        Assert.Equal((false, "未能找到静音音频文件, 请检查路径是否正确."), result.Value);

        Directory.CreateDirectory(Path.Combine(dir, "Data_RT", "Bundled"));
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data_RT", "Bundled", "muted.wav"), Path.Combine(dir, "Data_RT", "Bundled", "muted.wav"));
        result = null;
        AudioMixerTest.TestAudioMixxing((done, log) => result = result ?? (done, log));
        Assert.True(PlayerLoop.RunUntil(() => result != null, 20));
        Assert.Equal((true, "success"), result.Value);
        Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes("Temp\\mxaudio.wav"), 0, 4));
    }
}

/// <summary>The speech jobs up to their sign-in check, on the home page's overlay (nobody signs in here).</summary>
public class SpeechSignInTests : EngineTest, IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "speech-tests-" + Guid.NewGuid().ToString("N"));
    readonly PeldaRelProgram oldProgram = AM3D.program;
    readonly string oldRoot = Storage.DocumentRoot;

    public SpeechSignInTests()
    {
        Directory.CreateDirectory(dir);
        var handler = CoroutineProcessor.exceptionHandler;
        AM3D.program = new PeldaRelProgram();
        CoroutineProcessor.exceptionHandler = handler;
        Storage.DocumentRoot = dir;
        AM3D.program.App.Setting.AddFromFolder<QualaDex.Serializable.ColorProfile>("Settings");
        ResMgr.Init();
    }

    void IDisposable.Dispose()
    {
        Dispose();
        AM3D.program = oldProgram;
        Storage.DocumentRoot = oldRoot;
        Directory.Delete(dir, true);
    }

    [Fact]
    public void AskingForSpeechUnsignedOpensTheSignInWindowAndNoTokenIsMade()
    {
        Assert.True(PlayerLoop.RunUntil(() => GlobalCanvas.Singleton != null && GameObject.Find("Mask") != null));
        Assert.False(AccountCenter.IsLogin);
        GlobalCanvas.Singleton.OpenTTSWindow();
        PlayerLoop.RunFrames(3);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<LoginwindowUI>());
        Assert.False(GlobalCanvas.Singleton.IsTTSPanelRunning);
        // the speech service's token of a user who has not signed in is empty, and no server is asked for it
        Assert.Equal("", Evravel.TTS.Data.EvravelUtil.GetToken(AccountCenter.User?.ID.ToString(), _ => { }).data.token);
    }
}

/// <summary>The sound jobs on the editor, run from the start through the player with a script, as a user runs them.</summary>
public class AudioScriptTests
{
    /// <summary>From the start to the editor of a new blank project, all its modules started.</summary>
    internal const string ToTheEditor = "wait-for 初始化主页界面 - 检查软件更新 finished\nwait 60\nclick evravel.login.main/Button (UGUI-FW)\n"
        + "wait-for 初始化主页界面 - 自动登录 finished\nwait-for 初始化主页界面 - 检查公告 finished\nwait 60\nclick Button-是\n"
        + "wait-for 音频输出功能测试成功 60000\nwait-for The drive name does not exist 60000\nwait 60\nclick Button-是\n"
        + "wait-for 初始化主页界面 - 结束设置 finished\nclick NewProject/button\nwait-for 初始化编辑器全局UI finished\nwait 300\n"
        + "click Button-是\nwait-for ShortcutKeyModule)\nwait 60\n";

    /// <summary>文件 > 导入音频 - MP3, the file named in the program's file browser (at the desktop).</summary>
    static string Import(string file) => $"click 文件\nwait 10\nclick 导入音频 - MP3\nwait 30\ntype fileNameInputField {file}\nclick StatusBar/open\nwait 200\n";

    static void Tone(string file, double seconds)
    {
        var p = Process.Start(new ProcessStartInfo("/usr/bin/ffmpeg", $"-hide_banner -loglevel error -f lavfi -i sine=frequency=440:duration={seconds} -ac 2 -ar 44100 \"{file}\"") { UseShellExecute = false });
        p.WaitForExit();
        Assert.Equal(0, p.ExitCode);
    }

    /// <summary>
    /// With the services' replacement running (its notice closed at the start), 编辑 > 编辑背景音乐 shows the library's
    /// 音频 tab, whose music, downloaded and added, becomes an audio object too.
    /// </summary>
    [Fact]
    public void AWavAndAnMp3BecomeAudioObjectsATextFileFailsThroughTheImportErrorAddingNothingAndTheLibrarysMusicIsSet()
    {
        var script = ToTheEditor.Replace("wait-for 初始化主页界面 - 检查公告 finished\n", "wait-for 显示公告\nwait 100\nclick Notification Window/Button (UGUI-FW)\nwait-for 初始化主页界面 - 检查公告 finished\n")
            + Import("tone.wav") + Import("song.mp3") + Import("notes.txt") + "dump 信息盒子 - BTNS\nclick Button-是\nwait 30\n"
            + "click 编辑\nwait 10\nclick 编辑背景音乐\nwait-for-object 晨光/AudioStateTracker(Clone)/downloadButton\nwait 200\nclick 晨光/AudioStateTracker(Clone)/downloadButton\nwait-for 完成音频的meta生成\n"
            + "click 晨光/AudioStateTracker(Clone)/addButton\nwait 300\nscene\nquit\n";
        int code;
        string output;
        using (var server = TestServers.StartAssetServer())
            (code, output) = StartTests.RunScript(script, home =>
            {
                var desk = Directory.CreateDirectory(Path.Combine(home, "Desktop")).FullName;
                Tone(Path.Combine(desk, "tone.wav"), 2);
                Tone(Path.Combine(desk, "song.mp3"), 3);
                File.WriteAllText(Path.Combine(desk, "notes.txt"), "not audio");
            }, server.Address);
        Assert.True(code == 0, output);
        Assert.Contains("导入音频失败", output.Substring(output.IndexOf("[script] > dump", StringComparison.Ordinal)));
        var scene = output.Substring(output.IndexOf("[script] > scene", StringComparison.Ordinal));
        Assert.Contains("tone position=(0, 0, 0) rotation=(0, 0, 0) scale=(1, 1, 1) [AudioBehaviourLocalAudio, AudioSource]", scene);
        Assert.Contains("song position=(0, 0, 0) rotation=(0, 0, 0) scale=(1, 1, 1) [AudioBehaviourLocalAudio, AudioSource]", scene);
        Assert.DoesNotContain(" notes position", scene);
        Assert.Contains("晨光 position=(0, 0, 0) rotation=(0, 0, 0) scale=(1, 1, 1) [AudioBehaviourLocalAudio, AudioSource]", scene);
    }

    [Fact]
    public void AClipMovedAndTrimmedOnTheTimelinePlaysAtItsNewStartIsMixedDownSoAndIsDeleted()
    {
        string desk = null;
        var script = ToTheEditor + Import("tone.wav") + Import("song.mp3") + "click createAnimation\nwait 300\nclick 音频-tone\nwait 30\n"
            + "drag TimelineEditableCaret/mainCap 100 0\nwait 30\ndrag TimelineEditableCaret/rightCap -100 0\nwait 30\nclick playBtn\nwait-for \"Play tone\" 600\nclick pauseBtn\ndump EditorFunctions\n"
            + "click 测试\nwait 10\nclick 测试-输出音频\nwait-for 输出音频至\nwait 100\ntype fileNameInputField mixed\nclick StatusBar/save\nwait 60\n"
            + "click 音频-tone\nwait 30\nclick 删除当前片段/btn\nwait 30\nscene [音频]\nquit\n";
        var (code, output) = StartTests.RunScript(script, home =>
        {
            desk = Directory.CreateDirectory(Path.Combine(home, "Desktop")).FullName;
            Tone(Path.Combine(desk, "tone.wav"), 2);
            Tone(Path.Combine(desk, "song.mp3"), 1);
        }, keep: home =>
        {
            // the tone moved 100 pixels on (0.35 s at the timeline's scale), then its end 100 pixels back: the mix ends
            // with it at 2 s (the save browser names the mix's WAV .mp3)
            using (var mixed = new WaveFileReader(Path.Combine(home, "Desktop", "mixed.mp3")))
                Assert.InRange(mixed.TotalTime.TotalSeconds, 1.95, 2.05);
        }, options: "-debug");
        Assert.True(code == 0, output);
        Assert.Matches("时间 text=\"00:00\\.3[3-7]", output.Substring(output.IndexOf("[script] > dump", StringComparison.Ordinal)));
        Assert.DoesNotContain("tone position", output.Substring(output.IndexOf("[script] > scene", StringComparison.Ordinal)));
    }
}

public class SubtitleScriptTests
{
    [Fact]
    public void ASubtitleIsCreatedTypedDividedAtItsLineBreakAndSavedInTheProject()
    {
        var script = AudioScriptTests.ToTheEditor + "click 编辑\nwait 10\nclick 编辑字幕\nwait 60\nclick createFirstSubtitle\nwait 30\n"
            + "type txtInputField 你好世界\\n再见\nwait 10\nclick divideParagraph\nwait 30\ndump SubtitleListPanelUI\nclick 字幕外观\nwait 30\ndump 字幕设置\n"
            + "click 文件\nwait 10\nclick 保存项目\nwait 60\ntype fileNameInputField 字幕工程\nclick StatusBar/save\nwait 300\nquit\n";
        string saved = null;
        var (code, output) = StartTests.RunScript(script, home => saved = Path.Combine(Directory.CreateDirectory(Path.Combine(home, "Desktop")).FullName, "字幕工程.vscene"));
        Assert.True(code == 0, output);
        var list = output.Split(new[] { "[script] > dump" }, StringSplitOptions.None)[1];
        // the text's length shares the clip's 1.5 s: four characters and the break, then two
        Assert.Contains("durationLabel text=\"00:00.00/00:00.85\"", list);
        Assert.Contains("txtInputField input=\"你好世界\"", list);
        Assert.Contains("durationLabel text=\"00:00.85/00:01.28\"", list);
        Assert.Contains("txtInputField input=\"再见\"", list);
        Assert.Contains("内容分段完毕", output);
        Assert.Contains("-subtitle.json", output.Substring(output.IndexOf("保存完成", StringComparison.Ordinal)));
        Assert.DoesNotContain("SettingSubTab", output);
    }

    /// <summary>
    /// A subtitle typed, one inserted after it and one after that, the first deleted and one inserted before the second
    /// (into the gap from 0), its colour (picker), bold, size and height (position button) set on 字幕外观; saved, and read back when the project is opened again.
    /// Played, the subtitle player shows the line at its time; the row's dubbing button stops at the sign-in check.
    /// </summary>
    [Fact]
    public void SubtitlesInsertedDeletedAndStyledAreReadBackWhenTheProjectOpensAgainAndTheirDubbingMeetsTheSignIn()
    {
        var script = AudioScriptTests.ToTheEditor + "click 编辑\nwait 10\nclick 编辑字幕\nwait 60\nclick createFirstSubtitle\nwait 30\n"
            + "type txtInputField 第一\nwait 10\nclick InsertAfter\nwait 30\nclick InsertAfter#2\nwait 30\ntype txtInputField#3 第三\nclick delete\nwait 30\n"
            + "click add\nwait 30\ndump SubtitleListPanelUI\nclick tts\nwait 30\ndump evravel.login.main\nclick evravel.login.main/Button (UGUI-FW)\nclick 字幕外观\nwait 30\nclick SubtitlesSettingPanel/font/font/colorCon/icon\nwait 30\n"
            + "type ARGBColorPnl/hex/input FF0000\nwait 30\nclick SubtitlesSettingPanel/font/font/styleCon/Bold\nwait 10\nclick SubtitlesSettingPanel/position/position/btn/up\nwait 10\n"
            + "type SubtitlesSettingPanel/font/font/sizeCon/input 40\nwait 10\nclick playBtn\nwait 210\nclick pauseBtn\ndump \"[SRT PLAYER]\"\nkey ctrl+S\nwait 60\ntype fileNameInputField 字幕\nclick StatusBar/save\n"
            + "wait-for 保存完成\nwait 60\nclick Button-主页\nwait-for 初始化主页界面 - <---清理UI遮挡板 finished\nwait 100\nclick OpenProject/button\nwait 60\n"
            + "type fileNameInputField 字幕.vscene\nclick StatusBar/open\nwait-for 初始化主页界面 - 初始化完成 finished\nwait 100\n"
            + "click 编辑\nwait 10\nclick 编辑字幕\nwait 60\ndump SubtitleListPanelUI\nclick 字幕外观\nwait 30\ndump SubtitlesSettingPanel\nclick SubtitlesSettingPanel/font/font/colorCon/icon\nwait 30\ndump ARGBColorPnl/hex\nquit\n";
        var (code, output) = StartTests.RunScript(script, home => Directory.CreateDirectory(Path.Combine(home, "Desktop")));
        Assert.True(code == 0, output);
        Assert.DoesNotContain("Exception: ", output.Substring(output.IndexOf("click createFirstSubtitle", StringComparison.Ordinal)));
        var dumps = output.Split(new[] { "[script] > dump SubtitleListPanelUI" }, StringSplitOptions.None);
        foreach (var list in new[] { dumps[1], dumps[2] })
        {
            Assert.Contains("durationLabel text=\"00:00.00/00:01.50\"", list);
            Assert.Contains("durationLabel text=\"00:01.51/00:03.01\"", list);
            Assert.Contains("durationLabel text=\"00:03.02/00:04.52\"", list);
            Assert.Contains("txtInputField input=\"第三\"", list);
            Assert.DoesNotContain("第一", list);
        }
        // played to 3.5 s, the subtitle player shows the third line
        Assert.Contains("[SRT_TMPRo_TEXTCOMPONENT] text=\"第三\"", output.Substring(output.IndexOf("[script] > dump \"[SRT PLAYER]\"", StringComparison.Ordinal)));
        // the row's dubbing button, for a user who has not signed in, opens the sign-in window
        Assert.Contains("BrowserView", output.Substring(output.IndexOf("[script] > dump evravel.login.main", StringComparison.Ordinal)));
        var style = output.Substring(output.IndexOf("[script] > dump SubtitlesSettingPanel", StringComparison.Ordinal));
        Assert.Contains("input input=\"40\"", style);
        Assert.Contains("input input=\"90%\"", style);
        // the colour drawn in the picker and the bold button restyle the subtitle (its font drawn again), and the colour is read back
        Assert.Contains("未指定字体", output.Substring(output.IndexOf("styleCon/Bold", StringComparison.Ordinal)).Split(new[] { "[script] > wait 10" }, StringSplitOptions.None)[0]);
        Assert.Contains("input input=\"FF0000\"", style.Substring(style.IndexOf("[script] > dump ARGBColorPnl/hex", StringComparison.Ordinal)));
    }
}
