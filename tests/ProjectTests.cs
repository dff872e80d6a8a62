using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PeldaRel;
using PeldaRel.Decomposing;
using PeldaRel.FIleBrowser;
using PeldaRel.UI;
using UnityEngine;
using Xunit;

/// <summary>Projects on disk: the in-app file browser, the project file, its opening and the scene files.</summary>
public class ProjectTests : EngineTest, IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "project-tests-" + Guid.NewGuid().ToString("N"));
    readonly PeldaRelProgram oldProgram = AM3D.program;
    readonly List<string> logs = new List<string>();

    public ProjectTests()
    {
        Directory.CreateDirectory(dir);
        var handler = CoroutineProcessor.exceptionHandler;
        AM3D.program = new PeldaRelProgram();
        CoroutineProcessor.exceptionHandler = handler;
        ResMgr.Init();
        AM3D.program.App.Setting.AddFromFolder<QualaDex.Serializable.ColorProfile>("Settings");
        AM3D.program.App.Setting.AddFromFolder<QualaDex.Serializable.UGUITextPreset>("Settings");
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string condition, string stackTrace, LogType type) { lock (logs) logs.Add(type + " " + condition + "\n" + stackTrace); }

    void IDisposable.Dispose()
    {
        Dispose();
        Application.logMessageReceived -= OnLog;
        AM3D.program = oldProgram;
        Directory.Delete(dir, true);
    }

    /// <summary>The browser the program builds with its overlay, as the home page's global UI step does.</summary>
    FileBrowser Browser()
    {
        Assert.True(PlayerLoop.RunUntil(() => GlobalCanvas.Singleton != null && GameObject.Find("Mask") != null));
        try { Run(GlobalCanvas.InitializedGlobalUIContent()); } catch (Exception e) { throw new Exception(string.Join("\n", logs), e); }
        var browser = GlobalCanvas.Singleton.fileBrowser;
        Assert.True(PlayerLoop.RunUntil(() => browser.statusBarControl.statusBarUI != null && browser.fileProfileList.fileProfileListUI != null));
        PlayerLoop.RunFrames(5);
        return browser;
    }

    static T Field<T>(object o, string name) =>
        (T)o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(o);

    /// <summary>The items the list shows, in their order on screen (rows down, then left to right).</summary>
    static string[] Shown(FileBrowser browser) => browser.fileProfileList.fileProfileListUI.GetComponentsInChildren<FileItemUI>()
        .OrderByDescending(i => i.Rect.anchoredPosition.y).ThenBy(i => i.Rect.anchoredPosition.x).Select(i => i.name).ToArray();

    static void Click(UnityEngine.UI.Button button) => button.onClick.Invoke();

    [Fact]
    public void BrowserListsTheFolderWithTheFilterAndReturnsTheChosenFile()
    {
        var desk = Directory.CreateDirectory(Path.Combine(dir, "Desktop")).FullName;
        File.WriteAllText(Path.Combine(desk, "b.vscene"), "xx");
        File.WriteAllText(Path.Combine(desk, "a.vscene"), "x");
        File.WriteAllText(Path.Combine(desk, "c.txt"), "x");
        Directory.CreateDirectory(Path.Combine(desk, "sub"));
        File.WriteAllText(Path.Combine(desk, "sub", "d.vscene"), "x");
        StorageInfoProvider.DefaultFolder = desk;
        var browser = Browser();
        var status = browser.statusBarControl.statusBarUI;
        var search = browser.searchBarControl.searchBarUI;
        string chosen = null;
        new FileBrowserUtility().BrowserAndOpenProject(f => chosen = f);
        PlayerLoop.RunFrames(2);
        // The project filter first, then all files.
        Assert.Equal(new[] { "a.vscene", "b.vscene", "sub" }, Shown(browser).OrderBy(n => n));
        status.fileTypeDropdown.value = 1;
        Assert.Equal(new[] { "a.vscene", "b.vscene", "c.txt", "sub" }, Shown(browser).OrderBy(n => n));
        status.fileTypeDropdown.value = 0;

        // The path bar ends with the folder's own name; its parent's node opens the parent.
        var nodes = browser.filePathList.filePathListUI.GetComponentsInChildren<FilePathUI>().Where(n => n.gameObject.activeSelf).ToList();
        Assert.Equal("Desktop", nodes.Last().name);
        Click(Field<UnityEngine.UI.Button>(nodes[nodes.Count - 2], "filePathBtn"));
        Assert.Equal(dir, search.GetCurFolderPath());
        Assert.Equal(new[] { "Desktop" }, Shown(browser));
        // Back, then into a folder by double click, and up.
        Click(Field<UnityEngine.UI.Button>(search, "returnBtn"));
        Assert.Equal(desk, search.GetCurFolderPath());
        var list = browser.fileProfileList.fileProfileListUI;
        list.OnPointerDown(Path.Combine(desk, "sub"));
        list.OnPointerDown(Path.Combine(desk, "sub"));
        Assert.Equal(new[] { "d.vscene" }, Shown(browser));
        Click(Field<UnityEngine.UI.Button>(search, "moveUpBtn"));
        Assert.Equal(desk, search.GetCurFolderPath());

        // A new folder, then renamed by a second, slower click on it.
        Click(Field<UnityEngine.UI.Button>(search, "newFolderBtn"));
        Assert.True(Directory.Exists(Path.Combine(desk, "新建文件夹")));
        Assert.Contains("新建文件夹", Shown(browser));
        var created = Path.Combine(desk, "新建文件夹");
        list.OnPointerDown(created);
        PlayerLoop.RunUntil(() => false, 0.6f);
        list.OnPointerDown(created);
        var item = list.GetComponentsInChildren<FileItemUI>().Single(i => i.name == "新建文件夹");
        var input = Field<UnityEngine.UI.InputField>(item, "nameInputField");
        Assert.True(input.gameObject.activeSelf);
        input.onEndEdit.Invoke("renamed");
        Assert.True(Directory.Exists(Path.Combine(desk, "renamed")));
        Assert.False(Directory.Exists(created));

        // Search in the folder, sort by name, date and size both ways.
        Click(Field<UnityEngine.UI.Button>(search, "refreshBtn"));
        browser.SearchFile("VSC");
        Assert.Equal(new[] { "a.vscene", "b.vscene" }, Shown(browser).OrderBy(n => n));
        File.SetLastWriteTime(Path.Combine(desk, "a.vscene"), DateTime.Now.AddDays(-1));
        browser.RefreshFileList(desk);
        var sort = Field<SortBarUI>(browser.sortBar, "sortBarUI");
        Click(Field<UnityEngine.UI.Button>(sort, "nameBox"));
        Assert.Equal(new[] { "b.vscene", "a.vscene", "sub", "renamed" }, Shown(browser));
        Click(Field<UnityEngine.UI.Button>(sort, "nameBox"));
        Assert.Equal(new[] { "renamed", "sub", "a.vscene", "b.vscene" }, Shown(browser));
        Click(Field<UnityEngine.UI.Button>(sort, "updateTimeBox"));
        Assert.Equal("a.vscene", Shown(browser)[2]);
        Click(Field<UnityEngine.UI.Button>(sort, "updateTimeBox"));
        Assert.Equal("b.vscene", Shown(browser)[0]);
        Click(Field<UnityEngine.UI.Button>(sort, "sizeBox"));
        Assert.Equal(new[] { "renamed", "sub", "a.vscene", "b.vscene" }, Shown(browser));
        Click(Field<UnityEngine.UI.Button>(sort, "sizeBox"));
        Assert.Equal(new[] { "b.vscene", "a.vscene", "renamed", "sub" }, Shown(browser));

        // Large icons, then the chosen file on confirm (the path bar's last node drops the folder clicked before).
        Click(Field<UnityEngine.UI.Button>(browser.filePathList.filePathListUI.GetComponentsInChildren<FilePathUI>().Last(n => n.gameObject.activeSelf), "filePathBtn"));
        Field<UnityEngine.UI.Toggle>(status, "largeIcon").isOn = true;
        Assert.All(list.GetComponentsInChildren<FileItemUI>(), i => Assert.IsType<FileLargeIconUI>(i));
        Assert.False(Field<UnityEngine.UI.Toggle>(status, "detail").isOn);
        list.OnPointerDown(Path.Combine(desk, "a.vscene"));
        Assert.Equal("a.vscene", status.fileNameInputField.text);
        Click(Field<UnityEngine.UI.Button>(status, "open"));
        Assert.Equal(Path.Combine(desk, "a.vscene"), chosen);
        Assert.False(browser.Element.gameObject.activeSelf);

        // Cancel gives nothing; the browser opens again at the folder browsed last.
        chosen = null;
        new FileBrowserUtility().BrowserAndOpenProject(f => chosen = f);
        Assert.Equal(desk, search.GetCurFolderPath());
        Click(Field<UnityEngine.UI.Button>(status, "cancel"));
        Assert.Null(chosen);
        Assert.False(browser.Element.gameObject.activeSelf);
        Assert.DoesNotContain(logs, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void FilesThatAreNotProjectsFailThroughTheLoadingScreenBackToTheHomePage()
    {
        Assert.True(PlayerLoop.RunUntil(() => GlobalCanvas.Singleton != null && GameObject.Find("Mask") != null));
        var text = Path.Combine(dir, "notes.vscene");
        File.WriteAllText(text, "just some text");
        var empty = Path.Combine(dir, "empty.vscene");
        File.WriteAllBytes(empty, new byte[0]);
        SLModule.SetSaveFileName("");
        foreach (var file in new[] { text, empty })
        {
            logs.Clear();
            SceneMgr.LoadProjectExtra(file, false);
            Assert.True(PlayerLoop.RunUntil(() => UIMgr.Homepage != null, 20), string.Join("\n", logs));
            Assert.Null(UnityEngine.Object.FindObjectOfType<PeldaRel.Decomposing.ProjectExtra>());
            Assert.Contains(logs, l => l.Contains("您正在尝试打开不支持的文件"));
            Assert.Equal("", ProjectExtra.markAsToLoad);
        }
        Assert.True(string.IsNullOrEmpty(new SLModule().GetSavePath()));
    }

    [Fact]
    public void AProjectFileIsUnpackedIntoTheWorkCacheAndBecomesTheProjectsFile()
    {
        Assert.True(PlayerLoop.RunUntil(() => GlobalCanvas.Singleton != null && GameObject.Find("Mask") != null));
        // A project as the save packs it: index.vproj (the container of the work cache's zip) and a raw dependency, under the password.
        var inner = new Ionic.Zip.ZipFile(System.Text.Encoding.UTF8);
        inner.AddEntry("project.json", "{}");
        inner.AddEntry("Subtitle/subtitle.json", "[]");
        var scene = new VisionScene { contentType = 1, desc = "test" };
        using (var ms = new MemoryStream()) { inner.Save(ms); scene.datas = ms.ToArray(); }
        var index = new MemoryStream();
        scene.Save0(index);
        index.Position = 0;
        var file = Path.Combine(dir, "p.vscene");
        using (var outer = new Ionic.Zip.ZipFile(System.Text.Encoding.UTF8) { Password = "<zip-password>" })
        {
            outer.AddEntry("index.vproj", index);
            outer.AddEntry("raw/abc", "dependency");
            outer.Save(file);
        }
        var cache = Global.Environment.GetTempCacheFolder();
        File.WriteAllText(Path.Combine(cache, "stale.txt"), "from another project");
        SLModule.SetSaveFileName("");

        SceneMgr.LoadProjectExtra(file, false);
        Assert.True(PlayerLoop.RunUntil(() => UIMgr.EditorPage != null, 20), string.Join("\n", logs));
        Assert.Equal("{}", File.ReadAllText(Path.Combine(cache, "project.json")));
        Assert.Equal("[]", File.ReadAllText(Path.Combine(cache, "Subtitle", "subtitle.json")));
        Assert.Equal("dependency", File.ReadAllText(Path.Combine(cache, "raw", "abc")));
        Assert.False(File.Exists(Path.Combine(cache, "stale.txt")));
        Assert.False(File.Exists(Path.Combine(cache, "index.vproj")));
        Assert.Equal(file, new SLModule().GetSavePath());
    }

    /// <summary>
    /// The user's round trip from the start, through the player with a script: going home from a new project with saving, the
    /// browser cancelled, keeps the editor; a new project gets a model (文件 > 导入模型),
    /// ctrl+S saves it through the in-app browser, going home asks about the changes since (是 saves again), the project
    /// opens from the recent projects and from 打开项目 with the model back on the stage, and 另存为 moves it to a new file.
    /// </summary>
    [Fact]
    public void ANewProjectSavedThroughTheBrowserOpensFromTheRecentProjectsAndFromOpenProjectWithItsModelThenSavesAsANewFile()
    {
        const string home = "wait-for 初始化主页界面 - <---清理UI遮挡板 finished\nwait 100\n";
        const string editor = "wait-for 初始化主页界面 - 初始化完成 finished\nwait 100\ndump ProjectName\nscene\n";
        var script = "wait-for 初始化主页界面 - 检查软件更新 finished\nwait 60\nclick evravel.login.main/Button (UGUI-FW)\n"
            + "wait-for 初始化主页界面 - 自动登录 finished\nclick NewProject/button\nwait-for 初始化主页界面 - 结束设置 finished\nwait 60\n"
            // going home with saving (是), its browser cancelled: the editor stays, and a later save does not leave it
            + "click Button-主页\nwait 30\nclick Button-是\nwait 60\nclick StatusBar/cancel\nwait 30\n"
            + "click 编辑器菜单/文件\nwait 30\nclick \"导入模型 - FBX\"\nwait 60\ntype fileNameInputField box.fbx\nclick StatusBar/open\nwait 300\n"
            + "key ctrl+S\nwait 60\ntype fileNameInputField p1\nclick StatusBar/save\nwait-for 保存完成\nwait 60\ndump ProjectName\n"
            + "click Button-主页\nwait 30\ndump 信息盒子 - BTNS\nclick Button-是\n" + home
            + "click HomeNaviToggleBlock#2\nwait 30\ndump Recent Project Scroll View\nclick p1/open\n" + editor
            + "click Button-主页\nwait 30\nclick Button-是\n" + home
            + "click OpenProject/button\nwait 60\ndump 文件概览列表\ntype fileNameInputField p1.vscene\nclick StatusBar/open\n" + editor
            + "click 编辑器菜单/文件\nwait 30\nclick 另存为...\nwait 60\ntype fileNameInputField p2\nclick StatusBar/save\nwait-for 保存完成\nwait 60\ndump ProjectName\n"
            + "click Button-主页\nwait 30\nclick Button-是\n" + home + "click HomeNaviToggleBlock#2\nwait 30\ndump Recent Project Scroll View\nquit\n";
        var (code, output) = StartTests.RunScript(script, h => File.WriteAllText(Directory.CreateDirectory(Path.Combine(h, "Desktop")).FullName + "/box.fbx",
            "o Box\nv 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nvn 0 0 1\nf 1//1 2//1 3//1 4//1\n"));
        Assert.True(code == 0, output);
        string After(string action, int index = 0) => output.Split(new[] { "[script] > " + action + "\n" }, StringSplitOptions.None)[index + 1].Split(new[] { "[script] >" }, StringSplitOptions.None)[0];
        Assert.DoesNotContain("[script] not found", output);
        Assert.DoesNotContain("[script] timed out", output);
        Assert.Contains("projectName input=\"p1\"", After("dump ProjectName"));
        Assert.Contains("似乎还有内容没有保存", After("dump 信息盒子 - BTNS"));
        Assert.Contains("projectName text=\"p1\"", After("dump Recent Project Scroll View"));
        Assert.Contains("nameText text=\"p1.vscene\"", After("dump 文件概览列表"));
        foreach (var opened in new[] { 1, 2 })
        {
            Assert.Contains("projectName input=\"p1\"", After("dump ProjectName", opened));
            Assert.Contains("      box position=", After("scene", opened - 1).Split(new[] { "[实体场景]" }, StringSplitOptions.None).Last());
        }
        // Save as: the project's file becomes the new one, and both are recent projects.
        Assert.Contains("projectName input=\"p2\"", After("dump ProjectName", 3));
        Assert.Contains("projectName text=\"p2\"", After("dump Recent Project Scroll View", 1));
        Assert.Contains("projectName text=\"p1\"", After("dump Recent Project Scroll View", 1));
    }
    const string ToTheEditor = "wait-for 初始化主页界面 - 检查软件更新 finished\nwait 60\nclick evravel.login.main/Button (UGUI-FW)\n"
        + "wait-for 初始化主页界面 - 自动登录 finished\nclick NewProject/button\nwait-for 初始化主页界面 - 结束设置 finished\nwait 60\n";
    const string SaveP1 = "key ctrl+S\nwait 60\ntype fileNameInputField p1\nclick StatusBar/save\nwait-for 保存完成\nwait 60\n";

    /// <summary>
    /// The project's parts come back when it is opened from the editor's menu (文件 > 打开项目): an audio clip, a subtitle, a
    /// canvas layer with its text and a camera key at the playhead (编辑 > 创建镜头), saved with ctrl+S through the browser, and the
    /// timeline shows the key, the subtitle and the audio clip.
    /// </summary>
    [Fact]
    public void AudioASubtitleACanvasLayerWithItsTextAndACameraKeyComeBackWhenTheProjectIsOpenedFromTheEditorsMenu()
    {
        var script = ToTheEditor + "click 文件\nwait 10\nclick 导入音频 - MP3\nwait 30\ntype fileNameInputField tone.wav\nclick StatusBar/open\nwait 200\n"
            + "click 编辑\nwait 10\nclick 编辑字幕\nwait 60\nclick createFirstSubtitle\nwait 30\ntype txtInputField 你好世界\nwait 30\n"
            + "click Navigation Bar/导航/createAnimation\nwait 100\nclick 类型选择器/画布\nwait 60\nclick 画布资源绘制器/Button-6px-2(Clone)\nwait 60\n"
            + "click [DisplayBlock]\nwait 60\nclick [DisplayBlock]\nwait 60\nclick buttonsViewUI/view/prefab(Clone)\nwait 260\nclick AddTextButton(Clone)\nwait 100\n"
            + "click CanvasEditorTip/exit\nwait 100\nclick 编辑\nwait 10\nclick 创建镜头\nwait 60\nscene [实体场景]\n" + SaveP1
            + "click 编辑器菜单/文件\nwait 30\nclick 打开项目\nwait 60\ntype fileNameInputField p1.vscene\nclick StatusBar/open\n"
            + "wait-for 初始化主页界面 - 初始化完成 finished\nwait 300\nclick Button-是\nscene [实体场景]\ndump 新建画布\n"
            + "click 编辑\nwait 10\nclick 编辑字幕\nwait 60\ndump SubtitleListPanelUI\nclick createAnimation\nwait 60\ndump 时间轴UI容器\nquit\n";
        var (code, output) = StartTests.RunScript(script, h =>
        {
            var tone = Path.Combine(Directory.CreateDirectory(Path.Combine(h, "Desktop")).FullName, "tone.wav");
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("/usr/bin/ffmpeg", $"-loglevel error -f lavfi -i sine=duration=2 \"{tone}\"") { UseShellExecute = false }).WaitForExit();
        });
        Assert.True(code == 0, output);
        var parts = output.Split(new[] { "[script] > scene [实体场景]\n" }, StringSplitOptions.None);
        Assert.Equal(3, parts.Length);
        var layer = System.Text.RegularExpressions.Regex.Match(parts[1], @"      新建画布 position=\S+ \S+ \S+ rotation=\S+ \S+ \S+").Value;
        Assert.NotEmpty(layer);
        Assert.Contains(layer, parts[2]);
        Assert.Contains("      tone position=", parts[2]);
        Assert.Contains("text text=\"新建文本\"", parts[2].Split(new[] { "[script] > dump 新建画布" }, StringSplitOptions.None)[1]);
        Assert.Contains("txtInputField input=\"你好世界\"", parts[2].Split(new[] { "[script] > dump SubtitleListPanelUI" }, StringSplitOptions.None)[1]);
        // the timeline: the camera key is the camera track's first clip again, beside the subtitle's and the audio's clips
        var timeline = parts[2].Split(new[] { "[script] > dump 时间轴UI容器" }, StringSplitOptions.None)[1];
        Assert.Matches(@"\(镜头\)\n(.*\n)*? +Clips Container\n +1\n +img\n +index text=""1""\n +flag choice=""闪现""", timeline);
        Assert.Contains("Text text=\"你好世界\"", timeline);
        Assert.Contains("Text text=\"音频-tone\"", timeline);
        // the subtitle window closes with the editor that held it
        Assert.DoesNotContain("SubtitlePageUI.OnDisable", output);
    }

    /// <summary>
    /// Scene files: 文件 > 导入VMap场景 puts a VMap's stage and model on the stage, 导出Vmap场景 writes it out again, the project saves it
    /// as its staticscene.vmap, ctrl+O in the editor opens the project with the stage back, where the exported file imports
    /// the house again; an empty file renamed .vscene fails back to the home page, whose recent projects then open the project.
    /// </summary>
    [Fact]
    public void AVMapImportedExportedAndSavedWithTheProjectComesBackOnOpenAndAnEmptyProjectFileFailsToTheHomePage()
    {
        const string stage = "wait-for load vmap by trilib\nwait 30\nclick Button-是\nscene \"[Static Scene]\"\n";
        var script = ToTheEditor + "click 编辑器菜单/文件\nwait 30\nclick 导入VMap场景\nwait 60\ntype fileNameInputField city.vmap\nclick StatusBar/open\n" + stage
            + "click 编辑器菜单/文件\nwait 30\nclick 导出Vmap场景\nwait 60\ntype fileNameInputField out\nclick StatusBar/save\nwait 30\ndump 信息盒子 - BTNS\nclick Button-是\n" + SaveP1
            + "key ctrl+O\nwait 60\ntype fileNameInputField p1.vscene\nclick StatusBar/open\nwait-for 初始化主页界面 - 初始化完成 finished\n" + stage
            + "click 编辑器菜单/文件\nwait 30\nclick 导入VMap场景\nwait 60\ntype fileNameInputField out.vmap\nclick StatusBar/open\n" + stage
            + "key ctrl+O\nwait 60\ntype fileNameInputField empty.vscene\nclick StatusBar/open\nwait-for 初始化主页界面 - <---清理UI遮挡板 finished\nwait 100\n"
            + "click HomeNaviToggleBlock#2\nwait 30\nclick p1/open\nwait-for 初始化主页界面 - 初始化完成 finished\n" + stage + "quit\n";
        string desk = null;
        var (code, output) = StartTests.RunScript(script, h =>
        {
            desk = Directory.CreateDirectory(Path.Combine(h, "Desktop")).FullName;
            File.WriteAllBytes(Path.Combine(desk, "empty.vscene"), new byte[0]);
            var model = new MemoryStream();
            using (var inner = new Ionic.Zip.ZipFile()) { inner.AddEntry("house.obj", "o House\nv 0 0 0\nv 1 0 0\nv 1 1 0\nvn 0 0 1\nf 1//1 2//1 3//1\n"); inner.Save(model); }
            using (var vmap = new Ionic.Zip.ZipFile())
            {
                vmap.AddEntry("StaticScene.json", System.Text.Encoding.UTF8.GetBytes("[{\"Name\":\"town\",\"md5\":\"\",\"Type\":2,\"children\":[{\"Name\":\"house\",\"md5\":\"abc\",\"Type\":1,\"children\":[],"
                    + "\"transform\":{\"Position\":{\"x\":2,\"y\":0,\"z\":1},\"EulerAngles\":{\"x\":0,\"y\":90,\"z\":0},\"Scale\":{\"x\":1,\"y\":1,\"z\":1}}}]}]"));
                vmap.AddEntry("dependence/abc", model.ToArray());
                vmap.Save(Path.Combine(desk, "city.vmap"));
            }
        });
        Assert.True(code == 0, output);
        Assert.DoesNotContain("[script] timed out", output);
        var scenes = output.Split(new[] { "[script] > scene \"[Static Scene]\"\n" }, StringSplitOptions.None).Skip(1).ToArray();
        Assert.Equal(4, scenes.Length);
        // the house stays in its own stage, not in the one named after the file
        Assert.All(scenes, s => Assert.Matches(@"\n  town position=[^\n]*\n    house position=\(2, 0, 1\) rotation=\(0, 90, 0\)", "\n" + s));
        Assert.Contains("text=\"导出成功\"", scenes[0]);
        // the exported file brings the house in again; the project file, not saved since, still has one
        Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(scenes[2], "house position=").Count);
        Assert.Equal(1, System.Text.RegularExpressions.Regex.Matches(scenes[3], "house position=").Count);
        Assert.Contains("您正在尝试打开不支持的文件", scenes[2]);
    }
}
