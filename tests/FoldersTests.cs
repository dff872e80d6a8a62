/*
 * Unit tests for standalone helpers: timeline edge snapping, ffmpeg log parsing and command
 * building, real ffmpeg runs, the on-disk cache tree, and UI components assembled in code. The
 * ffmpeg run tests share one fixture. It builds a temp working folder holding a Managed/ffmpeg.exe
 * link to the system ffmpeg and a generated one-second clip. Each test switches the process's
 * current directory to that folder and restores it on dispose. UI tests derive from EngineTest,
 * wire prefab-like objects with FolderPrefab's Child and Set, and step frames with
 * PlayerLoop.RunFrames before asserting.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using FFMPEG.Helper;
using FFmpegWrapper;
using UnityEngine;
using UnityEngine.UI;
using Vision.MovieDirector;
using Xunit;
using static FolderPrefab;

public class AABBHitTestTests
{
    [Fact]
    public void DraggedEdgeSnapsToTheNeighbourItRunsInto()
    {
        // The snaps below show the clip occupying 10 to 20; TestHit takes the edge's old and new
        // positions and returns the position it settles at through p.
        var clip = new AABB.Object(10, 20);
        // forward onto the clip: stops at its start; backward: at its end
        Assert.True(AABB.HitTest.TestHit(0, 15, clip, out var p));
        Assert.Equal(10, p);
        Assert.True(AABB.HitTest.TestHit(30, 15, clip, out p));
        Assert.Equal(20, p);
        // jumping over the whole clip still hits it
        Assert.True(AABB.HitTest.TestHit(0, 30, clip, out p));
        Assert.Equal(10, p);
        // no overlap: the edge goes where it was dragged; touching ends do not count
        Assert.False(AABB.HitTest.TestHit(0, 10, clip, out p));
        // On a miss, p still receives the target position, here 10, so a caller can use p either
        // way.
        Assert.Equal(10, p);
    }

    [Fact]
    public void AClipWithNegativeLengthIsNormalisedBeforeSnapping()
    {
        // ContentEditorGUI writes start and length directly, so the length can be negative
        var clip = new AABB.Object(0, 0) { start = 20, length = -10 };
        // Start 20 with length -10 covers 10 to 20; TestHit rewrites the clip itself to start 10,
        // length 10, then snaps the forward drag from 0 to 15 onto the start at 10.
        Assert.True(AABB.HitTest.TestHit(0, 15, clip, out var p));
        Assert.Equal(10, p);
        Assert.Equal(10, clip.start);
        Assert.Equal(10, clip.length);
    }
}

public class FFmpegLogTests
{
    [Fact]
    public void TheDurationLineOfTheLogGivesTheLengthInSeconds()
    {
        // 00:01:30.50 is 1×60 + 30.5 = 90.5 seconds; the comparison checks three decimal places.
        Assert.True(FFmpegLogAnalyzer.tryReadDuration("  Duration: 00:01:30.50, start: 0.000000, bitrate: 1661 kb/s", out var sec));
        Assert.Equal(90.5f, sec, 3);
        // a progress line holds no Duration parameter
        Assert.False(FFmpegLogAnalyzer.tryReadDuration("frame=   25 fps=0.0 q=-1.0 size=384kB time=00:00:01.80 bitrate=1661.3kbits/s", out sec));
    }

    [Fact]
    public void UnderACommaDecimalLocaleTheLogAndTheMixersOptionsStillUseADot()
    {
        // German formats decimals with a comma; the original culture is restored in finally so
        // later tests on this thread keep theirs.
        var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            Assert.True(FFmpegLogAnalyzer.tryReadDuration("  Duration: 00:01:30.50, start: 0.000000, bitrate: 1661 kb/s", out var sec));
            Assert.Equal(90.5f, sec, 3);
            // The fade-in must be formatted as 0.2 whatever the thread culture, not as 0,2.
            Assert.Contains("|fade_in=0.2|", new AudioMixOption("a.wav", 0) { fadein = 0.2f }.ToString());
        }
        finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
    }

    [Fact]
    public void ParamsAreTheCommaPartsSplitAtTheFirstColon()
    {
        // Splitting on commas gives "Stream #0:0: Video: h264" and "size=384kB". Each part is
        // split only at its first colon, so the first keeps "0: Video: h264" as its value. The
        // second has no colon, so its whole text is the name and its value is null. Empty input
        // yields an empty array.
        var ps = FFmpegLogParam.ConvertToParams("Stream #0:0: Video: h264,size=384kB");
        Assert.Equal(2, ps.Length);
        Assert.Equal("Stream #0", ps[0].propertyName);
        Assert.Equal("0: Video: h264", ps[0].value);
        Assert.Equal("size=384kB", ps[1].propertyName);
        Assert.Null(ps[1].value);
        Assert.Empty(FFmpegLogParam.ConvertToParams(""));
    }
}

public class FFmpegCommandTests
{
    [Fact]
    public void FrameAndImageArrayArgumentsGiveFFmpegCommandLines()
    {
        var frame = new FrameExtraArgs { InputFile = "in.mp4", OutputFile = "f.png", StartTime = new FFmpegTime(3661.5f), Height = 144 };
        // 3661.5 seconds is 1 h 1 min 1.5 s, written as 01:01:01.500 before -i so ffmpeg seeks on
        // the input; height 144 becomes scale=-1:144, which lets ffmpeg pick the width that keeps
        // the aspect ratio.
        Assert.Equal("-hide_banner -ss 01:01:01.500 -i \"in.mp4\" -frames:v 1 -vf scale=-1:144 -y \"f.png\"", frame.ToString());

        // Of the three accelerators listed, only qsv reaches the expected command; the 2.5 frame
        // rate becomes an fps filter.
        var frames = new ImageArrayExtraArgs(new FFmpegTime(1), null, "in.mp4", "out/frame_%06d.png", 2.5f)
        {
            Hwaccels = new[] { "vdpau", "qsv", "cuda" }
        };
        Assert.Equal("-hide_banner -hwaccel qsv -ss 00:00:01.000 -i \"in.mp4\" -vf fps=2.5 -y \"out/frame_%06d.png\"", frames.GetFFmpegCommand());
        // With every optional argument null, the command is just input, overwrite flag and output.
        Assert.Equal("-hide_banner -i \"in.mp4\" -y \"o.png\"", new ImageArrayExtraArgs(null, null, "in.mp4", "o.png", null).GetFFmpegCommand());
    }

    [Fact]
    public void DownResolutionChainsItsFiltersAndPutsTheHardwareDecoderBeforeTheInput()
    {
        var one = new Args { InputFilePath = "in.mp4", OutputFilePath = "out.mp4", Width = 640, Height = 360 };
        // Even a lone scale is written as a labelled -vf graph, and the command carries 1000k
        // video, 128k audio and 44100 Hz settings that the test never sets.
        Assert.Equal("-hide_banner -i \"in.mp4\" -vf \"[0:v]scale=640:360[scaled]\" -b:v 1000k -b:a 128k -ar 44100 -y \"out.mp4\"", one.CompleteFFmpegCMD());

        // The watermark path names a real temp file because a missing file is dropped from the
        // command, as checked below.
        var mark = Path.GetTempFileName();
        try
        {
            var chain = new Args
            {
                InputFilePath = "in.mp4", OutputFilePath = "out.mp4", Width = 640, Height = 360,
                IsCropped = true, Crop = new CropArgs { Width = 320, Height = 200, X = 4, Y = 8 },
                AddWatermark = true, Watermark = new WatermarkArgs { FileName = mark, Alignment = WatermarkAlignment.BottomLeft },
                Hwaccels = new[] { "cuda" },
            };
            // With cuda, the decoder flags come before -hide_banner and the input, and the encoder
            // becomes h264_nvenc. The filters chain through the labels scaled, cropped and
            // watermark. The watermark image is the second input, [1:v], placed 10 pixels from the
            // left and bottom for BottomLeft. -map takes the final label plus any audio from the
            // first input; 0:a? tolerates a file without audio.
            Assert.Equal("-hwaccel cuda -c:v h264_cuvid -hide_banner -i \"in.mp4\" -i \"" + mark + "\""
                + " -filter_complex \"[0:v]scale=640:360[scaled];[scaled]crop=320:200:4:8[cropped];[cropped][1:v]overlay=10:main_h-overlay_h-10[watermark]\""
                + " -map \"[watermark]\" -map 0:a? -c:v h264_nvenc -b:v 1000k -b:a 128k -ar 44100 -y \"out.mp4\"", chain.CompleteFFmpegCMD());
            // a watermark file that is missing is left out
            chain.Watermark.FileName = mark + ".missing";
            Assert.DoesNotContain("overlay", chain.CompleteFFmpegCMD());
        }
        finally { File.Delete(mark); }
    }
}

/// <summary>
/// FFMPEG_Util runs "Managed\ffmpeg.exe" from the working directory: here a temp working directory
/// holding Managed/ffmpeg.exe, a link to Debian's ffmpeg (Mono starts the path with '/' for '\').
/// </summary>
public sealed class FFmpegRunFixture : IDisposable
{
    /// <summary>
    /// Each fixture gets its own folder name, so repeated or parallel runs don't share files.
    /// </summary>
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "ffmpeg-run-" + Guid.NewGuid().ToString("N"));
    public string Video => Path.Combine(Dir, "clip.mp4");

    public FFmpegRunFixture()
    {
        Directory.CreateDirectory(Path.Combine(Dir, "Managed"));
        // The link is made with ln, so the fixture needs ln and /usr/bin/ffmpeg on the machine.
        Run("ln", $"-s /usr/bin/ffmpeg \"{Path.Combine(Dir, "Managed", "ffmpeg.exe")}\"");
        // A one-second 320x240, 25 fps test pattern with a 440 Hz tone; the run tests assert
        // against exactly these values.
        Run("/usr/bin/ffmpeg", "-hide_banner -loglevel error -f lavfi -i testsrc=size=320x240:rate=25:duration=1 "
            + $"-f lavfi -i sine=frequency=440:duration=1 -c:v mpeg4 -c:a aac -shortest \"{Video}\"");
    }

    static void Run(string file, string args)
    {
        var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false });
        p.WaitForExit();
        // A non-zero exit fails fixture construction and with it every test in the class.
        Assert.Equal(0, p.ExitCode);
    }

    public void Dispose() { Directory.Delete(Dir, true); }
}

public class FFmpegRunTests : IClassFixture<FFmpegRunFixture>, IDisposable
{
    readonly FFmpegRunFixture fx;
    /// <summary>
    /// Captured before the constructor changes the directory so Dispose can put it back; xUnit
    /// creates a new instance per test, so every test starts in the fixture folder.
    /// </summary>
    readonly string oldDir = Environment.CurrentDirectory;

    public FFmpegRunTests(FFmpegRunFixture fx)
    {
        this.fx = fx;
        Environment.CurrentDirectory = fx.Dir;
    }

    public void Dispose() { Environment.CurrentDirectory = oldDir; }

    [Fact]
    public void VideoMetadataIsReadFromFFmpegsInputReport()
    {
        Assert.True(FFMPEG_Util.TryParseVideoMeta(fx.Video, out var meta));
        Assert.Equal(1.0, meta.Duration.Value.TotalSeconds, 1);
        var video = meta.MainVideoStream;
        Assert.Equal((320, 240), (video.Width, video.Height));
        Assert.Equal(25.0, video.FrameRate);
        Assert.True(meta.TestAudioStream());
        // a board video saves its metadata as ffmpeg's text and parses it again when read
        VisionMetaExtension.Touch();
        var json = VisionHelper.ToJson(new PeldaRel.Datas.BoardVideo { meta = meta });
        var back = VisionHelper.ToObject<PeldaRel.Datas.BoardVideo>(json).meta;
        Assert.Equal(meta.Source, back.Source);
        Assert.Equal(320, back.MainVideoStream.Width);
        // the accelerators are listed without ffmpeg's heading
        var accels = FFMPEG_Util.TryReadFFmpegHardwareFeatures();
        Assert.DoesNotContain(accels, a => a.StartsWith("Hardware") || a != a.Trim());
        // a report longer than the pipe holds (400 tags) is read while ffmpeg writes it
        var tags = Path.Combine(fx.Dir, "tags.txt");
        // 400 lines of about 255 bytes each come to roughly 100 KB of metadata in ffmpeg's report.
        File.WriteAllLines(tags, new[] { ";FFMETADATA1" }.Concat(Enumerable.Range(0, 400).Select(i => $"k{i}=" + new string('a', 250))));
        var tagged = Path.Combine(fx.Dir, "tagged.mkv");
        Process.Start(new ProcessStartInfo("/usr/bin/ffmpeg", $"-loglevel error -i \"{fx.Video}\" -i \"{tags}\" -map_metadata 1 -c copy \"{tagged}\"") { UseShellExecute = false }).WaitForExit();
        // The parse runs on a task with a 60-second limit, so a read that stalls on the full pipe
        // fails the assert instead of blocking the test.
        var read = System.Threading.Tasks.Task.Run(() => FFMPEG_Util.TryParseVideoMeta(tagged, out _));
        Assert.True(read.Wait(TimeSpan.FromSeconds(60)) && read.Result);
    }

    [Fact]
    public void FramesAudioAndSmallerVideosAreWrittenByFFmpeg()
    {
        var log = new ConcurrentQueue<string>();
        bool exited = false;
        var thumb = Path.Combine(fx.Dir, "thumb.png");
        // The last argument 120 gives the frame's height; the 320x240 source keeps its 4:3 ratio,
        // so the frame is 160x120. The exit callback has run by the time the call returns.
        FFMPEG_Util.TryExtractAFrame(fx.Video, thumb, 0.5f, log.Enqueue, () => exited = true, false, null, 120);
        Assert.True(exited);
        Assert.True(FFMPEG_Util.TryParseVideoMeta(thumb, out var meta));
        Assert.Equal((160, 120), (meta.MainVideoStream.Width, meta.MainVideoStream.Height));

        var frames = Path.Combine(fx.Dir, "frames");
        // At 5 fps over one second, ffmpeg writes five or six numbered frames depending on
        // rounding at the clip's end, counting from frame_000001.
        FFMPEG_Util.ExtractFrames(fx.Video, frames, log.Enqueue, hw: false, fps: 5);
        Assert.InRange(Directory.GetFiles(frames, "frame_*.png").Length, 5, 6);
        Assert.True(File.Exists(Path.Combine(frames, "frame_000001.png")));

        var small = Path.Combine(fx.Dir, "small.mp4");
        FFMPEG_Util.DownResolution(new Args { InputFilePath = fx.Video, OutputFilePath = small, Width = 160, Height = 120 }, log.Enqueue);
        Assert.True(FFMPEG_Util.TryParseVideoMeta(small, out meta));
        Assert.Equal((160, 120), (meta.MainVideoStream.Width, meta.MainVideoStream.Height));

        var mp3 = Path.Combine(fx.Dir, "sound.mp3");
        // Extracting to mp3 leaves a file that has an audio stream and no video stream.
        FFMPEG_Util.TryExtractAudioFromVideo(fx.Video, mp3, "mp3", async: false);
        Assert.True(FFMPEG_Util.TryParseVideoMeta(mp3, out meta));
        Assert.True(meta.TestAudioStream());
        Assert.Null(meta.MainVideoStream);
        // All calls shared one log queue; at least one of them must have reported the running
        // line.
        Assert.Contains("ffmpeg Running", log);
    }
}

public class VisionFolderTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "vision-cache-" + Guid.NewGuid().ToString("N"));

    public void Dispose() { if (Directory.Exists(dir)) Directory.Delete(dir, true); }

    [Fact]
    public void TheCacheTreeCreatesFindsSavesAndRemovesFilesOnDisk()
    {
        // CreateOrFind hands back the same instance when the name repeats and null for an empty
        // name.
        var cache = WorkCache.Create(dir);
        var skies = VisionFolder.CreateOrFind(cache.Root, "Skies");
        Assert.Same(skies, VisionFolder.CreateOrFind(cache.Root, "Skies"));
        Assert.Null(VisionFolder.CreateOrFind(cache.Root, ""));
        skies.createFolderIfNotExist();
        Assert.True(Directory.Exists(Path.Combine(dir, "Skies")));

        var sky = new SkyboxConf { Title = "dawn", md5 = "d41d8" };
        skies.Add(sky);
        // Adding a file sets its paths from the folder chain, both absolute and relative to the
        // cache root; the file is named sky, not after its Title.
        Assert.Equal(Path.Combine(dir, "Skies", "sky.json"), sky.Path);
        Assert.Equal(Path.Combine("Skies", "sky.json"), sky.RelativePath);
        // Saving walks the tree from the root and writes each file as JSON at its Path.
        cache.Root.SaveRecursize();
        Assert.True(File.Exists(sky.Path));

        Assert.Contains("\"Title\":\"dawn\"", File.ReadAllText(sky.Path));

        // GetFiles(true) on the root finds nothing, while GetFiles(false) finds the file one
        // folder down, so true limits the search to the folder's own files.
        Assert.Empty(cache.Root.GetFiles(true));
        Assert.Same(sky, cache.Root.GetFiles(false).Single());
        cache.Root.FindAll((VisionFile f) => f.Name == "sky", out VisionFile[] found);
        Assert.Same(sky, found.Single());
        // AsyncFind returns a result whose obj holds the match, for files and for folders alike.
        Assert.Same(sky, skies.AsyncFind((VisionFile f) => f.Name == "sky").obj);
        Assert.Same(skies, cache.Root.AsyncFind((VisionFolder f) => f.Name == "Skies").obj);

        // Removing a file deletes it from disk as well as from the folder.
        skies.Remove(sky);
        Assert.False(File.Exists(Path.Combine(dir, "Skies", "sky.json")));
        Assert.Empty(skies.GetFiles(true));
    }
}

/// <summary>Builds what a prefab holds: child objects and the serialized fields that point at them.</summary>
static class FolderPrefab
{
    /// <summary>
    /// Creates a named child with a RectTransform under parent and adds the requested component to
    /// it.
    /// </summary>
    public static T Child<T>(Transform parent, string name) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Writes a private instance field by reflection on exactly the type given. GetField does not
    /// return non-public fields declared on base classes, so a base-class field needs that base
    /// type. A wrong name leaves GetField null, and SetValue then throws.
    /// </summary>
    public static void Set(object target, Type type, string field, object value) =>
        type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}

public class ColorPickerTests : EngineTest
{
    /// <summary>The picker window as its prefab holds it: a 100x100 saturation/brightness square.</summary>
    internal static Evravel.ColorPicker CreatePicker(out UserDetectable body, out InputField hex)
    {
        var root = new GameObject("ColorPicker", typeof(RectTransform));
        var window = new GameObject("window", typeof(RectTransform)).transform;
        window.SetParent(root.transform);
        var picker = root.AddComponent<Evravel.ColorPicker>();
        picker.Xmax = picker.Ymax = 100;
        body = Child<UserDetectable>(window, "body");
        hex = Child<InputField>(window, "hex");
        var square = Child<UnityEngine.UI.Image>(window, "sv");
        // The drag handle sits inside the square and gets an Image of its own.
        var handle = Child<ColorPickerDragHandle>(square.transform, "handle");
        handle.gameObject.AddComponent<UnityEngine.UI.Image>();
        // Private field names paired with the objects to wire into them.
        var fields = new (string name, object value)[]
        {
            ("svImage", square), ("hue", Child<Slider>(window, "hue")), ("alpha", Child<Slider>(window, "alpha")),
            ("HexInputField", hex), ("Handle", handle),
            ("ColorDisplay", Child<UnityEngine.UI.Image>(window, "display")), ("TakeAnSnap", Child<Button>(window, "snap")),
            ("CloseButton", Child<Button>(window, "close")), ("PickerBody", body),
        };
        foreach (var (name, value) in fields)
            Set(picker, typeof(Evravel.ColorPicker), name, value);
        return picker;
    }

    [Fact]
    public void HexEntryIsCleanedExpandedAndShownWithTheAlphaPercentage()
    {
        var picker = CreatePicker(out _, out var hex);
        // After one frame the picker is the shared Picker and is inactive until SetOn shows it.
        PlayerLoop.RunFrames(1);
        Assert.Same(picker, Evravel.ColorPicker.Picker);
        Assert.False(picker.gameObject.activeSelf);

        picker.SetOn(Color.red);
        // typing keeps the hex digits before the first space, upper-cased, after one '#'
        hex.text = "zz#f0f 99%";
        Assert.Equal("#F0F", hex.text);
        // submitting doubles each digit of a three-digit colour
        hex.onEndEdit.Invoke(hex.text);
        Assert.Equal("#FF00FF     100%", picker.GetColorString());
        var c = picker.GetColor(true);
        Assert.Equal((1f, 0f, 1f, 1f), (c.r, c.g, c.b, c.a));
        // A single digit is repeated to six, giving #444444, and the alpha part stays at 100%.
        hex.onEndEdit.Invoke("4");
        Assert.Equal("#444444     100%", picker.GetColorString());
    }

    [Fact]
    public void AClickOutsideThePickerBodyClosesIt()
    {
        var picker = CreatePicker(out var body, out _);
        PlayerLoop.RunFrames(1);
        picker.SetOn(Color.white);
        // A new RectTransform is 100 by 100 and centred on its position, so an offset of 10,10 is
        // inside the body and 300,0 is outside it.
        Input.mousePosition = body.transform.position + new Vector3(10, 10);
        // The handler reads the pointer from Input.mousePosition, so the test sets that and passes
        // no event data.
        picker.OnPointerClick(null);
        Assert.True(picker.gameObject.activeSelf);
        Input.mousePosition = body.transform.position + new Vector3(300, 0);
        picker.OnPointerClick(null);
        Assert.False(picker.gameObject.activeSelf);
    }
}

public class ShortcutKeysConfigTests
{
    [Fact]
    public void SearchMatchesPartOfTheNameAndLookupFallsBackToTheDefaultKeys()
    {
        var config = ScriptableObject.CreateInstance<QualaDex.Serializable.ShortcutKeysConfig>();
        config.ShortcutKeyConfigs = new List<QualaDex.Serializable.ShortcutKeyConfig>
        {
            new QualaDex.Serializable.ShortcutKeyConfig { KeyName = "撤销 Undo", KeyCodes = new List<KeyCode> { KeyCode.LeftControl, KeyCode.Z } },
            new QualaDex.Serializable.ShortcutKeyConfig { KeyName = "重做 Redo", KeyCodes = new List<KeyCode> { KeyCode.LeftControl, KeyCode.Y } },
        };
        config.defaultKeyCodes = new List<KeyCode> { KeyCode.None };
        // Search matches part of the name and is case-sensitive: "do" hits both names, but "undo"
        // hits neither because the name holds "Undo". The indexer needs the full name; for an
        // unknown name it returns the defaultKeyCodes list itself.
        Assert.Equal(new[] { "撤销 Undo", "重做 Redo" }, config.GetShortcutKeyConfig("do").Select(k => k.KeyName));
        Assert.Empty(config.GetShortcutKeyConfig("undo"));
        Assert.Equal(new List<KeyCode> { KeyCode.LeftControl, KeyCode.Y }, config["重做 Redo"]);
        Assert.Same(config.defaultKeyCodes, config["Redo"]);
    }
}

public class PropertyRowTests : EngineTest
{
    [Fact]
    public void HexAndAlphaEntriesWriteTheColourProperty()
    {
        var row = new GameObject("color row", typeof(RectTransform));
        // The row stays inactive while its references are set, so the code that runs on activation
        // sees every field already wired.
        row.SetActive(false);
        var drawer = row.AddComponent<ExAsset.HiePropertyDrawer_Color>();
        var alpha = Child<HiePropertyDrawer_NumberField>(row.transform, "alpha");
        Set(alpha, typeof(HiePropertyDrawer_NumberField), "input", Child<InputField>(row.transform, "alpha input"));
        var pick = Child<Button>(row.transform, "pick");
        pick.targetGraphic = pick.gameObject.AddComponent<UnityEngine.UI.Image>();
        var outline = Child<UnityEngine.UI.Image>(row.transform, "outline");
        var hex = Child<InputField>(row.transform, "hex");
        var type = typeof(ExAsset.HiePropertyDrawer_Color);
        Set(drawer, type, "alpha", alpha);
        Set(drawer, type, "pickColor", pick);
        Set(drawer, type, "pickerOutlineObj", outline);
        Set(drawer, type, "hexString", hex);
        // FieldText is declared on the base drawer class, so it is set through that type.
        Set(drawer, typeof(CalraRio.PropertyDrawer), "FieldText", Child<Text>(row.transform, "title"));
        row.SetActive(true);

        var property = new ExAsset.HieProperty_Color { FieldName = "颜色" };
        int changes = 0;
        property.OnValueChanged = () => changes++;
        drawer.SetProperty(property);
        PlayerLoop.RunFrames(1);
        // loading the row shows the value without writing it back; a near-white swatch gets an outline
        Assert.Equal(0, changes);
        Assert.Equal("#FFFFFF", hex.text);
        Assert.True(outline.gameObject.activeSelf);

        // Alpha is entered as a percentage: 50 gives alpha 0.5 and keeps the white RGB.
        alpha.Value = 50;
        Assert.Equal(new Color(1, 1, 1, 0.5f), property.Value);
        // Setting the text raises onValueChanged and writes green with the 0.5 alpha kept. The
        // swatch shows full green, and the outline hides because green is not near white.
        hex.text = "#00ff00";
        Assert.Equal(new Color(0, 1, 0, 0.5f), property.Value);
        Assert.Equal(Color.green, pick.targetGraphic.color);
        Assert.False(outline.gameObject.activeSelf);
    }

    /// <summary>
    /// Builds a number field with its private input wired and returns that input so the test can
    /// type into it.
    /// </summary>
    static HiePropertyDrawer_NumberField Number(Transform parent, string name, out InputField input)
    {
        var field = Child<HiePropertyDrawer_NumberField>(parent, name);
        input = Child<InputField>(field.transform, "input");
        Set(field, typeof(HiePropertyDrawer_NumberField), "input", input);
        return field;
    }

    /// <summary>
    /// A Vector3 row of x, y and z number fields; only x's input is handed back.
    /// </summary>
    static ExAsset.HiePropertyVector3Field Vector(Transform parent, string name, out InputField xInput)
    {
        var field = Child<ExAsset.HiePropertyVector3Field>(parent, name);
        Set(field, field.GetType(), "x", Number(field.transform, "x", out xInput));
        Set(field, field.GetType(), "y", Number(field.transform, "y", out _));
        Set(field, field.GetType(), "z", Number(field.transform, "z", out _));
        return field;
    }

    [Fact]
    public void TheTransformRowMovesTurnsAndScalesItsObject()
    {
        var row = new GameObject("transform row", typeof(RectTransform));
        row.SetActive(false);
        var drawer = row.AddComponent<ExAsset.HiePropertyDrawer_Transform>();
        var type = typeof(ExAsset.HiePropertyDrawer_Transform);
        Set(drawer, type, "position", Vector(row.transform, "position", out var positionX));
        Set(drawer, type, "rotation", Vector(row.transform, "rotation", out var rotationX));
        Set(drawer, type, "scale", Vector(row.transform, "scale", out _));
        var resetScale = Child<Button>(row.transform, "reset scale");
        Set(drawer, type, "reset_scale", resetScale);
        row.SetActive(true);

        var target = new GameObject("model").transform;
        target.position = new Vector3(1, 2, 3);
        target.localScale = new Vector3(2, 2, 2);
        drawer.SetProperty(new ExAsset.HieProperty_Transform { Value = target });
        // The x field shows 1 as soon as the property is set, before any frame runs; two frames
        // then pass before the edits.
        Assert.Equal("1", positionX.text);
        PlayerLoop.RunFrames(2);

        // Ending the edits with 5 and 30 moves x to 5 and turns 30 degrees about x; the next frame
        // applies them.
        positionX.onEndEdit.Invoke("5");
        rotationX.onEndEdit.Invoke("30");
        PlayerLoop.RunFrames(1);
        Assert.Equal(new Vector3(5, 2, 3), target.position);
        Assert.Equal(30, target.eulerAngles.x, 3);
        // The reset button puts the scale from 2,2,2 back to one.
        resetScale.onClick.Invoke();
        PlayerLoop.RunFrames(1);
        Assert.Equal(Vector3.one, target.localScale);
    }
}

public class CanvasRaycasterTests : EngineTest
{
    static Canvas NewCanvas(string name)
    {
        var canvas = new GameObject(name, typeof(RectTransform)).AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        return canvas;
    }

    static UnityEngine.UI.Image Box(Component parent, string name, float x, float y)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform);
        var image = go.AddComponent<UnityEngine.UI.Image>();
        // Each box is 100x100 and centred on (x, y), so back spans 150–250 and front 170–270
        // horizontally.
        image.rectTransform.sizeDelta = new Vector2(100, 100);
        image.rectTransform.position = new Vector3(x, y);
        return image;
    }

    [Fact]
    public void EachCanvasReportsOnlyItsOwnGraphicsUnderThePointerTopmostFirst()
    {
        var page = NewCanvas("page");
        var raycaster = page.RawComponent<GraphicRaycasterBugFixedByHm>();
        Box(page, "back", 200, 200);
        Box(page, "front", 220, 200);
        Box(page, "away", 600, 600);
        // Same place as back but with raycastTarget off, so it must not be reported.
        Box(page, "no target", 200, 200).raycastTarget = false;
        // A box on another canvas at the same spot must be ignored by this canvas's raycaster.
        Box(NewCanvas("other page"), "other", 200, 200);

        var hits = new List<UnityEngine.EventSystems.RaycastResult>();
        // (210, 200) lies inside back and front but far from away; front was added later, so it is
        // drawn above back and listed first.
        raycaster.Raycast(new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(210, 200) }, hits);
        Assert.Equal(new[] { "front", "back" }, hits.Select(h => h.gameObject.name));
        Assert.All(hits, h => Assert.Same(raycaster, h.module));

        hits.Clear();
        // x = -10 lies outside every box, so nothing is hit.
        raycaster.Raycast(new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(-10, 200) }, hits);
        Assert.Empty(hits);
    }
}
