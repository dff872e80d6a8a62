using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using PeldaRel;
using PeldaRel.FIleBrowser;
using PeldaRel.UI;
using TriLibCore.SFB;
using UnityEngine;
using Xunit;

/// <summary>Characters, their tracks and paths, the camera's keys and the timeline, on the editor opened as the home page opens it.</summary>
public class CharacterTests : EngineTest, IDisposable
{
    readonly List<string> log = new List<string>();
    readonly string dir = Path.Combine(Path.GetTempPath(), "chars-" + Guid.NewGuid().ToString("N"));

    public CharacterTests()
    {
        Directory.CreateDirectory(dir);
        Application.logMessageReceived += Listen;
        var handler = CoroutineProcessor.exceptionHandler;
        AM3D.program = new PeldaRelProgram();
        CoroutineProcessor.exceptionHandler = handler;
        Storage.DocumentRoot = dir;
        ResMgr.Init();
    }

    void Listen(string text, string stack, LogType type) { lock (log) log.Add(text); }

    public new void Dispose()
    {
        Application.logMessageReceived -= Listen;
        base.Dispose();
    }

    static PeldaRelEditor Editor => PeldaRelEditor.Editor;

    const System.Reflection.BindingFlags Private = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
    const System.Reflection.BindingFlags PrivateStatic = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;

    /// <summary>The editor with its modules as its start builds them (the editor page's own views aside).</summary>
    static PeldaRelEditor PlantEditor()
    {
        // the global overlay (message boxes, progress bar, file browser), as the home page builds it
        Assert.True(PlayerLoop.RunUntil(() => GlobalCanvas.Singleton != null && GameObject.Find("Mask") != null));
        Run(GlobalCanvas.InitializedGlobalUIContent());
        var editor = (PeldaRelEditor)Activator.CreateInstance(typeof(PeldaRelEditor), true);
        var timelineView = new GameObject("timeline view", typeof(RectTransform));
        timelineView.SetActive(false);
        editor.TimelineGUI = timelineView.AddComponent<PeldaRel.EditorUI.TimelineGUIManager>();
        typeof(PeldaRelEditor).GetProperty("editorInstance", PrivateStatic).SetValue(null, editor);
        var component = (Behaviour)new GameObject("Editor").AddComponent(typeof(PeldaRelEditor).GetNestedType("EditorComponent", System.Reflection.BindingFlags.NonPublic));
        component.enabled = false;
        typeof(PeldaRelEditor).GetField("singleton", PrivateStatic).SetValue(null, component);
        // the modules that the characters, the camera and the timeline reach, in the order the editor's start builds them
        typeof(PeldaRelEditor).GetProperty("TimelineSystem").SetValue(editor, new PeldaRel.Timelines.TimelineSystem());
        foreach (var (field, module) in new (string, Func<object>)[] {
            ("cameraModule", () => new CameraModule()), ("editorSceneRootModule", () => new EditorSceneModule()),
            ("sceneViewModule", () => new EditorSceneViewModule()), ("characterModule", () => new CharacterManager()),
            ("pathEditor", () => new PeldaRel.PathEditor.GenericPathEditorModule { Actived = false }), ("playableModule", () => new PlayableModule()),
            ("srlModule", () => new SLModule()), ("timelineModule", () => new PeldaRel.TimelineEditor()) })
            typeof(PeldaRelEditor).GetField(field, Private).SetValue(editor, module());
        typeof(PeldaRelEditor).GetField("actived", Private).SetValue(editor, typeof(PeldaRelEditor).GetField("sceneEditor", Private).GetValue(editor));
        return editor;
    }

