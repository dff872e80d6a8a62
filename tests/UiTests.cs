/*
 * Checks UI rules that run on the engine without the editor page. A static constructor writes text
 * descriptions of assets (a colour profile, a cursor, views of recent-project cards and shortcut
 * rows, a shortcut table) into a shared temp folder, adds it to the Resources search paths and
 * starts ResMgr once. Each instance builds a fresh PeldaRelProgram over its own temp document root
 * and captures log lines; Dispose restores the previous program and root. Tests build views or
 * pages, drive them through input events or direct calls, pump the player loop, then check their
 * state, the files they write or the logged text. A local HttpListener answers the asset requests
 * of the font-list test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Evravel.AnimizRest;
using Evravel.TTS.Data;
using PeldaRel;
using PeldaRel.UI;
using PeldaRel.UI.EvravelEditor.Export;
using PeldaRel.UI.TTS;
using QualaDex.Menu;
using UnityEngine;
using UnityGUIFramework.Core;
using Xunit;

/// <summary>The jobs of the UI area whose rules run without the editor page: each test starts a program object over a temp folder.</summary>
public class UiTests : EngineTest, IDisposable
{
    /// <summary>
    /// Becomes Storage.DocumentRoot, so files the tested jobs write, such as TTS history, land here
    /// and are deleted with it.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "ui-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Field initializers run before the constructor body, so these hold the program and root from
    /// before this test replaced them; Dispose puts them back.
    /// </summary>
    readonly PeldaRelProgram oldProgram = AM3D.program;
    readonly string oldRoot = Storage.DocumentRoot;
    readonly List<string> logs = new List<string>();

    /// <summary>
    /// The assets the tested jobs read (the overlay's shared colours and cursor, the views of the home page's recent
    /// projects and of the shortcut list, the shortcut table), written once per run: ResMgr loads its colours once per process.
    /// </summary>
    static readonly string sharedResources = Path.Combine(Path.GetTempPath(), "ui-tests-resources-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Also used by single tests to add an asset later; anything under the search path can be
    /// loaded once written.
    /// </summary>
    static void Resource(string path, string text)
    {
        var file = Path.Combine(sharedResources, path);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, text);
    }

    /// <summary>
    /// A view: a root with the component, whose fields point at children of the same names (a field of type "." at the
    /// root); a child whose type ends in " hidden" starts inactive.
    /// </summary>
    static void View(string path, string component, params (string field, string type)[] fields)
    {
        // Example: View("ShortcutKeyUI/ShortcutKey.prefab",
        // "PeldaRel.UI.ShortcutKey.ShortcutKeyCom", ("keyName", "UnityEngine.UI.Text")) writes a
        // root ShortcutKey with a RectTransform and the component line
        // keyName=@keyName:UnityEngine.UI.Text, then a child keyName with a RectTransform and a
        // Text.
        var text = new StringBuilder($"GameObject \"{Path.GetFileNameWithoutExtension(path)}\"\n  RectTransform\n  {component}");
        // A field of type . points at the root's own RectTransform; any other field points at the
        // child of its name, with the hidden marker removed from the type.
        foreach (var (field, type) in fields) text.Append(type == "." ? $" {field}=@.:RectTransform" : $" {field}=@{field}:{type.Replace(" hidden", "")}");
        foreach (var (field, type) in fields.Where(f => f.type != "."))
        {
            var hidden = type.EndsWith(" hidden");
            var child = type.Replace(" hidden", "");
            // Every child gets a RectTransform, and a second component line only when its type is
            // something else; hidden children carry active=false.
            text.Append($"\n  GameObject \"{field}\"" + (hidden ? " active=false" : "") + "\n    RectTransform" + (child == "RectTransform" ? "" : "\n    " + child));
        }
        Resource(path, text + "\n");
    }

    /// <summary>
    /// Runs once per process, before the first instance. All files are written first, then the
    /// folder joins the search paths, and only then does ResMgr.Init run, since the colours it
    /// reads are loaded once.
    /// </summary>
    static UiTests()
    {
        Resource("Settings/GenericColors.asset", "QualaDex.Serializable.ColorProfile");
        Resource("Prefabs/GUIPrefab/cursorGraphic.prefab", "GameObject \"cursorGraphic\"\n  RectTransform\n");
        View("HomeUi/NoProject.prefab", "PeldaRel.UI.Home.NoProjectUI");
        View("HomeUi/RecentProject.prefab", "PeldaRel.UI.Home.RecentProjectUI", ("recentProjectRect", "."),
            ("projectName", "UnityEngine.UI.Text"), ("writeTime", "UnityEngine.UI.Text"), ("thumbnail", "UnityEngine.UI.RawImage"),
            ("noThumbnail", "UnityEngine.UI.RawImage"), ("rectmask", "UnityEngine.UI.Image"), ("highlightBox", "UnityEngine.UI.Image"),
            ("vipIcon", "UnityEngine.UI.Image"), ("commercialIcon", "UnityEngine.UI.Image"), ("open", "UnityEngine.UI.Button"), ("delete", "UnityEngine.UI.Button"));
        View("ShortcutKeyUI/ShortcutKeyScrollView.prefab", "PeldaRel.UI.ShortcutKey.ShortcutKeyScrollView",
            ("viewport", "RectTransform"), ("noResult", "RectTransform"), ("scrollBar", "UnityEngine.UI.Scrollbar"));
        View("ShortcutKeyUI/ShortcutKey.prefab", "PeldaRel.UI.ShortcutKey.ShortcutKeyCom", ("keyName", "UnityEngine.UI.Text"));
        View("ShortcutKeyUI/KeyCode.prefab", "PeldaRel.UI.ShortcutKey.ShortcutKeyCode", ("keyCode", "."),
            ("background", "RectTransform"), ("keyValue", "UnityEngine.UI.Text"), ("mouseButton", "UnityEngine.UI.Image hidden"));
        Resource("Settings/ShortcutKeyTextStyle.asset", "QualaDex.Serializable.UGUITextPreset fontSize=13");
        // Five shortcuts; at the end of this file they show LeftControl as Ctrl, Delete as Del,
        // Space as 空格, RightAlt as Alt, Mouse1 as the mouse image and Keypad5 as 5.
        Resource("Profile/ShortcutKeyConfig.asset", "QualaDex.Serializable.ShortcutKeysConfig ShortcutKeyConfigs=[" +
            "{KeyName=\"撤销\", KeyCodes=[LeftControl, Z]}, {KeyName=\"删除\", KeyCodes=[Delete]}, " +
            "{KeyName=\"播放\", KeyCodes=[Space]}, {KeyName=\"旋转视角\", KeyCodes=[RightAlt, Mouse1]}, {KeyName=\"正视图\", KeyCodes=[Keypad5]}]");
        Resources.searchPaths.Add(sharedResources);
        ResMgr.Init();
        // The shared folder serves every instance, so it is removed only when the process exits.
        AppDomain.CurrentDomain.ProcessExit += (s, e) => Directory.Delete(sharedResources, true);
    }

    public UiTests()
    {
        Directory.CreateDirectory(dir);
        // Saved before the program is built and put back afterwards, so any handler set during
        // construction does not replace the one the tests run with.
        var handler = CoroutineProcessor.exceptionHandler;
        AM3D.program = new PeldaRelProgram();
        CoroutineProcessor.exceptionHandler = handler;
        Storage.DocumentRoot = dir;
        // As ProgramInit registers the colour profiles of the settings folder.
        AM3D.program.App.Setting.AddFromFolder<QualaDex.Serializable.ColorProfile>("Settings");
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string condition, string stackTrace, LogType type) { lock (logs) logs.Add(condition); }

    /// <summary>
    /// Dispose() here is the base's public Dispose, which this explicit implementation does not
    /// hide; after it the log handler, program and document root are restored and the folder goes
    /// last.
    /// </summary>
    void IDisposable.Dispose()
    {
        Dispose();
        Application.logMessageReceived -= OnLog;
        AM3D.program = oldProgram;
        Storage.DocumentRoot = oldRoot;
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// Pre-order flattening that leaves out the root: each child, then its own descendants. A root
    /// with children A (holding B) and C gives A, B, C.
    /// </summary>
    static IEnumerable<UGUIElement> Descendants(UGUIElement e) => e.Children.SelectMany(c => new[] { c }.Concat(Descendants(c)));

    [Fact]
    public void AClipsStartTypedPastItsEndMovesTheEndOnBeforeTheChangeIsReported()
    {
        var item = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("EditorUI/SettingUI/Item/ClipRange")).GetComponent<PeldaRel.UI.Setting.PropertyUI_ClipRange>();
        // Typing 20 into start, past the end of 10, must report the range 20-21: the end is moved
        // past the new start before the last such line is logged.
        item.SetData(new PeldaRel.Properties.Property_ClipRange(new PeldaRel.Properties.ClipRangeData("片段", 0, 10, 1)));
        PlayerLoop.RunFrames(1);
        item.transform.Find("start").GetComponent<UnityEngine.UI.InputField>().onEndEdit.Invoke("20");
        Assert.Equal("更改时间范围为：20-21", logs.Last(l => l.StartsWith("更改时间范围为")));
    }

    [Fact]
    public void AMaterialsRangeFieldTakesAValueOfItsNewRangeBeyondTheOldOne()
    {
        // Written at test time into the shared search path; number is itself a NumberField, and
        // its parts are referred to as number/input and number/tips.
        Resource("Test/RangeField.prefab", "GameObject \"RangeField\"\n  RectTransform\n"
            + "  HiePropertyDrawer_RangeField slider=@slider:UnityEngine.UI.Slider number=@number:HiePropertyDrawer_NumberField\n"
            + "  GameObject \"slider\"\n    RectTransform\n    UnityEngine.UI.Slider\n"
            + "  GameObject \"number\"\n    RectTransform\n    HiePropertyDrawer_NumberField input=@number/input:UnityEngine.UI.InputField tips=@number/tips:UnityEngine.UI.Text\n"
            + "    GameObject \"input\"\n      RectTransform\n      UnityEngine.UI.InputField\n    GameObject \"tips\"\n      RectTransform\n      UnityEngine.UI.Text\n");
        var field = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Test/RangeField")).GetComponent<HiePropertyDrawer_RangeField>();
        PlayerLoop.RunFrames(1);
        // A fresh Unity Slider spans 0 to 1 and clamps what it is given, so it reads 5 only if the
        // range 0 to 10 is applied before the value.
        field.SetValue(5, 0, 10);
        Assert.Equal(5, field.Value);
        Assert.Equal(5, field.transform.Find("slider").GetComponent<UnityEngine.UI.Slider>().value);
    }

    [Fact]
    public void TheUpdateWindowsButtonTurnedIntoTheCancelButtonCancelsOncePerClick()
    {
        var button = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("ServiceUI/Button")).GetComponent<PeldaRel.UI.ServiceUI.UpdateButtonCom>();
        var calls = new List<string>();
        // The same button is set up twice, first as the later button and then as the cancel
        // button. One click must call only the cancel callback, once, so the first setup's
        // listener must be gone.
        button.Initialize("Update Later Button", Color.white, true, () => calls.Add("later"), "稍后更新", "");
        button.Initialize("Cancel Update Button", Color.white, false, () => calls.Add("cancel"), "取消更新", "");
        button.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.Equal(new[] { "cancel" }, calls);
    }

    [Fact]
    public void ExportGivesAnUnsignedUserOnlyTheFreeOptionsAndSendsHimToLogin()
    {
        // The login prompt greys the screen with the overlay's mask, the last part the overlay builds here.
        Assert.True(PlayerLoop.RunUntil(() => GlobalCanvas.Singleton != null && GameObject.Find("Mask") != null));
        Assert.Null(Loginwindow.SigninedUser);
        var page = new ExportPage("导出");
        var tabs = Descendants(page).OfType<CheckToggleGroupTab>().ToList();
        // The texts of a tab's items whose CheckLevel passes for their own limit, joined with
        // commas in item order.
        string Allowed(CheckToggleGroupTab tab) => string.Join(",", tab.items.Where(t => t.CheckLevel(t.limit)).Select(t => t.ToggleText));

        // Three tabs: format, frame rate, resolution. Signed out, all three formats, the first
        // three rates and the first two resolutions pass; 30FPS is marked particularly and every
        // resolution from the third on is marked vip.
        Assert.Equal(3, tabs.Count);
        Assert.Equal("MP4,AVI,FLV", Allowed(tabs[0]));
        Assert.Equal("15FPS,24FPS,25FPS", Allowed(tabs[1]));
        Assert.Equal("450P,720P", Allowed(tabs[2]));
        Assert.Equal(Limit.particularly, tabs[1].items.Single(t => t.ToggleText == "30FPS").limit);
        Assert.All(tabs[2].items.Skip(2), t => Assert.Equal(Limit.vip, t.limit));
        // A few frames later, the login window has been opened for the signed-out user.
        PlayerLoop.RunFrames(3);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<LoginwindowUI>());
    }

    [Fact]
    public void ExportConfigTakesTheChosenFormatRateAndResolutionSize()
    {
        var page = new ExportPage("导出");
        var tabs = Descendants(page).OfType<CheckToggleGroupTab>().ToList();

        // The defaults are the first item of each tab: MP4 at 15 frames and 800x450, written to
        // the desktop under a fixed file name.
        var first = page.GetVideoConfig();
        Assert.Equal((VideoFormat.MP4, 15, 800, 450), (first.videoType, (int)first.frameRate, first.Width, first.Height));
        Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "新建动画视频.mp4"), first.outputDir);

        // Index 2 is FLV and index 5 is 60 frames; both must hold while each resolution is tried.
        tabs[0].SelectIndex = 2;
        tabs[1].SelectIndex = 5;
        var sizes = new List<string>();
        for (int i = 0; i < tabs[2].items.Count; i++)
        {
            tabs[2].SelectIndex = i;
            var c = page.GetVideoConfig();
            Assert.Equal((VideoFormat.FLV, 60), (c.videoType, (int)c.frameRate));
            sizes.Add(tabs[2].items[i].ToggleText + "=" + c.Width + "x" + c.Height);
        }
        // The size for each resolution by item text; the last, 自定义, gives 800x450, the same as
        // 450P.
        Assert.Equal(new[] { "450P=800x450", "720P=1280x720", "1080(HD)=1920x1080", "HD 2K=2560x1440", "HD 4K=3840x2160", "自定义=800x450" }, sizes);
    }

    [Fact]
    public void HomeMenuRegistersTheHomeEventsUnderFileAndHelpWithTheirKeys()
    {
        var menu = HomeMenu.Create().GetMenu();
        // Each menu holds groups of items; SelectMany flattens the groups.
        var file = menu.Single(m => m.name == "文件").Menu.SelectMany(g => g).ToList();
        var help = menu.Single(m => m.name == "帮助").Menu.SelectMany(g => g).ToList();

        // Compared sorted, so only the set of 文件 items matters, not their order.
        Assert.Equal(new[] { "打开", "新建", "登录", "退出程序" }.OrderBy(n => n), file.Select(l => l.name).OrderBy(n => n));
        Assert.Equal(9, help.Count);
        Assert.Equal(MenuKey.Ctrl_O, file.Single(l => l.name == "打开").Trigger);
        Assert.Equal(MenuKey.F5, help.Single(l => l.name == "检查更新").Trigger);
        Assert.All(file.Concat(help), l => Assert.True(l.IsCallable));

        var invoked = new List<string>();
        // These handlers are exposed after the menu was built, yet the items still reach them: 新建
        // runs NewBlankProject and 打开 runs BrowserAndOpenProject, in the order invoked.
        AM3D.program.App.ExposeEvent(() => invoked.Add("new"), "NewBlankProject");
        AM3D.program.App.ExposeEvent(() => invoked.Add("open"), "BrowserAndOpenProject");
        file.Single(l => l.name == "新建").Invoke();
        file.Single(l => l.name == "打开").Invoke();
        Assert.Equal(new[] { "new", "open" }, invoked);
    }

    [Fact]
    public void TtsHistoryKeepsEachSavedRequestInItsOwnFileAndSkipsIncompleteOnes()
    {
        var folder = Path.Combine(dir, "TTS", "History");
        var data = new TTSData
        {
            role = new TTSRole { RoleName = "晓晓", RoleId = "r1", RoleSupplier = "s1" },
            setting = new TTSSetting { text = "你好", speed = 250, volume = 55 },
            task = new TTSTask { TaskID = "t1", LocalUrl = Path.Combine(dir, "a.mp3") },
        };
        bool saved = false;
        // The save finishes through its callback, so the loop is pumped until it fires, up to 5.
        TTSHistoryMgr.SaveTTSHistoryData(data, () => saved = true);
        Assert.True(PlayerLoop.RunUntil(() => saved, 5));
        // A file holding only a role name, which the listing must skip as incomplete.
        File.WriteAllText(Path.Combine(folder, "1.json"), "{\"role\":{\"RoleName\":\"x\"}}");

        var list = TTSHistoryMgr.GetTTSHistoryDatas();
        var back = Assert.Single(list);
        Assert.Equal(1, TTSHistoryMgr.Count);
        // The record read back points at its own file inside the history folder.
        Assert.Equal(Path.Combine(folder, Path.GetFileName(data.historyUrl)), back.historyUrl);
        // The format was never set here and reads back as mp3.
        Assert.Equal(("晓晓", "你好", 250, 55, AudioFormat.mp3, "t1"), (back.role.RoleName, back.setting.text, back.setting.speed, back.setting.volume, back.setting.format, back.task.TaskID));

        // Deleting removes the record's file; the incomplete 1.json stays behind but is still not
        // listed.
        TTSHistoryMgr.DeleteTTSHistoryData(back);
        Assert.False(File.Exists(back.historyUrl));
        Assert.Empty(TTSHistoryMgr.GetTTSHistoryDatas());
    }

    [Fact]
    public void TtsCreditsAreNotAskedForWithoutASignedInUser()
    {
        Assert.Null(Loginwindow.SigninedUser);
        // Built with null and asked for tips while no one is signed in: the credit update must not
        // run, and both lines must be logged exactly as written.
        var controller = new TTSController(null);
        Run(controller.OnDrawOnlineTips(0));
        Assert.False(controller.IsUpdateCorlorfulDots);
        Assert.Contains("未登录,请稍后....-1", logs);
        Assert.Contains("无法获取彩点余量信息", logs);
    }

    /// <summary>An asset service on 127.0.0.1 that answers each path (with its query) from the table and records what was asked.</summary>
    sealed class AssetService : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Read when the service is built, before the constructor points Host at the listener;
        /// Dispose restores it.
        /// </summary>
        readonly string oldHost = AnimizAsset.Host;
        public readonly List<string> Asked = new List<string>();

        public AssetService(Dictionary<string, string> answers)
        {
            // Host is loopback on a free port; the HttpListener prefix needs the trailing slash
            // added below.
            AnimizAsset.Host = $"http://127.0.0.1:{TestServers.FreePort()}";
            listener.Prefixes.Add(AnimizAsset.Host + "/");
            listener.Start();
            // The answer table is passed as the async state, so each callback can read it.
            listener.BeginGetContext(Serve, answers);
        }

        void Serve(IAsyncResult ar)
        {
            HttpListenerContext ctx;
            // After Close, the pending callback still fires and EndGetContext throws; returning
            // then ends the accept loop.
            try { ctx = listener.EndGetContext(ar); } catch (Exception) { return; }
            // The next accept is started before this request is answered, so the following request
            // can be taken meanwhile.
            listener.BeginGetContext(Serve, ar.AsyncState);
            // The key is path plus query, e.g. /assets/font?category=1&page=1&pagesize=999, and
            // must match a table key exactly.
            var key = ctx.Request.Url.PathAndQuery;
            // Callbacks run on pool threads while the test reads the list.
            lock (Asked) Asked.Add(key);
            var answers = (Dictionary<string, string>)ar.AsyncState;
            // A key not in the table gets 404 and an empty body.
            ctx.Response.StatusCode = answers.ContainsKey(key) ? 200 : 404;
            var body = Encoding.UTF8.GetBytes(answers.ContainsKey(key) ? answers[key] : "");
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }

        public void Dispose() { listener.Close(); AnimizAsset.Host = oldHost; }
    }

    /// <summary>
    /// Fonts("Arial") gives
    /// {"code":"ok","data":{"total":1,"list":[{"name":"Arial","url":"u/Arial"}]}}.
    /// </summary>
    static string Fonts(params string[] names) =>
        "{\"code\":\"ok\",\"data\":{\"total\":" + names.Length + ",\"list\":[" + string.Join(",", names.Select(n => "{\"name\":\"" + n + "\",\"url\":\"u/" + n + "\"}")) + "]}}";

    [Fact]
    public void FontListJobSplitsTheServersFontsIntoTheChineseAndEnglishLists()
    {
        // Three categories: 1 holds the Chinese fonts, 2 and 3 the English ones.
        using (var service = new AssetService(new Dictionary<string, string>
        {
            ["/categories/font"] = "{\"code\":\"ok\",\"data\":{\"categories\":[{\"id\":\"1\",\"name\":\"黑体\"},{\"id\":\"2\",\"name\":\"英文\"},{\"id\":\"3\",\"name\":\"英文手写\"}]}}",
            ["/assets/font?category=1&page=1&pagesize=999"] = Fonts("思源黑体", "站酷黑"),
            ["/assets/font?category=2&page=1&pagesize=999"] = Fonts("Arial"),
            ["/assets/font?category=3&page=1&pagesize=999"] = Fonts("Brush"),
        }))
        {
            VisionFontSelector.ReloadGlobalFontList();
            var en = VisionFontSelector.GetFontTemplistLocation_En();
            // The English list's file appearing is the sign that the job has written its lists.
            Assert.True(PlayerLoop.RunUntil(() => File.Exists(en), 10));
            string Names(string file) => string.Join(",", VisionHelper.ToObject<AnimizAssetInfo[]>(File.ReadAllText(file)).Select(f => f.name));
            Assert.Equal("思源黑体,站酷黑", Names(VisionFontSelector.GetFontTemplistLocation_Cn()));
            Assert.Equal("Arial,Brush", Names(en));
            // One request for the categories and one per category, four in all, with no repeats.
            Assert.Equal(4, service.Asked.Count);
        }
    }

    [Fact]
    public void PageConstructionRunsEachStepToItsEndBeforeTheNextAndCountsFinishedSteps()
    {
        var job = new UIConstructionJob { GroupName = "主页" };
        var seen = new List<string>();
        // Logs the job's name and progress as the step starts, then waits a frame and 0.05 seconds
        // before logging its end, so a step that overlaps the next would show between the two
        // lines.
        IEnumerator Step(string name)
        {
            seen.Add($"{name} starts as '{job.JobName}' at {job.Progress}");
            yield return null;
            yield return new WaitForSeconds(0.05f);
            seen.Add($"{name} ends");
        }
        job.AddStep("标题栏", Step("title"));
        job.AddStep("菜单", Step("menu"));

        UIMgr.Processing(job);
        // With two steps, progress is 0 as the first starts and 0.5 (one of two done) as the
        // second starts. While a step runs the name is group - step, and once all are done it is
        // the group name again with progress 1.
        Assert.True(PlayerLoop.RunUntil(() => job.Progress == 1f && job.JobName == "主页"));
        Assert.Equal(new[] { "title starts as '主页 - 标题栏' at 0", "title ends", "menu starts as '主页 - 菜单' at 0.5", "menu ends" }, seen);
    }

    [Fact]
    public void RecentProjectsShowNewestFirstAndSearchRemoveAndClearWorkOnTheRecordFiles()
    {
        var view = new PeldaRel.UI.Home.RecentProjectScrollView("最近项目", UGUILayoutOptions.Size(800, 600));
        var now = DateTime.Now;
        // Ages of 3, 1 and 2 days.
        foreach (var (name, age) in new[] { ("旧项目", 3), ("新项目", 1), ("Demo", 2) })
            view.AddRecentProject(new PeldaRel.UI.Home.RecentProjectData { Name = name, WriteTime = now.AddDays(-age), Commercial = "N", ProjectFilePath = name + ".vmd" });
        // The same name again, dated now: it updates the existing card instead of adding one, and
        // becomes the newest.
        view.AddRecentProject(new PeldaRel.UI.Home.RecentProjectData { Name = "旧项目", WriteTime = now, Commercial = "N" });
        var canvas = new UnityGUIFramework.Instance.UGUICanvas(3);
        canvas.AddElements(view);
        Run(canvas.CheckUI());

        string Shown()
        {
            PlayerLoop.RunFrames(3);
            var cards = UnityEngine.Object.FindObjectsOfType<PeldaRel.UI.Home.RecentProjectUI>().Where(c => c.gameObject.activeInHierarchy);
            // Cards are named after their projects; sorting by descending y, then by x, reads them
            // top to bottom and left to right.
            return string.Join(",", cards.OrderBy(c => -c.Rect.anchoredPosition.y).ThenBy(c => c.Rect.anchoredPosition.x).Select(c => c.name));
        }
        Assert.True(PlayerLoop.RunUntil(() => Shown() != ""));
        Assert.Equal("旧项目,新项目,Demo", Shown());
        // The search keeps names that contain 项目.
        view.SearchRecentProject("项目");
        Assert.Equal("旧项目,新项目", Shown());
        // After the removal the filter no longer applies, so Demo shows again.
        view.RemoveRecentProject("新项目");
        Assert.Equal("旧项目,Demo", Shown());
        Assert.False(view.IsNoRecentProject);
        view.ClearAll();
        Assert.Equal("", Shown());
        Assert.True(view.IsNoRecentProject);
        // The records are files in Storage.Temp/History, and ClearAll leaves none.
        Assert.Empty(Directory.GetFiles(Path.Combine(Storage.Temp, "History")));
    }

    [Fact]
    public void ShortcutHelpListsEveryConfiguredShortcutWithItsKeyCaps()
    {
        var canvas = new UnityGUIFramework.Instance.UGUICanvas(3);
        canvas.AddElements(new PeldaRel.UI.ShortcutKey.ShortcutKeyView("信息条目"));
        Run(canvas.CheckUI());
        PlayerLoop.RunFrames(3);

        // A cap shows the mouse image when its mouseButton child is active (the view starts it
        // hidden); otherwise it shows the key text.
        string Cap(PeldaRel.UI.ShortcutKey.ShortcutKeyCode cap) =>
            cap.transform.Find("mouseButton").gameObject.activeSelf ? "[mouse]" : cap.transform.Find("keyValue").GetComponent<UnityEngine.UI.Text>().text;
        var rows = UnityEngine.Object.FindObjectsOfType<PeldaRel.UI.ShortcutKey.ShortcutKeyCom>().OrderBy(r => r.transform.GetSiblingIndex())
            .Select(r => r.transform.Find("keyName").GetComponent<UnityEngine.UI.Text>().text + ": "
                + string.Join(" ", r.GetComponentsInChildren<PeldaRel.UI.ShortcutKey.ShortcutKeyCode>().Select(Cap)));
        // Rows in sibling order. The five table entries appear with their caps, along with 重做, 复制,
        // 粘贴, 保存 and 打开, which the table written above does not list.
        Assert.Equal(new[] { "撤销: Ctrl Z", "重做: Ctrl Y", "复制: Ctrl C", "粘贴: Ctrl V", "保存: Ctrl S", "打开: Ctrl O", "删除: Del", "播放: 空格", "旋转视角: Alt [mouse]", "正视图: 5" }, rows);
    }
}
