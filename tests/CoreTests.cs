/*
 * Checks the program's core parts through their public entry points: undo history, the encrypted
 * settings file, the PowerPoint import's steps, audio mixdown, registration, plan checks,
 * selection and the runtime log. Many of these parts keep static state, such as the working
 * directory, Storage.DocumentRoot, AM3D.Config and the signed-in user. Tests that change that
 * state save it first and put it back in Dispose or a finally block, so later tests start clean.
 * File-writing tests run inside a TempWorkDir, so relative paths such as Temp/ resolve into a
 * throwaway folder. Coroutine steps of the import are driven to their end through EngineTest.Run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CalraRio.Unity;
using NAudio.Wave;
using PeldaRel;
using PeldaRel.Common;
using PeldaRel.Medias.Audio;
using PeldaRel.Module;
using PeldaRel.PowerPoint;
using Xunit;

/// <summary>A temp folder made the working directory for one test, then removed.</summary>
sealed class TempWorkDir : IDisposable
{
    /// <summary>
    /// A fresh GUID per instance keeps folders of separate tests from colliding.
    /// </summary>
    public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "core-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Field initializers run before the constructor body, so this captures the working directory
    /// before the constructor switches it to Path.
    /// </summary>
    readonly string previous = Environment.CurrentDirectory;
    public TempWorkDir() { Directory.CreateDirectory(Path); Environment.CurrentDirectory = Path; }
    /// <summary>
    /// The old directory is restored before the delete, so the folder being removed is no longer
    /// the process's working directory.
    /// </summary>
    public void Dispose() { Environment.CurrentDirectory = previous; Directory.Delete(Path, true); }
}

public class UndoHistoryTests
{
    class Box { public int Value; }

    [Fact]
    public void UndoAndRedoApplyTheRecordedStatesAndANewStepDropsTheUndoneOnes()
    {
        var history = new UndoSystem();
        var box = new Box();
        bool Apply(Box b, int v) { b.Value = v; return true; }
        int purged = 0;
        // Arguments are the new value 1 and the old value 0; Redo applies the new one, so
        // box.Value becomes 1.
        history.CreateRecord_AUTO(box, 1, 0, Apply).Redo();
        // The last callback counts how often this record is discarded, which the test later
        // expects to happen exactly once.
        history.CreateRecord(box, 2, 1, r => Apply(box, 2), r => Apply(box, 1), r => purged++).Redo();
        history.Undo();
        Assert.Equal(1, box.Value);
        history.Redo();
        Assert.Equal(2, box.Value);

        history.Undo();
        // Recording after an Undo drops the undone value-2 record, so its purge callback fires and
        // nothing is left to redo.
        history.CreateRecord_AUTO(box, 5, 1, Apply).Redo();
        Assert.Equal(1, purged);
        Assert.False(history.CanRedo);
        // Two undos are needed: the first reverts 5 to 1, the second reverts the first record from
        // 1 to 0, and the history is then empty.
        history.Undo();
        history.Undo();
        Assert.Equal(0, box.Value);
        Assert.False(history.CanUndo);
    }

    [Fact]
    public void AGroupIsOneStepUndoneInReverseAndAnUnchangedValueRecordsNothing()
    {
        var history = new UndoSystem();
        var order = new List<string>();
        // Records made between BeginRecord and EndRecord count as one history step.
        history.BeginRecord();
        history.CreateRecord(r => true, r => { order.Add("first"); return true; });
        history.CreateRecord(r => true, r => { order.Add("second"); return true; });
        history.EndRecord();
        Assert.Equal(1, history.Count);
        history.Undo();
        // Undoing the group runs the members' undo callbacks last-made first.
        Assert.Equal(new[] { "second", "first" }, order);

        var box = new Box { Value = 3 };
        // The undo system reads and restores the value through this reflected public field.
        var field = typeof(Box).GetField("Value");
        history.BeginRecordValue(box, field);
        // The value stays 3 across the pair, so no record is added and Count is still 1.
        history.EndRecordValue(box, field);
        Assert.Equal(1, history.Count);
        history.BeginRecordValue(box, field);
        box.Value = 4;
        history.EndRecordValue(box, field);
        // Undo writes the captured 3 back into the field, and Redo writes 4 again.
        history.Undo();
        Assert.Equal(3, box.Value);
        history.Redo();
        Assert.Equal(4, box.Value);
    }
}

public class EncryptedConfigTests : IDisposable
{
    /// <summary>
    /// Each test instance gets its own document root, so sysdat.dat starts absent.
    /// </summary>
    readonly string root = Path.Combine(Path.GetTempPath(), "core-cfg-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// DocumentRoot and Config are static, so their old values are kept for Dispose to restore.
    /// </summary>
    readonly string oldRoot = Storage.DocumentRoot;
    readonly EwbConfig oldConfig = AM3D.Config;

    public EncryptedConfigTests() { Directory.CreateDirectory(root); Storage.DocumentRoot = root; }

    public void Dispose()
    {
        Storage.DocumentRoot = oldRoot;
        AM3D.Config = oldConfig;
        Directory.Delete(root, true);
    }

    [Fact]
    public void AnEditorFlagIsKeptEncryptedInSysdatAndReadBackAfterARestart()
    {
        // A new EwbConfig is expected to read the settings from the document root set in the
        // constructor.
        AM3D.Config = new EwbConfig();
        Assert.False(new EditorSetting().AllowDrop3DOntheGround);
        new EditorSetting().AllowDrop3DOntheGround = true;

        var bytes = File.ReadAllBytes(Path.Combine(root, "sysdat.dat"));
        // The setting's name must not appear as plain UTF-8 text in the stored bytes.
        Assert.DoesNotContain("AllowDrop3DOntheGround", Encoding.UTF8.GetString(bytes));
        // Replacing the config object stands in for a restart: the flag must come back from the
        // file alone.
        AM3D.Config = new EwbConfig();
        Assert.True(new EditorSetting().AllowDrop3DOntheGround);
        // The stored value reads back as the text form of a bool.
        Assert.Equal("True", AM3D.Config.Read("AllowDrop3DOntheGround"));
    }

    [Fact]
    public void ADamagedFileReadsAsEmptyAndTheNextWriteReplacesIt()
    {
        // Five arbitrary bytes that cannot be a valid stored config.
        File.WriteAllBytes(Path.Combine(root, "sysdat.dat"), new byte[] { 1, 2, 3, 4, 5 });
        AM3D.Config = new EwbConfig();
        Assert.False(new EditorSetting().AllowDrop3DOntheGround);
        Assert.Equal("", AM3D.Config.GetAutoLoginToken());

        AM3D.Config.SetAutoLoginToken("t-123");
        // A separate EwbConfig reads the token, which shows the write replaced the damaged file on
        // disk.
        Assert.Equal("t-123", new EwbConfig().GetAutoLoginToken());
    }
}

public class PowerPointImportTests : EngineTest
{
    [Fact]
    public void WithoutASignedInUserTheImportStopsAfterTheLoginStep()
    {
        var task = new LoadPPTTask();
        var statuses = new List<LoadStatus>();
        string error = null; bool cancelled = false;
        task.OnStatusChanged = statuses.Add;
        task.OnError = e => error = e;
        task.OnCancelled = () => cancelled = true;
        // The job runs its steps in order, and the test expects it to stop at the login check
        // because no user is signed in.
        var job = PowerPointResolved.CreateTTPLoadJob();
        Run(job.ProcessingAsync(task));
        Assert.Equal(LoadStatus.Cancelled, task.Status);
        // Stopping before login means the Logined status is never reported.
        Assert.DoesNotContain(LoadStatus.Logined, statuses);
        Assert.EndsWith("验证服务可用", job.JobName);
        Assert.True(cancelled);
        Assert.Contains("登录", error);
    }

    [Fact]
    public void ARepeatedImportReusesTheDownloadedZipAndExtractsIt()
    {
        // DocumentRoot is changed for the saved download folder, so its old value is restored in
        // the finally block.
        var oldRoot = Storage.DocumentRoot;
        using (var dir = new TempWorkDir())
        {
            Storage.DocumentRoot = dir.Path;
            var saved = Path.Combine(dir.Path, "Download", "PowerPoint");
            Directory.CreateDirectory(saved);
            using (var zip = new Ionic.Zip.ZipFile())
            {
                // The archive holds only the info file; its base name abc matches the last path
                // segment of the task URL set below.
                zip.AddEntry("ppt-info.json", "{\"slides\":[]}");
                zip.Save(Path.Combine(saved, "abc.zip"));
            }
            var task = Extract(null, null);
            // Download and extract read the task's session response, so the test supplies one
            // whose URL ends in the abc task.
            task.secssion.exit_response = new Evravel.UpLoad.OSSUploadResponse { data = new Evravel.UpLoad.OSSUploadResponseData { url = "http://127.0.0.1:1/task/abc/" } };
            try
            {
                Run(PowerPointResolvFlow.ProcessingDownloading(task));
                Run(PowerPointResolvFlow.ProcessingExtracting(task));
            }
            finally { Storage.DocumentRoot = oldRoot; }
            // Complete here means the saved abc.zip was used and unpacked next to it into a folder
            // named abc.
            Assert.Equal(LoadStatus.Complete, task.Status);
            Assert.True(File.Exists(Path.Combine(saved, "abc", "ppt-info.json")));
        }
    }

    /// <summary>
    /// Registers no-op complete and cancel callbacks, and an error callback unless one is given, so
    /// the flow has a handler to call on every outcome.
    /// </summary>
    static LoadPPTTask Extract(string zip, string folder, Action<string> onError = null)
    {
        var task = new LoadPPTTask();
        task.Args.zip_package = zip;
        task.Args.target_folder = folder;
        task.OnComplete = () => { };
        task.OnCancelled = () => { };
        task.OnError = onError ?? (e => { });
        return task;
    }

    [Fact]
    public void TheConvertedSlidesAreExtractedIntoTheTargetFolder()
    {
        using (var dir = new TempWorkDir())
        {
            var zipPath = Path.Combine(dir.Path, "deck.zip");
            using (var zip = new Ionic.Zip.ZipFile())
            {
                zip.AddEntry("ppt-info.json", "{\"slides\":[]}");
                zip.AddEntry("img/1.png", new byte[] { 1, 2, 3 });
                zip.Save(zipPath);
            }
            var folder = Path.Combine(dir.Path, "deck");
            var task = Extract(zipPath, folder);
            Run(PowerPointResolvFlow.ProcessingExtracting(task));
            Assert.Equal(LoadStatus.Complete, task.Status);
            // The nested img/1.png entry keeps its folder and its exact bytes after extraction.
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(folder, "img", "1.png")));
        }
    }

    [Fact]
    public void AnArchiveWithAnEntryOutsideTheFolderIsRejectedWhole()
    {
        using (var dir = new TempWorkDir())
        {
            var zipPath = Path.Combine(dir.Path, "evil.zip");
            using (var zip = new Ionic.Zip.ZipFile())
            {
                zip.AddEntry("ok.txt", "fine");
                // Renaming the entry gives it a parent-relative path, so extracting into out/deck
                // would place it at out/escaped.txt.
                zip.AddEntry("x.txt", "escape").FileName = "../escaped.txt";
                zip.Save(zipPath);
            }
            var folder = Path.Combine(dir.Path, "out", "deck");
            string error = null;
            var task = Extract(zipPath, folder, e => error = e);
            Run(PowerPointResolvFlow.ProcessingExtracting(task));
            Assert.Equal(LoadStatus.Error, task.Status);
            Assert.NotNull(error);
            Assert.False(File.Exists(Path.Combine(dir.Path, "out", "escaped.txt")));
            // The valid entry is missing as well: the archive is checked before anything is
            // written.
            Assert.False(File.Exists(Path.Combine(folder, "ok.txt")));
        }
    }
}

public class AudioMixdownTests
{
    /// <summary>Writes a constant level for each given second.</summary>
    static void WriteTone(string path, int rate, int channels, params float[] secondLevels)
    {
        // Samples are stored as 32-bit IEEE floats, so the levels read back unchanged.
        using (var w = new WaveFileWriter(path, WaveFormat.CreateIeeeFloatWaveFormat(rate, channels)))
        {
            foreach (var level in secondLevels)
            {
                // One second of samples: rate frames times channel count, e.g. 44100 × 2 = 88200
                // floats.
                var samples = new float[rate * channels];
                for (int i = 0; i < samples.Length; i++) samples[i] = level;
                w.WriteSamples(samples, 0, samples.Length);
            }
        }
    }

    [Fact]
    public void ClipsOfOtherFormatsAreMixedAtTheirStartTimesIntoOneStereoWave()
    {
        using (new TempWorkDir())
        {
            Directory.CreateDirectory("Temp");
            // Clip a is mono at 22050 Hz and clip b is stereo at 44100 Hz; the process reads them
            // by bare name from the Temp folder.
            WriteTone("Temp/a.wav", 22050, 1, 0.25f);
            WriteTone("Temp/b.wav", 44100, 2, 0.25f);
            AudioMixNAudio.Process(new List<AudioMixOption>
            {
                new AudioMixOption("a.wav", 0) { start = 0, end = 1 },
                new AudioMixOption("b.wav", 0) { start = 2, end = 3 },
            });
            using (var mixed = new AudioFileReader("Temp\\mxaudio.wav"))
            {
                Assert.Equal(2, mixed.WaveFormat.Channels);
                Assert.Equal(44100, mixed.WaveFormat.SampleRate);
                // Clip b starts at 2 s and lasts 1 s, so the mix ends near 3 s, with silence in
                // between.
                Assert.InRange(mixed.TotalTime.TotalSeconds, 2.95, 3.05);
            }
        }
    }

    [Fact]
    public void ALoopedClipRepeatsItsTrimmedPartToFillItsSpan()
    {
        using (new TempWorkDir())
        {
            Directory.CreateDirectory("Temp");
            // Two seconds: the first at level 0.5, the second at 0.25.
            WriteTone("Temp/a.wav", 44100, 2, 0.5f, 0.25f);
            AudioMixNAudio.Process(new List<AudioMixOption>
            {
                new AudioMixOption("a.wav", 1) { offset = 1, start = 0, end = 3.5f, loop = true },
            });
            using (var mixed = new AudioFileReader("Temp\\mxaudio.wav"))
            {
                Assert.InRange(mixed.TotalTime.TotalSeconds, 3.45, 3.55);
                // 2000 floats of stereo are 1000 frames, about 23 ms at 44100 Hz.
                var buffer = new float[2000];
                foreach (var at in new[] { 0.1, 1.5, 3.0 })
                {
                    mixed.CurrentTime = TimeSpan.FromSeconds(at);
                    Assert.Equal(buffer.Length, mixed.Read(buffer, 0, buffer.Length));
                    // Every probe, including the one at 3.0 s inside the third repeat, must hold
                    // only the 0.25 level, never 0.5.
                    Assert.All(buffer, s => Assert.InRange(s, 0.2f, 0.3f));
                }
            }
            // Duration 0 after an offset is the rest of the file, looped as well.
            AudioMixNAudio.Process(new List<AudioMixOption>
            {
                new AudioMixOption("a.wav", 0) { offset = 1, start = 0, end = 3, loop = true },
            });
            using (var mixed = new AudioFileReader("Temp\\mxaudio.wav"))
            {
                var buffer = new float[2000];
                mixed.CurrentTime = TimeSpan.FromSeconds(2.5);
                Assert.Equal(buffer.Length, mixed.Read(buffer, 0, buffer.Length));
                Assert.All(buffer, s => Assert.InRange(s, 0.2f, 0.3f));
            }
            // A negative offset is expected to be rejected with an exception rather than mixed.
            Assert.Throws<ArgumentOutOfRangeException>(() => AudioMixNAudio.Process(new List<AudioMixOption>
            {
                new AudioMixOption("a.wav", 1) { offset = -1, end = 1 },
            }));
        }
    }

    [Fact]
    public void AClipAtTwiceTheSpeedLastsHalfAsLongAndAFadeOutEndsAClipQuietly()
    {
        using (new TempWorkDir())
        {
            Directory.CreateDirectory("Temp");
            WriteTone("Temp/a.wav", 44100, 2, 0.5f, 0.5f);
            // Two seconds of audio at speed 2 last about 1 s, shorter than the 4-second span given
            // by end.
            AudioMixNAudio.Process(new List<AudioMixOption> { new AudioMixOption("a.wav", 0) { start = 0, end = 4, speed = 2 } });
            using (var mixed = new AudioFileReader("Temp\\mxaudio.wav"))
            {
                Assert.InRange(mixed.TotalTime.TotalSeconds, 0.95, 1.05);
            }
            // the processor's fade-out: full level at first, faded in the last of its second
            new PeldaRel.Audio.NAudioExtens.AudioProcessor().ProcessAndMixAudio(new List<AudioMixOption> { new AudioMixOption { filename = "Temp/a.wav", fadeout = 1 } }, "faded.wav");
            using (var faded = new AudioFileReader("faded.wav"))
            {
                var buffer = new float[2000];
                faded.CurrentTime = TimeSpan.FromSeconds(0.5);
                faded.Read(buffer, 0, buffer.Length);
                // At 0.5 s, before the fade starts, samples stay near the source level 0.5.
                Assert.All(buffer, s => Assert.InRange(s, 0.45f, 0.55f));
                faded.CurrentTime = TimeSpan.FromSeconds(1.9);
                faded.Read(buffer, 0, buffer.Length);
                // At 1.9 s, in the last tenth of the two-second file, the level is expected to be
                // almost zero.
                Assert.All(buffer, s => Assert.InRange(s, 0f, 0.1f));
            }
        }
    }
}

public class RegistrationTests
{
    [Fact]
    public void ARegistrationThatReachesNoServerEndsSignedOutWithTheCallback()
    {
        IEvravelAccount account = new Obsolute.EvravelAccount();
        var answered = new System.Threading.ManualResetEventSlim();
        var status = 0;
        account.Register((code, message) => { status = code; answered.Set(); });
        // The callback is awaited on another thread for up to 30 s; Wait returns false if it never
        // arrives.
        Assert.True(answered.Wait(30000));
        // The failure code -1 and the signed-out state are checked together as one tuple.
        Assert.Equal((-1, AccountState.未登录), (status, account.GetAccountState()));
    }
}

public class PlanCheckTests : IDisposable
{
    /// <summary>
    /// The signed-in user is a static property of Loginwindow, set through reflection.
    /// </summary>
    static readonly System.Reflection.PropertyInfo signedIn = typeof(Loginwindow).GetProperty("SigninedUser");

    static void SignIn(string type) => signedIn.SetValue(null, new Evravel.Account.User { ID = 7, Type = type });

    /// <summary>
    /// Clearing the user after each test leaves later tests signed out.
    /// </summary>
    public void Dispose() => signedIn.SetValue(null, null);

    [Fact]
    public void EachPlanOpensOnlyItsOwnFeaturesAndTheEnterprisePlanOpensAll()
    {
        // Plan type 2 opens features 0 and 2 but not 1, and neither the particular nor the
        // enterprise check.
        SignIn("2");
        Assert.True(AccountCenter.Auth(0));
        Assert.True(AccountCenter.Auth(2));
        Assert.False(AccountCenter.Auth(1));
        Assert.False(AccountCenter.AuthParticulary(false));
        Assert.False(AccountCenter.AuthEnterprise(false));

        // Plan type 4 passes only the particular check.
        SignIn("4");
        Assert.True(AccountCenter.AuthParticulary(false));
        Assert.False(AccountCenter.AuthEnterprise(false));

        SignIn("3");
        Assert.True(AccountCenter.Auth(1));
        Assert.True(AccountCenter.AuthParticulary(false));
        Assert.True(AccountCenter.AuthEnterprise(false));

        // A plan type outside the ones above passes none of the checks made here.
        SignIn("vip");
        Assert.False(AccountCenter.Auth(1));
        Assert.False(AccountCenter.AuthParticulary(false));
    }
}

public class SelectionTests
{
    class Item : ISelectableObject
    {
        public readonly List<string> Calls = new List<string>();
        public void OnSelected() => Calls.Add("selected");
        public void OnDeselected() => Calls.Add("deselected");
        public void DoDelete() { }
    }

    [Fact]
    public void ReplacingTheSelectionTellsOnlyTheObjectsThatLeaveIt()
    {
        var selection = new Selection(new UndoSystem());
        var seen = new List<int>();
        selection.onSelectionChanged += list => seen.Add(list.Count);
        Item a = new Item(), b = new Item();
        selection.Select(a);
        // The duplicate b is counted once, so the change event reports 2 objects; a, selected
        // again, gets a second OnSelected and is not deselected.
        selection.Select(a, b, b);
        // Only a leaves the selection here, so only a gets OnDeselected.
        selection.Select(b);
        selection.Select((ISelectableObject)null);
        Assert.Equal(new[] { "selected", "selected", "deselected" }, a.Calls);
        Assert.Equal(new[] { "selected", "selected", "deselected" }, b.Calls);
        // One event per Select call, carrying the new selection's size, including 0 for the null
        // selection.
        Assert.Equal(new[] { 1, 2, 1, 0 }, seen);
        Assert.Null(selection.activeObject);
    }
}

public class RuntimeLogTests
{
    [Fact]
    public void EveryMessageGoesToTheRunLogAndOnlyErrorsWithTheirStackToTheErrorLog()
    {
        using (var dir = new TempWorkDir())
        {
            Directory.CreateDirectory("Runtime Log"); // made by the first log of the run, in the working folder of then
            LogHandler.Application_logMessageReceived("plain note", "", UnityEngine.LogType.Log);
            LogHandler.Application_logMessageReceived("it broke", "at Somewhere()", UnityEngine.LogType.Error);
            // Exactly one file per pattern must exist anywhere under the folder; Assert.Single
            // fails on none or several.
            string Read(string pattern) => File.ReadAllText(Assert.Single(Directory.GetFiles(dir.Path, pattern, SearchOption.AllDirectories)));
            var all = Read("*lwlog_*.log");
            var errors = Read("*err_*.log");
            Assert.Contains("plain note", all);
            Assert.Contains("it broke", all);
            Assert.DoesNotContain("plain note", errors);
            Assert.Contains("it broke", errors);
            // The error log also carries the stack trace that was passed with the message.
            Assert.Contains("at Somewhere()", errors);
        }
    }
}