    /// <summary>A character bundle as the README says a user makes one: a zip of the character's asset files.</summary>
    string WriteBundle(string name)
    {
        var path = Path.Combine(dir, name + ".vcab");
        var files = new Dictionary<string, string>
        {
            ["Character.prefab"] = "GameObject \"Character\"\n" +
                "  UnityEngine.Animator runtimeAnimatorController={parameters=[{name=\"Idle\", type=Trigger}, {name=\"Wave\", type=Trigger}, " +
                "{name=\"_hide_blink\", type=Trigger}, {name=\"_hide_angry\", type=Float}, {name=\"_hide_happiness\", type=Float}], " +
                "animationClips=[{name=\"Idle\", length=2, isLooping=true}, {name=\"Wave\", length=1.5}]}\n" +
                "  GameObject \"Body\"\n    GameObject \"Head\"\n",
            ["characterdataobject.json"] = "{\"Name\":\"" + name + "\",\"CharacterDesciptions\":[\"默认\"],\"CharacterSelections\":[{\"Hiden\":[],\"Shown\":[]}],\"baseMotions\":\"Idle\"}",
            ["config.json"] = "{\"Emotions\":[{\"name\":\"happy\",\"displayName\":\"开心\",\"values\":[{\"Name\":\"_hide_happiness\",\"value\":1}]}]}",
        };
        using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            foreach (var f in files)
                using (var w = new StreamWriter(zip.CreateEntry(f.Key).Open(), new UTF8Encoding(false))) w.Write(f.Value);
        return path;
    }

    static T Field<T>(object o, string name) =>
        (T)o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(o);

    /// <summary>The user's import: 导入角色 opens the in-app file browser at the folder, the file is clicked and opened.</summary>
    CharacterBehaviour Import(string file)
    {
        var browser = GlobalCanvas.Singleton.fileBrowser;
        Assert.True(PlayerLoop.RunUntil(() => browser.statusBarControl.statusBarUI != null && browser.fileProfileList.fileProfileListUI != null));
        StorageInfoProvider.DefaultFolder = dir;
        var before = Editor.RoleCenter.Roles.Count;
        Editor.RoleCenter.ImportRoleFromFile();
        PlayerLoop.RunFrames(2);
        browser.fileProfileList.fileProfileListUI.OnPointerDown(file);
        Field<UnityEngine.UI.Button>(browser.statusBarControl.statusBarUI, "open").onClick.Invoke();
        PlayerLoop.RunUntil(() => Editor.RoleCenter.Roles.Count > before || log.Any(l => l.Contains("使用失败")), 30);
        PlayerLoop.RunFrames(2);
        return Editor.RoleCenter.Roles.Skip(before).LastOrDefault();
    }

