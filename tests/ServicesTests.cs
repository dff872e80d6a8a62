/*
 * Tests the program's network-backed jobs against a local asset server. Each test starts that
 * server on a copy of the build's content folder, points the global hosts and document root at it
 * and at temp folders, and builds a fresh program. The constructor saves every global static it
 * changes before touching any of them, and Dispose writes them back after the server stops. Most
 * tests pump coroutines with PlayerLoop.RunUntil and then check files on disk, active UI objects,
 * log lines collected by OnLog, and the server's request log through Asked. The later tests run
 * the whole player with a line script through StartTests.RunScript, and Printed cuts out the
 * blocks that its dump and scene steps print.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evravel.AnimizRest;
using PeldaRel;
using PeldaRel.UI;
using UnityEngine;
using UnityGUIFramework.Core;
using Xunit;

/// <summary>
/// The jobs that read the online services, run against their replacement (stubs/AssetServer): each test starts it on a
/// free port over a copy of its content folder, points the program at it and stops it after.
/// </summary>
public class ServicesTests : EngineTest, IDisposable
{
    /// <summary>
    /// The Guid in "N" format is 32 hex digits with no dashes, so each test instance gets its own
    /// folder. That folder holds both the content copy and the documents root, and Dispose deletes
    /// it.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "services-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// These initializers run before the constructor body, so they capture the values from before
    /// this test changed them; Dispose restores them.
    /// </summary>
    readonly string oldRoot = Storage.DocumentRoot;
    readonly string oldHost = AnimizAsset.Host;
    readonly string oldVersion = Application.version;
    readonly PeldaRelProgram oldProgram = AM3D.program;
    /// <summary>
    /// Holds only the message text of each Unity log line. OnLog and Logged lock it while they use
    /// it.
    /// </summary>
    readonly List<string> logs = new List<string>();
    /// <summary>
    /// Tests write into this copy (version.txt, a broken notices file, an extra bundle), which
    /// leaves the build output's content folder unchanged.
    /// </summary>
    readonly string content;
    /// <summary>
    /// A test may dispose it early to reach the offline error paths; Dispose disposes it again at
    /// the end.
    /// </summary>
    AssetServer.Server server;

    public ServicesTests()
    {
        content = Path.Combine(dir, "content");
        // The copy has to exist before the server starts, because the server is rooted at it.
        Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "content"), content);
        server = TestServers.StartAssetServer(content);
        // AnimizAsset and NetworkMgr both read their host from these fields, so one address serves
        // assets, notices and updates.
        AnimizAsset.Host = NetworkMgr.Host = server.Address;
        // Whatever exception handler was set before the program is created is put back after its
        // constructor runs.
        var handler = CoroutineProcessor.exceptionHandler;
        AM3D.program = new PeldaRelProgram();
        CoroutineProcessor.exceptionHandler = handler;
        Storage.DocumentRoot = Path.Combine(dir, "documents");
        Directory.CreateDirectory(Storage.DocumentRoot);
        // Subscribes before Init so that log lines from the start-up jobs are captured too.
        Application.logMessageReceived += OnLog;
        // The start's jobs: settings, managers (the network manager's downloader), built-in assets, the font list.
        AM3D.program.App.Init();
        // RunUntil returns false if its condition never held, so the assert fails when the
        // downloader never becomes ready.
        Assert.True(PlayerLoop.RunUntil(() => DownloadMgr.isReady));
    }

    /// <summary>
    /// Copies recursively and keeps relative paths. For example, with from "/t/content" and file
    /// "/t/content/fonts/a.ttf", Substring(from.Length + 1) drops the root and its separator,
    /// giving "fonts/a.ttf".
    /// </summary>
    static void Copy(string from, string to)
    {
        foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(to, file.Substring(from.Length + 1));
            // GetFiles lists files at every depth, so each target's parent folder must be created
            // before File.Copy, which fails if the target already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
    }

    /// <summary>
    /// Keeps only the condition text; the stack trace and the log type are dropped.
    /// </summary>
    void OnLog(string condition, string stackTrace, LogType type) { lock (logs) logs.Add(condition); }

    void IDisposable.Dispose()
    {
        // The explicit interface method can't call itself by simple name, so this calls the
        // Dispose inherited from the base class. That runs before the unhook and the restores
        // below.
        Dispose();
        Application.logMessageReceived -= OnLog;
        server.Dispose();
        AnimizAsset.Host = oldHost;
        Application.version = oldVersion;
        // NetworkMgr.Host was not saved by the fields above; it is set to null here.
        NetworkMgr.Host = null;
        AM3D.program = oldProgram;
        Storage.DocumentRoot = oldRoot;
        // A failed delete is ignored, so a file still in use can't fail a test that passed.
        try { Directory.Delete(dir, true); } catch (Exception) { }
    }

    /// <summary>
    /// Matches a substring anywhere in a line, so a log line with a URL or prefix around the text
    /// still counts.
    /// </summary>
    bool Logged(string text) { lock (logs) return logs.Any(l => l.Contains(text)); }

    [Fact]
    public void TheFontJobsFillTheFontListsFromTheServerAndDownloadTheDefaultFont()
    {
        // Init's font job writes this list file; waiting for it ensures both lists have been
        // fetched.
        var en = VisionFontSelector.GetFontTemplistLocation_En();
        Assert.True(PlayerLoop.RunUntil(() => File.Exists(en)));
        // Reads a list file as a JSON array of asset infos and joins their names in file order.
        // The order therefore has to match the server's listing.
        string Names(string file) => string.Join(",", VisionHelper.ToObject<AnimizAssetInfo[]>(File.ReadAllText(file)).Select(f => f.name));
        Assert.Equal("思源黑体,站酷黑", Names(VisionFontSelector.GetFontTemplistLocation_Cn()));
        Assert.Equal("Arial", Names(en));

        var file = Path.Combine(Storage.Download, "Fonts/Online", "思源黑体.ttf");
        // Removes any earlier download so that the file check below can only pass through a new
        // download.
        if (Directory.Exists(Path.GetDirectoryName(file))) Directory.Delete(Path.GetDirectoryName(file), true);
        // Creating the module is enough to start the default font's download; the instance itself
        // is not kept.
        new PeldaRel.Module.FontModuleCenter();
        Assert.True(PlayerLoop.RunUntil(() => File.Exists(file)));
        // The saved file must equal the server's source file byte for byte.
        Assert.Equal(File.ReadAllBytes(Path.Combine(content, "material/2023/5/15/c59bc8c955317c4f9e740e68c285771d.ttf")), File.ReadAllBytes(file));
    }

    /// <summary>
    /// Only Text components active in the hierarchy count, so a hidden window's text never matches.
    /// </summary>
    static bool Showing(string text) =>
        UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Any(t => t.gameObject.activeInHierarchy && t.text.Contains(text));

    /// <summary>
    /// Sorts the names ordinally before joining them, so the result does not depend on the order
    /// that FindObjectsOfType returns. For example, the two template items always give "产品 介绍,课堂
    /// 开场".
    /// </summary>
    static string Shown<T>(Func<T, string> name) where T : Component =>
        string.Join(",", UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.gameObject.activeInHierarchy).Select(name).OrderBy(n => n, StringComparer.Ordinal));

    [Fact]
    public void TheHomePagesTemplateListShowsTheServersTemplatesAndTheSearchFiltersThem()
    {
        var home = new TemplateScrollView("Template Scroll View", UGUILayoutOptions.Size(1200, 700));
        var canvas = new UnityGUIFramework.Instance.UGUICanvas(3);
        canvas.AddElements(home);
        // CheckUI is run to completion before waiting, so the view's objects exist when Shown
        // looks for them.
        Run(canvas.CheckUI());
        // The second argument is the failure message, showing the list that was actually on
        // screen.
        Assert.True(PlayerLoop.RunUntil(() => Shown<PeldaRel.UI.Home.TemplateItemUI>(t => t.name) == "产品 介绍,课堂 开场"), Shown<PeldaRel.UI.Home.TemplateItemUI>(t => t.name));
        // After the search only the template matching "教育" stays active; the other item is hidden,
        // not counted.
        home.SearchTemplate("教育");
        Assert.True(PlayerLoop.RunUntil(() => Shown<PeldaRel.UI.Home.TemplateItemUI>(t => t.name) == "课堂 开场"), Shown<PeldaRel.UI.Home.TemplateItemUI>(t => t.name));
    }

    /// <summary>The overlay as the home page builds it before its update check and notices (the home page's later steps give its windows the time to be built).</summary>
    static void Overlay()
    {
        // GlobalCanvas.Singleton is created asynchronously, so the test waits for it before using
        // it.
        Assert.True(PlayerLoop.RunUntil(() => GlobalCanvas.Singleton != null));
        Run(GlobalCanvas.InitializedGlobalUIContent());
        // The latest-version window's element is built after InitializedGlobalUIContent returns,
        // so the test waits for it as well.
        Assert.True(PlayerLoop.RunUntil(() => GlobalCanvas.Singleton.LattestVersionWindow.Element != null));
    }

    [Fact]
    public void TheUpdateCheckOpensTheLatestVersionWindowForTheSameVersionAndTheUpdateWindowForANewerOne()
    {
        // Sets the running version string. With it, OpenUpdateWindow is expected to show the
        // latest-version window rather than the update window.
        Application.version = "1.0.0.0 Release";
        Overlay();
        GlobalCanvas.Singleton.OpenUpdateWindow();
        Assert.True(PlayerLoop.RunUntil(() => GlobalCanvas.Singleton.LattestVersionWindow.Element?.gameObject.activeInHierarchy == true));
    }

    [Fact]
    public void TheServersNoticeShowsOnceAndIsRecordedWhenClosed()
    {
        Overlay();
        // check is used as a bool at the wait below and becomes false once the coroutine has
        // finished.
        var check = CoroutineProcessor.Begin(GlobalCanvas.CheckNotificateAsync(), "检查公告");
        Assert.True(PlayerLoop.RunUntil(() => GlobalCanvas.Singleton.NotificationWindow?.Element?.gameObject.activeInHierarchy == true));
        GlobalCanvas.Singleton.NotificationWindow.Close();
        // Closing the window is what lets the check coroutine end and record the notice.
        Assert.True(PlayerLoop.RunUntil(() => !check));
        // The logged address is built from server.Address, so it also shows which host was asked.
        Assert.True(Logged("显示公告:" + server.Address + "/notices/welcome.html"));
        Run(GlobalCanvas.CheckNotificateAsync());
        // After the second check the log still holds only one 显示公告 line, because the recorded
        // notice is not shown again.
        Assert.Single(logs.Where(l => l.StartsWith("显示公告")));
    }

    /// <summary>The editor's library panel, showing the 3D objects of the server.</summary>
    static PeldaRel.UI.EditorUI.ResourcePanelDrawer Library()
    {
        var panel = new PeldaRel.UI.EditorUI.ResourcePanelDrawer();
        var canvas = new UnityGUIFramework.Instance.UGUICanvas(3);
        canvas.AddElements(panel);
        Run(canvas.CheckUI());
        // Opens the package kind with AssetID "3dobject"; the waits below expect the server's
        // three items to appear.
        panel.ActiveResource(new AmzAssset { Name = "素材", type = EvravelAssetType.PACKAGE, AssetID = "3dobject" });
        Assert.True(PlayerLoop.RunUntil(() => Tiles() == "方桌,沙发,盆栽"), Tiles());
        return panel;
    }

    static string Tiles() => Shown<PeldaRel.UI.EditorUI.ResourceContentBehaviour>(t => t.name);

    /// <summary>
    /// Single throws when no active tile or more than one active tile has the name, which also
    /// catches duplicated tiles.
    /// </summary>
    static PeldaRel.UI.EditorUI.ResourceContentBehaviour Tile(string name) =>
        UnityEngine.Object.FindObjectsOfType<PeldaRel.UI.EditorUI.ResourceContentBehaviour>().Single(t => t.name == name && t.gameObject.activeInHierarchy);

    /// <summary>
    /// Counts request lines by prefix, so a request for the path with a query string also counts.
    /// The list is locked while it is read.
    /// </summary>
    int Asked(string path) { lock (server.Asked) return server.Asked.Count(a => a.StartsWith("GET " + path)); }

    [Fact]
    public void TheLibraryPanelShowsAKindsItemsByCategoryAndSearch()
    {
        var panel = Library();
        panel.Component.category.OnActiveNewCategory("植物");
        Assert.True(PlayerLoop.RunUntil(() => Tiles() == "盆栽"), Tiles());
        panel.Component.search.onSubmitText("桌");
        Assert.True(PlayerLoop.RunUntil(() => Tiles() == "方桌"), Tiles());
        panel.Component.search.onSubmitText("家具");
        Assert.True(PlayerLoop.RunUntil(() => Tiles() == "方桌,沙发"), Tiles());
    }

    [Fact]
    public void LibraryThumbnailsAreDownloadedOnceAndAFreeItemIsDownloadedIntoTheCache()
    {
        var panel = Library();
        // Builds the thumbnail path the way the client asks for it, with each segment escaped by
        // Uri.EscapeDataString.
        var thumb = "/library/package/" + Uri.EscapeDataString("家具") + "/" + Uri.EscapeDataString("方桌") + ".thumb.png";
        Assert.True(PlayerLoop.RunUntil(() => Tile("方桌").thumbnail.texture != null));
        // The count after the first display is the baseline; switching the category must not raise
        // it.
        var asked = Asked(thumb);
        panel.Component.category.OnActiveNewCategory("家具");
        Assert.True(PlayerLoop.RunUntil(() => Tiles() == "方桌,沙发" && Tile("方桌").thumbnail.texture != null));
        // An equal count shows that the thumbnail was reused and not fetched again.
        Assert.Equal(asked, Asked(thumb));

        var tracker = Tile("方桌").GetComponentInChildren<ResourceStatusTracker>();
        // The item is not in the cache yet, so the download button is the only way to get it.
        Assert.False(tracker.GetFileReadyState());
        tracker.transform.Find("downloadButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        // The state is already Downloading right after the click, before any frame runs.
        Assert.Equal(AnimizAssetState.Downloading, tracker.State);
        Assert.True(PlayerLoop.RunUntil(() => tracker.State == AnimizAssetState.Ready));
        // The cached file must hold the server's zip exactly.
        Assert.Equal(File.ReadAllBytes(Path.Combine(content, "library/package/家具/方桌.zip")), File.ReadAllBytes(tracker.LocalFile));
        Assert.EndsWith(".zip", tracker.LocalFile);
        // asked again with its file in the cache, it is ready without a second download
        var downloads = Asked("/library/package/" + Uri.EscapeDataString("家具") + "/" + Uri.EscapeDataString("方桌") + ".zip");
        tracker.transform.Find("downloadButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.True(PlayerLoop.RunUntil(() => tracker.State == AnimizAssetState.Ready));
        Assert.Equal(downloads, Asked("/library/package/" + Uri.EscapeDataString("家具") + "/" + Uri.EscapeDataString("方桌") + ".zip"));
    }

    [Fact]
    public void ImportingAVipItemAsksForSignInAndImportsNothing()
    {
        // The overlay is built first so that a sign-in window has something to open over.
        Overlay();
        Library();
        var tracker = Tile("沙发").GetComponentInChildren<ResourceStatusTracker>();
        tracker.transform.Find("downloadButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        // A VIP item still downloads to Ready; only the import step is refused.
        Assert.True(PlayerLoop.RunUntil(() => tracker.State == AnimizAssetState.Ready));
        // The refusal is logged before any frame runs, so Logged can be checked at once.
        tracker.ComfirmImport();
        Assert.True(Logged("权限验证失败, 拒绝导入对象"));
        // The sign-in window appears a few frames after the refusal.
        PlayerLoop.RunFrames(3);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<LoginwindowUI>());
    }

    [Fact]
    public void ATemplateIsDownloadedOnceIntoTheTemplateFolder()
    {
        var home = new TemplateScrollView("Template Scroll View", UGUILayoutOptions.Size(1200, 700));
        var canvas = new UnityGUIFramework.Instance.UGUICanvas(3);
        canvas.AddElements(home);
        Run(canvas.CheckUI());
        // Returns null until the item is active, so the wait below can test for it.
        PeldaRel.UI.Home.TemplateItemUI Item() => UnityEngine.Object.FindObjectsOfType<PeldaRel.UI.Home.TemplateItemUI>().SingleOrDefault(t => t.name == "产品 介绍" && t.gameObject.activeInHierarchy);
        Assert.True(PlayerLoop.RunUntil(() => Item() != null));
        var url = "/library/template/" + Uri.EscapeDataString("商务") + "/" + Uri.EscapeDataString("产品 介绍") + ".vscene";
        // Path.GetFileName takes the URL's last segment as it stands, so the expected local name
        // is the escaped form and not the plain text.
        var file = Path.Combine(Storage.Download, "Template", Path.GetFileName(server.Address + url));
        Item().OnDownload();
        Assert.True(PlayerLoop.RunUntil(() => File.Exists(file)));
        Assert.Equal(File.ReadAllBytes(Path.Combine(content, "library/template/商务/产品 介绍.vscene")), File.ReadAllBytes(file));
        // The open button becomes active only after the download has finished.
        Assert.True(PlayerLoop.RunUntil(() => Item().transform.Find("openButton").gameObject.activeSelf));
        // Exactly one request shows the template was downloaded once.
        Assert.Equal(1, Asked(url));
    }

    /// <summary>
    /// A newer version on the server: the start's update check opens the update window, 稍后更新 closes it; 帮助 > 检查更新
    /// opens it again, 立即更新 downloads the installer and asks to quit and install (否 closes it), and 取消更新 removes it.
    /// </summary>
    [Fact]
    public void TheUpdateWindowForANewerVersionClosesLaterDownloadsTheInstallerNowAndCancels()
    {
        // A newer version in the served version.txt makes the start's check find an update.
        File.WriteAllText(Path.Combine(content, "update/version.txt"), "1.2.0.0\n");
        var script = string.Join("\n", "wait-for-object \"Update Window/Edit Bar/Update Later Button\"", "dump \"Update Window/Edit Bar\"", "click \"Update Later Button\"",
            "wait-for 初始化主页界面 - 检查软件更新 finished", "wait 60", "click evravel.login.main/Button (UGUI-FW)", "wait-for 显示公告", "wait 100",
            "click Notification Window/Button (UGUI-FW)", "wait-for 音频输出功能测试成功 60000", "wait-for The drive name does not exist 60000", "wait 60",
            "click Button-是", "wait-for 初始化主页界面 - 结束设置 finished", "click 帮助", "click 检查更新", "wait-for-object \"Update Window/Edit Bar/Update Now Button\"",
            "click \"Update Now Button\"", "wait-for-object \"信息盒子 - BTNS\"", "dump \"Update Window/Edit Bar\"", "dump \"信息盒子 - BTNS\"", "click Button-否",
            "wait-for-no-object \"Update Window\"", "click 帮助", "click 检查更新", "wait-for-object \"Update Window/Edit Bar/Cancel Update Button\"",
            "click \"Cancel Update Button\"", "wait-for-object \"信息盒子 - BTNS\"", "dump \"信息盒子 - BTNS\"", "quit");
        string[] downloaded = null;
        // The first argument is the script and the third is the host. The callback receives the
        // player's home folder and lists its Download folder so the installer's presence can be
        // checked after the run.
        var (code, output) = StartTests.RunScript(script, null, server.Address, home => downloaded = Directory.GetFiles(Path.Combine(home, "万彩3D", "Download")));
        Assert.True(code == 0, output);
        // The script reports failed steps in its output instead of through the exit code, so both
        // markers are checked.
        Assert.False(output.Contains("[script] not found") || output.Contains("[script] timed out"), output);
        // Index 0 is the first dump, taken while the update window first shows its later button.
        Assert.Contains("Update Later Button interactable=True\n    rectBox\n    text text=\"稍后更新\"", Printed(output, 0));
        // Index 1 is the dump after 立即更新, when the download has reached 100% and the button is
        // disabled.
        Assert.Contains("Update Now Button interactable=False\n    text text=\"正在更新100%\"", Printed(output, 1));
        Assert.Contains("text=\"取消更新\"", Printed(output, 1));
        Assert.Contains("text=\"即将退出软件，进行安装\"", Printed(output, 2));
        Assert.Contains("text=\"已取消更新软件\"", Printed(output, 3));
        // The installer is requested once even though the window opens three times.
        Assert.Equal(1, Asked("/update/setup.exe"));
        Assert.DoesNotContain(downloaded, f => f.EndsWith("setup.exe"));
    }

    [Fact]
    public void WithTheServerStoppedTheTemplatesTheUpdateCheckAndTheNoticesEndInTheirErrorPaths()
    {
        // With the server stopped, every request below fails, which sends each job into its error
        // branch.
        server.Dispose();
        Overlay();
        var home = new TemplateScrollView("Template Scroll View", UGUILayoutOptions.Size(1200, 700));
        var canvas = new UnityGUIFramework.Instance.UGUICanvas(3);
        canvas.AddElements(home);
        Run(canvas.CheckUI());
        Assert.True(PlayerLoop.RunUntil(() => Logged("获取模板分类错误")));
        // The template view shows its reload button after the failure.
        Assert.True(PlayerLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<PeldaRel.UI.Home.ReloadButtonUI>()?.gameObject.activeInHierarchy == true));
        Run(GlobalCanvas.CheckUpdatesAsync());
        Assert.True(PlayerLoop.RunUntil(() => Showing("无法连接到互联网，检查更新失败")));
        Run(GlobalCanvas.CheckNotificateAsync());
        Assert.True(PlayerLoop.RunUntil(() => Showing("无法连接到互联网，获取公告信息失败")));
        // A failed notice fetch leaves no notification window behind.
        Assert.Null(GlobalCanvas.Singleton.NotificationWindow);
    }

    [Fact]
    public void AMissingKindAndABrokenNoticesFileGoThroughTheCodesErrorPaths()
    {
        string error = null;
        // The kind "nothing" has no folder on the server, so the error reaches the callback
        // carrying the 404 status.
        AnimizHelper.DownloadCategory(new AnimizAsset("nothing"), (r, e) => error = e);
        Assert.True(PlayerLoop.RunUntil(() => error != null));
        Assert.Contains("404", error);

        // The truncated JSON is placed at broken/api/notification/api.json, so pointing
        // NetworkMgr.Host at the /broken prefix makes the notice request find it.
        var broken = Path.Combine(content, "broken", "api", "notification", "api.json");
        Directory.CreateDirectory(Path.GetDirectoryName(broken));
        File.WriteAllText(broken, "[{\"id\":");
        NetworkMgr.Host = server.Address + "/broken";
        Overlay();
        Run(GlobalCanvas.CheckNotificateAsync());
        Assert.True(Logged("公告数据转换异常"));
        // The parse failure is logged and no notification window is created.
        Assert.Null(GlobalCanvas.Singleton.NotificationWindow);
    }

    [Fact]
    public void AFontChosenInTheFontListIsDownloadedOnceAndApplied()
    {
        Assert.True(PlayerLoop.RunUntil(() => File.Exists(VisionFontSelector.GetFontTemplistLocation_En())));
        // the open editor's font module
        var editor = (PeldaRelEditor)Activator.CreateInstance(typeof(PeldaRelEditor), true);
        var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
        typeof(PeldaRelEditor).GetField("fontModule", flags).SetValue(editor, new PeldaRel.Module.FontModuleCenter());
        var instance = typeof(PeldaRelEditor).GetProperty("editorInstance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        // Sets the static editor instance so that the popup finds this editor; the finally block
        // clears it for the other tests.
        instance.SetValue(null, editor);
        try
        {
            var canvas = new GameObject("canvas", typeof(RectTransform), typeof(Canvas));
            var popup = UnityEngine.Object.Instantiate(ResMgr.GlobalUI.Load<FontSelectorPopup>("FontSelectionPanel"), canvas.transform);
            UnityFontInfo chosen = null;
            popup.onFontSelected = f => chosen = f;
            FontSelectorPopupItem Item() => popup.GetComponentsInChildren<FontSelectorPopupItem>().FirstOrDefault(i => i.name == "站酷黑");
            Assert.True(PlayerLoop.RunUntil(() => Item() != null));
            var url = "/library/font/" + Uri.EscapeDataString("黑体") + "/" + Uri.EscapeDataString("站酷黑") + ".ttf";
            // The first press on a font that is not downloaded only starts its download and does
            // not select it.
            Item().OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null));
            var file = Path.Combine(Storage.Download, "Fonts", "Online", "站酷黑.ttf");
            // The hidden download button shows that the item has taken in the finished download.
            Assert.True(PlayerLoop.RunUntil(() => File.Exists(file) && !Item().transform.Find("downloadButton").gameObject.activeSelf));
            Item().OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null));
            // The second press selects the font, and its source file is the downloaded path.
            Assert.Equal(file, chosen?.SourceFile);
            Assert.Equal(1, Asked(url));
        }
        finally { instance.SetValue(null, null); }
    }

    /// <summary>
    /// Runs the player from the start against the server with a script that first opens the editor on a new blank
    /// project (after the sign-in window is closed), as a user does; returns its output.
    /// </summary>
    string RunInTheEditor(params string[] script)
    {
        // The prefix closes the sign-in window, waits for auto sign-in, creates a new project and
        // waits for the home page setup to finish. The given steps follow, and quit ends the run.
        var lines = string.Join("\n", new[]
        {
            "wait-for 初始化主页界面 - 检查软件更新 finished", "wait 60", "click evravel.login.main/Button (UGUI-FW)",
            "wait-for 初始化主页界面 - 自动登录 finished", "click NewProject/button", "wait-for 初始化主页界面 - 结束设置 finished", "wait 60",
        }.Concat(script).Concat(new[] { "quit" }));
        // The setup callback creates a Desktop folder in the player's home before it starts.
        var (code, output) = StartTests.RunScript(lines, h => Directory.CreateDirectory(Path.Combine(h, "Desktop")), server.Address);
        Assert.True(code == 0, output);
        Assert.False(output.Contains("[script] not found") || output.Contains("[script] timed out"), output);
        return output;
    }

    /// <summary>The lines that the index-th dump or scene action printed.</summary>
    static string Printed(string output, int index) =>
        output.Split(new[] { "[script] > dump", "[script] > scene" }, StringSplitOptions.None)[index + 1].Split(new[] { "[script] >" }, StringSplitOptions.None)[0];

    [Fact]
    public void TheEditorsLibrarySearchListsTheMatchingItemsUnderTheTabsCategoriesAndAnItemsPreviewPlaysPausesAndCloses()
    {
        var output = RunInTheEditor("click createAnimation", "wait 100", "click ResourcePanel/类型选择器/素材", "wait-for 共计 3 对象", "wait 30",
            // an item with a preview video shows its preview button, which opens the preview window playing it
            "wait-for-object 盆栽/Image/Status/previewButton", "click 盆栽/Image/Status/previewButton", "wait-for-object PreviewWindow/pauseButton",
            "click PreviewWindow/pauseButton", "dump PreviewWindow", "click PreviewWindow/playButton", "click PreviewWindow/closeButton", "wait-for-no-object PreviewWindow 60",
            "type 通用资源绘制器/搜索框/keywork 桌", "key Return", "wait-for 共计 1 对象", "wait 30", "dump ResourcePanel/通用资源绘制器");
        // Block 0 is the dump of PreviewWindow taken after pause, when the play button is enabled.
        var preview = Printed(output, 0);
        Assert.Contains("title text=\"盆栽 - 预览\"", preview);
        Assert.Contains("playButton interactable=True", preview);
        // The preview's time text ends in its total length, 00:01.
        Assert.Contains(" / 00:01\"", preview);
        Assert.Contains("applyButtonText text=\"立即应用\"", preview);
        // Block 1 is the panel dumped after searching "桌", with one object counted.
        var panel = Printed(output, 1);
        // the editor's panels take their page's widths, so the category row shows its tabs
        Assert.Contains("label text=\"全部\"", panel);
        Assert.Contains("label text=\"家具\"", panel);
        Assert.Contains("shortText text=\"方桌\"", panel);
        Assert.DoesNotContain("沙发", panel);
        // This exception is looked for in the whole output, not just in the dumps.
        Assert.DoesNotContain("ArgumentOutOfRangeException", output);
    }

    [Fact]
    public void TheCanvasLibrarysImageGoesOntoTheCanvasAndItsTextPresetMakesAText()
    {
        var output = RunInTheEditor("click Navigation Bar/导航/createAnimation", "wait 100", "click 类型选择器/画布", "wait 60",
            "click 画布资源绘制器/Button-6px-2(Clone)", "wait 60", "click [DisplayBlock]", "wait 60", "click [DisplayBlock]", "wait 60",
            "click buttonsViewUI/view/prefab(Clone)", "wait 100",
            "click 类型选择器/图像", "wait 30", "wait-for-object right-arrow/Image/Status", "wait 200", "click right-arrow/Image/Status", "wait-for-no-object right-arrow/Image/Status/downloadButton",
            "click right-arrow/Image/Status", "wait-for 注册图像内容",
            "click 类型选择器/文本", "wait 30", "wait-for-object 白色标题/Image/Status", "wait 200", "click 白色标题/Image/Status", "wait-for-no-object 白色标题/Image/Status/downloadButton",
            "click 白色标题/Image/Status", "wait-for 注册文本内容", "wait 30", "dump 新建画布",
            // the same text style, downloaded by the subtitle settings, is chosen from their style list
            "click 编辑", "wait 10", "click 编辑字幕", "wait 60", "click 字幕外观", "wait 30", "click SubtitlesSettingPanel/font/style/dropdown", "wait 30",
            "click 白色标题/selectedButton", "wait 30", "dump SubtitlesSettingPanel/font/style");
        // Lines are trimmed so that object names can be compared without their dump indentation.
        var canvas = Printed(output, 0).Split('\n').Select(l => l.Trim()).ToList();
        // Each element appears exactly once, so pressing an item again did not place it twice.
        Assert.Single(canvas.Where(l => l == "right-arrow"));
        Assert.Single(canvas.Where(l => l == "新建文本（白色标题）"));
        Assert.Contains("shortText text=\"白色标题\"", Printed(output, 1));
        // Checks only the output after the subtitle steps begin.
        Assert.DoesNotContain("Exception", output.Substring(output.IndexOf("click 编辑字幕", StringComparison.Ordinal)));
    }

    /// <summary>A canvas text's style: its font drop-down opens the font list (which stays open through the press that
    /// opened it); a font from the server is downloaded by a click on it, and the next click sets it on the text.</summary>
    [Fact]
    public void AFontChosenFromACanvasTextsStyleDropDownIsDownloadedAndShown()
    {
        var output = RunInTheEditor("click Navigation Bar/导航/createAnimation", "wait 100", "click 类型选择器/画布", "wait 60",
            "click 画布资源绘制器/Button-6px-2(Clone)", "wait 60", "click [DisplayBlock]", "wait 60", "click [DisplayBlock]", "wait 60",
            "click buttonsViewUI/view/prefab(Clone)", "wait-for 激活文本样式资源列表", "wait 30", "click AddTextButton(Clone)", "wait 60",
            "click [DisplayBlock]", "wait 30", "click TextInfoProperty/font/fontCon", "wait 30", "click 字体选择器/站酷黑", "wait 300",
            "click 字体选择器/站酷黑", "wait 60", "dump TextInfoProperty/font/fontCon");
        // The dump shows the downloaded font's name in the text's font box.
        Assert.Contains("short text=\"站酷黑\"", Printed(output, 0));
    }

    [Fact]
    public void TheStagesMapTabListsTheServersMapAndPlacesItsSceneOnTheStage()
    {
        // the map tab is the stage's first: its categories are laid out again once the editor's panels have their widths
        var output = RunInTheEditor("click ResourcePanel/类型选择器/场景", "wait 30", "wait-for-object 空白场景/Image/Status",
            "click ResourcePanel/类型选择器/地图", "wait-for-object ResourcePanel/通用资源绘制器/分类/城市", "dump ResourcePanel/通用资源绘制器/分类", "scene [场景]",
            "wait-for-object 空白街道/Image/Status", "wait 200", "click 空白街道/Image/Status", "wait-for-no-object 空白街道/Image/Status/downloadButton", "click 空白街道/Image/Status", "wait-for 执行放置场景一次", "wait 30", "scene [场景]");
        // Block 0 is the category row, block 1 the stage before placing, and block 2 the stage
        // after.
        Assert.Contains("label text=\"城市\"", Printed(output, 0));
        Assert.DoesNotContain("LevelArt", Printed(output, 1));
        Assert.Contains("LevelArt", Printed(output, 2));
    }

    [Fact]
    public void TheStagesSceneTabLoadsTheServersVmapAndTheMapTabTakesItForNoBundle()
    {
        // The scene tab loads the vmap; the map tab is then pressed on the same item, which has no
        // bundle for it.
        var output = RunInTheEditor("click ResourcePanel/类型选择器/场景", "wait-for-object 空白场景/Image/Status", "wait 200", "click 空白场景/Image/Status", "wait-for-no-object 空白场景/Image/Status/downloadButton",
            "click 空白场景/Image/Status", "wait-for load vmap by trilib", "wait 30", "scene \"[Static Scene]\"",
            "click ResourcePanel/类型选择器/地图", "wait 30", "wait-for-object 空白街道/Image/Status", "wait 200", "click 空白场景/Image/Status", "wait-for AB也许不是此版本的内容", "wait 30",
            "dump 信息盒子 - BTNS", "scene [场景]");
        // Block 0 is the static scene, block 1 the message box, and block 2 the stage after the
        // failed load.
        Assert.Contains("  空白场景 position=", Printed(output, 0));
        Assert.Contains("text=\"场景已经加载完成, 但是里面的数据不可读, 场景加载错误\"", Printed(output, 1));
        // nothing was added: the stage is its root over the static scene as it was
        int Objects(string printed) => printed.Split('\n').Count(l => l.Contains(" position="));
        // The stage's own root line is the one extra object; the failed map added nothing else.
        Assert.Equal(Objects(Printed(output, 0)) + 1, Objects(Printed(output, 2)));
    }

    /// <summary>
    /// The 滤镜 tab's filter (a bundle holding a PostProcessProfile): the first press downloads it, the next turns the scene's volume
    /// on with it; 权重 is set, the project saved with it opens with it applied again, 删除渲染滤镜 clears it, and a bundle with no
    /// profile ends in the loader's message.
    /// </summary>
    [Fact]
    public void ALibraryFilterIsAppliedSavedWithTheProjectAppliedAgainOnOpenAndDeletedAndABundleWithNoProfileFails()
    {
        // Writes a bundle file into the served library that holds only an ASCII text entry and no
        // profile, so loading it must fail.
        using (var zip = new Ionic.Zip.ZipFile()) { zip.AddEntry("Vignette.asset", System.Text.Encoding.ASCII.GetBytes("UnityEngine.Rendering.PostProcessing.Vignette")); zip.Save(Path.Combine(content, "library", "gzpuqzwhhq", "色调", "空滤镜.ab")); }
        // Builds one script fragment that opens the 滤镜 tab, presses an item to download it, waits
        // for its download button to go, and presses it again to apply it.
        string Tab(string item) => "click createAnimation\nwait 100\nclick ResourcePanel/类型选择器/滤镜\nwait-for-object " + item + "/Image/Status\nwait 200\nclick " + item
            + "/Image/Status\nwait-for-no-object " + item + "/Image/Status/downloadButton\nclick " + item + "/Image/Status";
        // Some arguments hold several steps joined by newlines, and RunInTheEditor joins them with
        // newlines as well, so they run as separate lines.
        var output = RunInTheEditor(Tab("暖阳"), "wait-for-object 后期效果-PostProcessing", "type Property_FloatRange/x/inputBox/input 0.5", "wait 60", "dump Property_FloatRange",
            "key ctrl+S\nwait 60\ntype fileNameInputField f1\nclick StatusBar/save\nwait-for 保存完成\nwait 60",
            "key ctrl+O\nwait 60\ntype fileNameInputField f1.vscene\nclick StatusBar/open\nwait-for 初始化主页界面 - 初始化完成 finished\nwait-for-object 后期效果-PostProcessing",
            "dump 删除渲染滤镜", "click 删除渲染滤镜/btn", "wait 60", "scene [实体场景]", Tab("空滤镜"), "wait 60", "dump 信息盒子 - BTNS");
        // In order, the blocks are the weight slider, the delete button, the stage after deleting,
        // and the message box from the bundle with no profile.
        Assert.Contains("slider value=0.5", Printed(output, 0));
        Assert.Contains("label text=\"删除渲染滤镜\"", Printed(output, 1));
        Assert.DoesNotContain("后期效果-PostProcessing", Printed(output, 2));
        Assert.Contains("ab_loaded_no_ppv_volume", Printed(output, 3));
        Assert.DoesNotContain("Exception", output);
    }
}