    /// <summary>The blank character of the library, placed as the stage's character library places one (its loader, on the file).</summary>
    CharacterBehaviour Place(string name)
    {
        var blank = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "stubs", "AssetServer", "content", "library", "role", "角色", "空白角色.vcab");
        Editor.SceneRoot.GetCustomLoader("role").load(new Evravel.AnimizRest.AnimizAssetInfo { name = name }, blank);
        Assert.True(PlayerLoop.RunUntil(() => Editor.RoleCenter.Roles.Any(r => r.name == name), 30));
        PlayerLoop.RunFrames(2);
        return Editor.RoleCenter.Roles.Single(r => r.name == name);
    }

    /// <summary>The subtitle module's record of the subtitles that have a voice, as the TTS module asks it.</summary>
    [Fact]
    public void ASubtitlesVoiceCountsAsBoundUntilItsSubtitleIsDeletedItsVoiceRemovedOrAnotherFileLoaded()
    {
        var editor = PlantEditor();
        // the subtitle panel, as the module registers it by name
        var panel = (PeldaRel.UI.SubtitlesPage)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(PeldaRel.UI.SubtitlesPage));
        panel.name = "字幕设置";
        typeof(GlobalCanvas).GetField("subtitlesPanel", Private).SetValue(GlobalCanvas.Singleton, panel);
        var subtitles = new PeldaRel.Module.SubtitlesModule();
        typeof(PeldaRelEditor).GetField("subtitlesModule", Private).SetValue(editor, subtitles);
        // a file loaded, then its subtitles (a file's styles are applied only by the editor's subtitle player)
        void Load(params int[] voices)
        {
            var file = new VisionFileSrt();
            subtitles.LoadFromFile(file);
            for (int i = 0; i < voices.Length; i++) file.list.Add(new Subtitle { start = i, end = i + 1, content = "字幕" + i, TTSObjectID = voices[i] });
        }
        Load(7);
        Assert.True(subtitles.IsVoiceBound(7));
        // another file's subtitles, one deleted
        Load(0, 9);
        Assert.False(subtitles.IsVoiceBound(7));
        Assert.True(subtitles.IsVoiceBound(9));
        subtitles.Remove(subtitles.Subtitles[1]);
        Assert.False(subtitles.IsVoiceBound(9));
        // a voice taken off before anything asked
        Load(5);
        subtitles.GetProperty(subtitles.Subtitles[0]);
        subtitles.RemoveBoundVoice();
        Assert.Equal(0, subtitles.Subtitles[0].TTSObjectID);
        // a voice bound first keeps the file's bound voices
        Load(3, 0);
        subtitles.GetProperty(subtitles.Subtitles[1]);
        subtitles.AddBindVoice(new TTSAudioClip { ObjectID = 4, start = 1, end = 2 });
        Assert.True(subtitles.IsVoiceBound(3));
        Assert.True(subtitles.IsVoiceBound(4));
    }

    [Fact]
    public void ACharacterBundleIsImportedWithItsTracksAndAnotherFileFails()
    {
        PlantEditor();
        var notBundle = Path.Combine(dir, "notes.vcab");
        File.WriteAllText(notBundle, "not a bundle");
        Assert.Null(Import(notBundle));
        Assert.Contains(log, l => l.Contains("notes.vcab使用失败"));
        Assert.Empty(Editor.RoleCenter.Roles);

        var role = Import(WriteBundle("Blank"));
        Assert.NotNull(role);
        Assert.Equal("导入测试-Blank", role.name);
        Assert.Equal(Editor.SceneRoot.Characters, role.transform.parent);
        Assert.Equal(3, Place("Library").Motions.Length);
        Assert.NotNull(role.transform.Find("Body/Head"));
        // the bundle's parts: its data, the emotions of its config, the motions and blink of its animator
        Assert.Equal("Idle", role.ReferenceFile.GetBaseMotion());
        Assert.Equal("happy", role.Source.CharacterData.Emotions.Single().name);
        Assert.Equal(new[] { "Idle", "Wave" }, role.Motions);
        Assert.NotNull(role.BlinkCtrl);
        var timeline = Editor.TimelineSystem.Timelines.OfType<PeldaRel.Timelines.TimelineCharacter>().Single(t => t.Role == role);
        Assert.Same(role, timeline.Role);

        // saved, a character whose file is gone fails to restore, and the project's load still ends
        foreach (var file in Editor.RoleCenter.CollectRoleFiles()) file.Flush();
        role.ReferenceFile.fileGuid = Guid.NewGuid().ToString("N");
        Editor.RoleCenter.RestoreRoles();
        Run(Editor.RoleCenter.WaitRolesLoadFinished());
    }

    [Fact]
    public void MotionEmotionBlinkAndDialogClipsGoAtThePlayheadAndPlayWhenSought()
    {
        PlantEditor();
        var role = Place("Sam");
        Player.Seek(1);
        role.AnimCtrl.AddMotion("Wave");
        var motion = role.ReferenceFile.GetContents<CharacterMotion>().Cast<CharacterMotion>().Single();
        Assert.Equal((1f, 2.5f), (motion.start, motion.end));
        role.BlinkCtrl.AddEmotionOrder("happy", Player.Time.time);
        Assert.Equal((1f, 2f), (role.BlinkCtrl.emotions.Single().start, role.BlinkCtrl.emotions.Single().end));
        role.BlinkCtrl.AddAutoBlink();
        Assert.NotEmpty(role.ReferenceFile.GetContents<CharacterBlink>());
        // a dialog at the playhead that would run into the next one is moved back before it
        var dialogs = role.ReferenceTimeline.dialogTimeline;
        dialogs.CreateOrSelectDialogs(3.5f);
        dialogs.CreateOrSelectDialogs(3f);
        var contents = role.ReferenceFile.GetContents<CharacterDialogContent>().Cast<CharacterDialogContent>().OrderBy(d => d.start).ToList();
        Assert.Equal((2.5f, 3.5f), (contents[0].start, contents[0].end));
        contents[0].text = "你好";

        // sought into the clips: the animator plays the motion, the emotion's switch is set, the bubble shows the text
        Player.Seek(1.5f);
        var animator = role.GetComponent<Animator>();
        Assert.Equal("Wave", animator.currentState);
        Assert.Equal(1f, animator.GetFloat("_hide_happiness"));
        Player.Seek(3.2f);
        Assert.Contains(role.GetComponentsInChildren<TMPro.TMP_Text>(), t => t.text == "你好");
        // the bubble, refreshed after its style's font size changes, fits the text at the new size
        var bubble = role.GetComponentInChildren<DialogRoleText>();
        bubble.sourceContent.data.fontSize *= 2;
        bubble.Refresh();
        Assert.Equal(bubble.GetComponentInChildren<TMPro.TMP_Text>().preferredHeight + bubble.sizeOffset.y, ((RectTransform)bubble.transform).sizeDelta.y);
        bubble.sourceContent.data.fontSize /= 2;

        // the selected dialog is deleted
        dialogs.CreateOrSelectDialogs(3.2f);
        Editor.SendDelete();
        Assert.Single(role.ReferenceFile.GetContents<CharacterDialogContent>());
    }

    [Fact]
    public void CameraKeysAreFollowedBetweenTheirPosesWhenTheCameraIsSynced()
    {
        PlantEditor();
        var camera = Editor.CameraModule;
        camera.Add(new CameraFrame { time = 0, type = CameraFlag.Roaming, position = Vector3.zero, rotation = Quaternion.identity });
        camera.Add(new CameraFrame { time = 2, type = CameraFlag.Roaming, position = new Vector3(4, 0, 0), rotation = Quaternion.Euler(0, 90, 0) });
        camera.Add(new CameraFrame { time = 4, type = CameraFlag.Flash, position = new Vector3(0, 8, 0), rotation = Quaternion.identity });
        Assert.Equal(3, camera.Timeline.TimelineClips.Count);
        // a key's view on the timeline gets its thumbnail: the key's view, drawn (blank) by the preview camera at the key
        var key = UnityEngine.Object.Instantiate(camera.GetTimelineUIPrefab()) as TimelineCameraClipUI;
        key.OnInstantiate();
        key.SetTimelineClip(camera.Timeline.TimelineClips[1]);
        camera.UpdateModule();
        Assert.Equal((160, 90), (key.RenderTexture.width, key.RenderTexture.height));
        Assert.Equal(new Vector3(4, 0, 0), Field<Camera>(camera.FrameEditor, "flagPreviewCamera").transform.position);
        camera.SyncCamera = true;
        Player.Seek(1);
        Assert.Equal(new Vector3(2, 0, 0), camera.CameraTraceRoot.position);
        Assert.Equal(45f, camera.CameraTraceRoot.eulerAngles.y, 3);
        // a flash key is jumped to when reached, not moved towards
        Player.Seek(3);
        Assert.Equal(new Vector3(4, 0, 0), camera.CameraTraceRoot.position);
        Player.Seek(4);
        Assert.Equal(new Vector3(0, 8, 0), camera.CameraTraceRoot.position);
        camera.Delete((TimelineClipCamera)camera.Timeline.TimelineClips[2]);
        Assert.Equal(2, camera.flags.Count);
        // the screenshot is the render camera's view, at its size (blank: nothing is drawn)
        camera.Start();
        var snap = new Texture2D(1, 1);
        Assert.True(snap.LoadImage(camera.TakeSnap().EncodeToJPG()));
        Assert.Equal((1920, 1080), (snap.width, snap.height));
    }

    [Fact]
    public void AClipMovedIntoANeighbourStopsAtItsNearEdge()
    {
        // moving right into a clip at 3..6 stops at its start, moving left into 2..5 at its end; a free move goes where it is sent
        Assert.True(AABB.HitTest.TestHit(0, 5, new AABB.Object(3, 6), out var right));
        Assert.Equal(3, right);
        Assert.True(AABB.HitTest.TestHit(10, 4, new AABB.Object(2, 5), out var left));
        Assert.Equal(5, left);
        Assert.False(AABB.HitTest.TestHit(0, 2, new AABB.Object(3, 6), out var free));
        Assert.Equal(2, free);
        // a new clip is fitted into the gap it starts in: 8..13 in 0..10 gives 5..10
        var fitted = ClipRangeHelper.adjust(new RangeF { Min = 0, Max = 10 }, new RangeF { Min = 8, Max = 13 });
        Assert.Equal((5f, 10f), (fitted.Min, fitted.Max));
    }

    [Fact]
    public void AClipDraggedOnItsTrackStopsAtItsNeighboursAndKeepsATenthOfASecond()
    {
        PlantEditor();
        var role = Place("Dancer");
        role.AnimCtrl.AddMotion("Wave");
        Player.Seek(3);
        role.AnimCtrl.AddMotion("Wave");
        var track = role.ReferenceTimeline.animTimeline;
        track.UpdateVirtualView();
        var clip = track.TimelineClips.OrderBy(c => c.StartTime).Last();
        // the selected clip's handles, as the timeline's editor shows them over it
        var block = UIMgr.Load<PeldaRel.EditorUI.TimelineSelectedBlockUI>(new GameObject("panel", typeof(RectTransform)).transform as RectTransform);
        var view = new GameObject("clip", typeof(RectTransform)).AddComponent<PeldaRel.EditorUI.TimelineClipUI>();
        view.clip = clip;
        PlayerLoop.RunFrames(1);
        block.trace(view);
        float Drag(PeldaRel.EditorUI.TrapPosition handle, float pixels)
        {
            var data = new UnityEngine.EventSystems.PointerEventData(null) { pressPosition = Vector2.zero, position = new Vector2(pixels, 0) };
            block.FromChildBegin(data, handle);
            block.OnDrag(data);
            return clip.StartTime;
        }
        // moved left by 3 s (900 px), it stops at the first clip's end; its left edge dragged back stops there too
        Assert.Equal(1.5f, Drag(PeldaRel.EditorUI.TrapPosition.center, -900));
        Assert.Equal(3f, clip.EndTime);
        Drag(PeldaRel.EditorUI.TrapPosition.center, 300);
        Assert.Equal((2.5f, 4f), (clip.StartTime, clip.EndTime));
        Drag(PeldaRel.EditorUI.TrapPosition.left, -600);
        Assert.Equal((1.5f, 4f), (clip.StartTime, clip.EndTime));
        // its right edge dragged past its start keeps a tenth of a second; the motion follows its clip
        Drag(PeldaRel.EditorUI.TrapPosition.right, -3000);
        Assert.Equal(1.5f, clip.StartTime);
        Assert.Equal(1.6f, clip.EndTime, 4);
        Assert.Contains(role.ReferenceFile.GetContents<CharacterMotion>().Cast<CharacterMotion>(), m => m.start == 1.5f);
    }

    [Fact]
    public void TimeAndRulerPositionFollowTheZoom()
    {
        var system = new PeldaRel.Timelines.TimelineSystem();
        Assert.Equal(300, system.Time2Pixels);
        system.TimelineScale = 2;
        Assert.Equal(600, system.Time2Pixels);
        Assert.Equal(1f / 600, system.Pixel2Time, 6);
        system.RepresentStart = 3;
        Assert.Equal(1800, system.PixelsOffset);
    }

    [Fact]
    public void AWalkingPathIsDrawnByMovingTheCharacterAtTimesAndSampledBetweenItsPoints()
    {
        PlantEditor();
        var role = Place("Walker");
        var target = new GameObject("gizmo").transform;
        // the first move at 0 starts the path at the character's place, each later move adds a point, a move near a point moves it
        Player.Seek(0);
        role.UpdateRoleData(0, role.transform);
        foreach (var (time, x, z) in new[] { (0f, 0f, 0f), (2f, 4f, 0f), (4f, 4f, 4f), (2.05f, 6f, 0f) })
        {
            target.position = new Vector3(x, 0, z);
            role.UpdateRoleData(time, target);
        }
        var path = role.TransCtrl.GetList().Cast<CharacterMotivate>().Single();
        Assert.Equal(new[] { 0f, 2.05f, 4f }, path.Keys.Select(k => k.time).OrderBy(t => t));
        Assert.Equal((0f, 4f), (path.start, path.end));
        // the path's clip on the timeline spans its points
        var track = role.ReferenceTimeline.pathTimeline;
        track.UpdateVirtualView();
        Assert.Equal((0f, 4f), (track.TimelineClips.Single().StartTime, track.TimelineClips.Single().EndTime));
        // sought between two points, the character is on the line between them; past the last, at it
        Player.Seek(1.025f);
        Assert.Equal(3f, role.transform.position.x, 3);
        Player.Seek(5);
        Assert.Equal(new Vector3(4, 0, 4), role.transform.position);
    }

    [Fact]
    public void ATurnMadeAtThePlayheadIsARotationClipEndingThere()
    {
        PlantEditor();
        var role = Place("Turner");
        Player.Seek(4);
        role.makeRotateAtThisTime(Quaternion.identity, Quaternion.Euler(0, 90, 0));
        var turn = role.TransCtrl.GetList().Cast<CharacterMotivate>().Single();
        Assert.True(VisionHelper.IsRotatePath(turn));
        Assert.Equal((3.875f, 4f), (turn.start, turn.end));
        Player.Seek(5);
        Assert.Equal(90f, role.transform.eulerAngles.y, 2);
    }

    [Fact]
    public void TheProjectLengthIsAtLeastFiveSecondsAndSeeksStayInIt()
    {
        PlantEditor();
        Player.CaptureMaxLength = 3;
        Assert.Equal(5, Player.CaptureMaxLength);
        Player.CaptureMaxLength = 40;
        Player.Seek(55);
        Assert.Equal(40, Player.Time.time);
        Player.Seek(-1);
        Assert.Equal(0, Player.Time.time);
    }
    /// <summary>
    /// Through the player as a user runs it (started with -debug, which shows the 测试 menu): the editor on a new
    /// blank project, 测试-导入角色 with the file picked in the program's browser, moved through its properties, a motion
    /// from its motion picker, an emotion from its track's add button and a blink from its right-click menu, a dialog with its text typed in the dialog's panel,
    /// a walking path drawn on the stage, two camera keys (编辑 > 创建镜头, the second after a click on the time
    /// ruler, made a roaming key through its menu and dragged on), the screenshot saved, play and pause, a seek by the ruler, a longer project and the ruler zoomed out.
    /// </summary>
    [Fact]
    public void ThePlayersScriptImportsACharacterGivesItItsTracksAndPlaysTheTimeline()
    {
        var blank = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "stubs", "AssetServer", "content", "library", "role", "角色", "空白角色.vcab");
        var script = string.Join("\n", new[]
        {
            "wait-for 初始化主页界面 - 检查软件更新 finished", "wait 60", "click evravel.login.main/Button (UGUI-FW)",
            "wait-for 初始化主页界面 - 自动登录 finished", "click NewProject/button", "wait-for 初始化主页界面 - 结束设置 finished", "wait 60",
            "click 测试", "click 测试-导入角色", "wait 30", "double-click Hero.vcab", "wait 120", "scene [角色]",
            "click Button-是", "click createAnimation", "wait 60", "click [DisplayBlock]", "wait 30", "dump FloatingToolBar", "type Property_Position/X/input 2", "wait 30",
            "click 当前时间插入新动画/btn", "wait 30", "dump 角色动画窗口", "click 角色动画窗口/List/Wave", "click 角色动画窗口/Ok", "wait 30",
            "click createAnimation", "wait 60",
            "click \"[子模块 - 表情模块]/TimelineUI/timeline_add_clip_button\"", "wait 300", "click 弹出菜单/开心",
            "click \"[子模块 - 对话模块]/TimelineUI/timeline_add_clip_button\"", "wait-for 激活:对话属性面板", "wait 30", "type TextInfoProperty/area/input 你好",
            "right-click \"[子模块 - 表情模块]\"", "wait 30", "click 弹出菜单/眨眼",
            "click createAnimation", "wait 30",
            "click \"[子模块 - 角色线路]/TimelineUI/timeline_add_clip_button\"", "wait 30", "click [DisplayBlock]", "wait 30", "right-click [DisplayBlock]", "wait 60",
            "click 编辑", "click 创建镜头", "click 时间轴标尺", "click 编辑", "click 创建镜头", "wait 60",
            "right-click \"Clips Container/2\"", "wait 30", "dump 弹出菜单", "click 弹出菜单/转换为 (漫游镜头)", "wait 30",
            "drag \"Clips Container/2\" 150 0", "wait 30", "right-click \"Clips Container/2\"", "wait 30", "dump 弹出菜单", "click 弹出菜单/使用当前相机位置",
            "click 截图", "wait 60", "click leftButton", "wait 60", "dump [全局画布 - 系统]",
            "click playBtn", "wait 120", "click pauseBtn", "click 时间轴标尺", "wait 30",
            "dump EditorFunctions", "dump TimelinePanel",
            "click 项目时长控制/add", "click minimal", "wait 30", "dump 项目时长控制", "dump 时间轴标尺", "click 时间轴标尺", "wait 30", "scene [角色]", "quit",
        });
        var (code, output) = StartTests.RunScript(script, home =>
        {
            Directory.CreateDirectory(Path.Combine(home, "Desktop"));
            File.Copy(blank, Path.Combine(home, "Desktop", "Hero.vcab"));
        }, options: "-debug");
        Assert.True(code == 0, output);
        string After(string action) => output.Substring(output.IndexOf("[script] > " + action, StringComparison.Ordinal));
        Assert.Contains("导入测试-Hero position=", After("scene"));
        Assert.Contains("[Tips] 替Character-", output);
        // a click on the character on the stage selects it again and shows its floating tool bar
        Assert.Contains("text text=\"旋转\"", After("dump FloatingToolBar"));
        // the motion picker lists the character's motions by their translated names, under its group toggles
        Assert.Contains("Text text=\"挥手\"", After("dump 角色动画窗口"));
        Assert.Contains("text=\"全部\" on=True", After("dump 角色动画窗口"));
        Assert.Matches(@"截图已保存至\S*/万彩3D/Temp/Screenshot/[^\n]*\.jpg", After("dump [全局画布"));
        var time = System.Text.RegularExpressions.Regex.Match(After("dump EditorFunctions"), @"时间 text=""00:(\d\d\.\d\d)");
        Assert.True(double.Parse(time.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) > 0, output);
        Assert.Contains("playBtn", After("dump EditorFunctions"));
        // the 创建动画 page's layout shows the timeline panel with the character's tracks: the motion, the emotion, the
        // dialog with its text, the walking path; the camera's two keys
        var timeline = After("dump TimelinePanel");
        Assert.Contains("TimelineCharacterUI ] - (角色-", timeline);
        foreach (var clip in new[] { "Text text=\"挥手\"", "Text text=\"表情-happy\"", "Text text=\"对话-你好\"", "(sub-眨眼)", "角色线路片段UI", "index text=\"2\"" })
            Assert.Contains(clip, timeline);
        // the second key, made a roaming key through its menu, is dragged 150 pixels on, half a second at the ruler's scale
        double KeyTime(string menu) => double.Parse(System.Text.RegularExpressions.Regex.Match(menu, @"时间：(\d+\.\d+) 秒").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
        var menus = output.Split(new[] { "[script] > dump 弹出菜单" }, StringSplitOptions.None);
        Assert.Equal(KeyTime(menus[1]) + 0.5, KeyTime(menus[2]), 2);
        Assert.Contains("转换为 (闪现镜头)", menus[2]);
        Assert.Contains("flag choice=\"漫游\"", timeline);
        // a second more of project length, and the zoomed-out ruler shows all of it
        Assert.Contains("TimeTextInput input=\"00:00:31\"", After("dump 项目时长控制"));
        Assert.Contains("[Time - 30] text=\"00:30\"", After("dump 时间轴标尺"));
        // sought by the zoomed-out ruler past the path's end, the character has walked from x=2 to the stage's point, turned towards it
        var scene = output.Substring(output.LastIndexOf("[script] > scene", StringComparison.Ordinal));
        Assert.True(System.Text.RegularExpressions.Regex.IsMatch(scene, @"导入测试-Hero position=\(0, 0, 0\.\d+\) rotation=\(0, 2(69|70)(\.\d+)?, 0\)"), scene);
        Assert.DoesNotContain("[script] not found", output);
    }
}
