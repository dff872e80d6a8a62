/*
 * Checks the editor from start to finish in two ways. Some tests start the program inside the test
 * process, build its editor core, load models through the stage's loaders, then work the
 * properties panel, a hierarchy row, the quick options and the filter switch, checking transforms,
 * names, undo history and captured log lines. Others hand a player script to StartTests.RunScript,
 * which runs the whole player as a child process, and then search the output it prints. Test
 * models are written as OBJ with MTL into a temp folder for each instance, and the assimp command
 * line turns them into FBX or glTF.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PeldaRel;
using UnityEngine;
using Xunit;

/// <summary>The stage's jobs, on the program as it starts, with the editor core its editor page makes.</summary>
public class StageTests : EngineTest, IDisposable
{
    /// <summary>
    /// Holds the text of each Unity log message, added by Listen under a lock; the placing check
    /// clears it first so only later lines count.
    /// </summary>
    readonly List<string> log = new List<string>();
    /// <summary>
    /// One fresh folder per test instance: the Guid's N format gives 32 hex digits without dashes,
    /// so repeated or parallel runs never share model files.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "stage-" + Guid.NewGuid().ToString("N"));

    public StageTests()
    {
        Directory.CreateDirectory(dir);
        Application.logMessageReceived += Listen;
    }

    void Listen(string text, string stack, LogType type) { lock (log) log.Add(text); }

    /// <summary>
    /// Declared public and new, so the IDisposable mapping of this class runs it. The handler is
    /// removed first so nothing is logged into the list during teardown, then the base tears down,
    /// then the folder goes.
    /// </summary>
    public new void Dispose()
    {
        Application.logMessageReceived -= Listen;
        base.Dispose();
        // Recursive, since tests leave OBJ, MTL, exported FBX and glTF files and zips behind.
        Directory.Delete(dir, true);
    }

    /// <summary>A two-part model (a quad and a triangle, each with its material) as OBJ with its MTL.</summary>
    string WriteObj(string name)
    {
        // Two materials: Red with diffuse 1 0 0 and a diffuse map named red.png, and Blue with
        // diffuse 0 0 1 and no map; only the texture's name is checked later.
        File.WriteAllText(Path.Combine(dir, name + ".mtl"), "newmtl Red\nKd 1 0 0\nmap_Kd red.png\nnewmtl Blue\nKd 0 0 1\n");
        var obj = Path.Combine(dir, name + ".obj");
        // Box is one quad (four positions, four UVs, one shared normal) using Red; Roof is a
        // triangle with no UVs or normals using Blue, apex at y 2. OBJ indices count across the
        // whole file, so Roof's face is 5 6 7.
        File.WriteAllText(obj, "mtllib " + name + ".mtl\no Box\nv 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nvt 0 0\nvt 1 0\nvt 1 1\nvt 0 1\n" +
            "vn 0 0 1\nusemtl Red\nf 1/1/1 2/2/1 3/3/1 4/4/1\no Roof\nv 0 1 0\nv 1 1 0\nv 0.5 2 0\nusemtl Blue\nf 5 6 7\n");
        return obj;
    }

    /// <summary>The model in another format, written by assimp's own exporter.</summary>
    string Export(string obj, string file, string format)
    {
        var path = Path.Combine(dir, file);
        // Runs assimp as export input output -f<format>, where fbxa is ASCII FBX and gltf2 is glTF
        // 2. Standard output is read to its end before WaitForExit, so the child cannot block on a
        // full pipe while the test waits for it.
        using (var p = Process.Start(new ProcessStartInfo("assimp", $"export \"{obj}\" \"{path}\" -f{format}") { UseShellExecute = false, RedirectStandardOutput = true }))
        {
            p.StandardOutput.ReadToEnd();
            p.WaitForExit();
        }
        // Success is judged by the file being there, so a failed conversion stops here with its
        // name instead of failing later in the loader.
        Assert.True(File.Exists(path), "assimp did not write " + file);
        return path;
    }

    /// <summary>The program started and its editor core made, as the editor page makes it first.</summary>
    static void StartEditorCore()
    {
        // Order matters: the main window handle is set on the program before NewWin32Api is built
        // from it, and the config is in place before Run starts the program.
        AM3D.program = new PeldaRelProgram();
        AM3D.program.MainWindowHwd = NewWin32Api.GetMainWindowHwd();
        AM3D.w32 = new NewWin32Api(AM3D.program.MainWindowHwd);
        AM3D.Config = new PeldaRel.Common.EwbConfig();
        AM3D.program.Run();
        Assert.True(PlayerLoop.RunUntil(() => UIMgr.Homepage != null, 60), "the home page did not open");
        // While the global canvas is still being built, reading its progress bar can throw
        // NullReferenceException; the lambda counts that as not ready instead of ending the wait.
        Assert.True(PlayerLoop.RunUntil(() => { try { return PeldaRel.UI.GlobalCanvas.Singleton.ProgressBar != null; } catch (NullReferenceException) { return false; } }, 30));
        Run(PeldaRelEditor.CheckEditorInstance());
    }

    /// <summary>The stage's model loader (what EditorSceneModule.GetLoader("fbx") hands out), as the import calls it.</summary>
    NormalSceneObject3D Load(string file, PeldaRel.AssetLoaders.ModelLoaderBase loader = null)
    {
        NormalSceneObject3D loaded = null;
        var done = false;
        // With no loader given, fbx3dmodelloader reads OBJ, FBX and glTF alike. The callback
        // stores the component, which is null when the file can't be read; the name passed is the
        // file name without extension, which the model must then carry.
        Run((loader ?? new PeldaRel.AssetLoaders.fbx3dmodelloader()).LoadAsync<NormalSceneObject3D>(file, (ok, com) => { done = true; loaded = com; },
            Path.GetFileNameWithoutExtension(file), (text, progress) => { }), 30);
        // Fails if the loader never called back within Run's limit of 30, so a null result always
        // means a load that finished and failed.
        Assert.True(done);
        return loaded;
    }

    [Fact]
    public void ObjFbxGltfAndZippedModelsLoadWithTheirPartsAndANonModelFails()
    {
        StartEditorCore();
        var obj = WriteObj("house");
        var zip = Path.Combine(dir, "house-zip.zip");
        // Both files go to the archive root (empty directory path), so the MTL stays beside the
        // OBJ as its mtllib line expects.
        using (var z = new Ionic.Zip.ZipFile()) { z.AddFile(obj, ""); z.AddFile(Path.ChangeExtension(obj, ".mtl"), ""); z.Save(zip); }
        // The same house as raw OBJ, as FBX and glTF exported from it, and zipped; each must give
        // the same parts, materials and shape.
        foreach (var file in new[] { obj, Export(obj, "house-fbx.fbx", "fbxa"), Export(obj, "house-gltf.gltf", "gltf2"), zip })
        {
            var model = Load(file, file == zip ? new PeldaRel.AssetLoaders.zip3dmodelloader() : null);
            Assert.NotNull(model);
            Assert.Equal(Path.GetFileNameWithoutExtension(file), model.name);
            var parts = model.GetComponentsInChildren<MeshFilter>();
            // Parts in child order: the quad keeps 4 vertices and the triangle 3; the quad's 6
            // indices are its two triangles times three.
            Assert.Equal(new[] { 4, 3 }, parts.Select(p => p.sharedMesh.vertexCount));
            Assert.Equal(new[] { 6, 3 }, parts.Select(p => p.sharedMesh.triangles.Length));
            var box = parts[0].GetComponent<MeshRenderer>().sharedMaterial;
            Assert.Equal("Red", box.name);
            Assert.Equal(Color.red, box.color);
            Assert.Equal("red.png", box.mainTexture.name);
            // uv[2] is the quad's third corner, vt 1 1, so the face's vertex order must survive
            // the load.
            Assert.Equal(new Vector2(1, 1), parts[0].sharedMesh.uv[2]);
            // The roof's apex was written at y 2; it is measured from the model root's position to
            // three decimal places.
            Assert.Equal(2f, parts[1].GetComponent<MeshRenderer>().bounds.max.y - model.transform.position.y, 3);
        }
        var bad = Path.Combine(dir, "notes.fbx");
        File.WriteAllText(bad, "these are notes, not a model");
        // Text under an .fbx name: the loader calls back with null and logs the reader's No
        // suitable reader found message.
        Assert.Null(Load(bad));
        Assert.Contains(log, l => l.Contains("No suitable reader found"));
        // placed at a point, as the library places a model, it fails the same and its placing is not run on nothing
        log.Clear();
        // Push is the placing path: file, format, asset info whose name shows in the failure line,
        // and a default TransformData.
        new PeldaRel.AssetLoaders.trilibloader().Push(bad, "fbx", new Evravel.AnimizRest.AnimizAssetInfo { name = "notes.fbx" }, new TransformData());
        Assert.True(PlayerLoop.RunUntil(() => log.Any(l => l.Contains("模型导入失败...notes.fbx")), 30));
        // Ten more frames give any placing that would follow the failed load time to log before
        // its absence is checked.
        PlayerLoop.RunFrames(10);
        Assert.DoesNotContain(log, l => l.Contains("加载内容失败啦"));
    }

    [Fact]
    public void ThePropertiesPanelShowsTheObjectsTransformAndTypingIntoItMovesTurnsAndScalesIt()
    {
        StartEditorCore();
        var model = Load(WriteObj("box"));
        var canvas = new GameObject("canvas", typeof(RectTransform), typeof(Canvas));
        var panel = UIMgr.Load<PeldaRel.UI.Setting.StatsPanel>((RectTransform)canvas.transform);
        // The condition is never true, so this only pumps the player loop for 0.2 while the panel
        // sets itself up; the same idiom follows each simulated input.
        PlayerLoop.RunUntil(() => false, 0.2f);
        panel.DrawPropertys(model);
        PlayerLoop.RunUntil(() => false, 0.2f);
        // Setting InputField.text does not raise onEndEdit, so the event is invoked by hand with
        // the same text, as when the user leaves the box.
        void Type(string row, string box, string text)
        {
            var input = panel.transform.Find("content/" + row + "/" + box).GetComponentInChildren<UnityEngine.UI.InputField>();
            input.text = text;
            input.onEndEdit.Invoke(text);
            PlayerLoop.RunUntil(() => false, 0.1f);
        }
        Assert.Equal("box", panel.transform.Find("content/Property_NameField").GetComponentInChildren<UnityEngine.UI.InputField>().text);
        Type("Property_Position", "X", "3");
        Type("Property_Position", "Z", "-2");
        Assert.Equal(new Vector3(3, 0, -2), model.transform.position);
        Type("Property_Rotation", "y", "90");
        Assert.Equal(90f, model.transform.eulerAngles.y, 3);
        Type("Property_Scale", "x", "2");
        // The axes start linked, so typing 2 into x scales all three: the distance to (2, 2, 2)
        // must round to 0.
        Assert.Equal(0f, (model.transform.localScale - Vector3.one * 2).magnitude, 3);
        // a click (the pointer over the button as it goes down) on the link unlinks the axes; reset gives back 1
        void Click(string button)
        {
            // Interactable is driven with null event data: enter, then down, then up.
            var target = panel.transform.Find("content/Property_Scale/title/" + button).GetComponent<UnityGUIFramework.Essential.Interactable>();
            target.OnPointerEnter(null);
            target.OnPointerDown(null);
            target.OnPointerUp(null);
            PlayerLoop.RunUntil(() => false, 0.1f);
        }
        Click("link");
        Type("Property_Scale", "x", "3");
        // Unlinked, only x takes the 3, giving (3, 2, 2).
        Assert.Equal(0f, (model.transform.localScale - new Vector3(3, 2, 2)).magnitude, 3);
        Click("reset");
        Assert.Equal(Vector3.one, model.transform.localScale);
    }

    [Fact]
    public void ARenameInTheHierarchyIsUndoneAndRedone()
    {
        StartEditorCore();
        var model = Load(WriteObj("box"));
        var canvas = new GameObject("canvas", typeof(RectTransform), typeof(Canvas));
        var row = UnityEngine.Object.Instantiate(ResMgr.HierarchyUI.Load<PeldaRel.Properties.SceneHierarchyViewUILi>("liPrefab"), canvas.transform);
        PlayerLoop.RunUntil(() => false, 0.2f);
        // Binding the row to data made from the model fills its field with the model's name.
        row.SetData(HierarchyData.CreateFrom(model));
        var field = row.GetComponentInChildren<UnityEngine.UI.InputField>();
        Assert.Equal("box", field.text);
        field.text = "crate";
        // Ending the edit renames the model and records the change in the editor's history, which
        // undo and redo then walk.
        field.onEndEdit.Invoke("crate");
        Assert.Equal("crate", model.name);
        PeldaRelEditor.Editor.SendUndo();
        Assert.Equal("box", model.name);
        PeldaRelEditor.Editor.SendRedo();
        Assert.Equal("crate", model.name);
    }

    [Fact]
    public void ALockedObjectOffersOnlyUnlockAndIsNotDeleted()
    {
        StartEditorCore();
        var model = Load(WriteObj("box"));
        var options = new Object3DManager().ShowQuickOptions(model);
        string[] Buttons() => options.GetItems().Select(b => b.text).ToArray();
        Assert.Equal(new[] { "克隆", "放置", "锁定", "删除" }, Buttons());
        // Index 2 is 锁定; calling it locks the model and leaves 解锁 as the only item.
        options.GetItems()[2].callback();
        Assert.True(model.Locked);
        Assert.Equal(new[] { "解锁" }, Buttons());
        // Deleting a locked model does nothing: it stays active and no step is recorded, so
        // CanUndo stays false.
        PeldaRelEditor.Editor.Delete(model);
        Assert.True(model.gameObject.activeSelf);
        Assert.False(PeldaRelEditor.Editor.History.CanUndo);
        // The lone item, now at index 0, unlocks it and the four items return.
        options.GetItems()[0].callback();
        Assert.False(model.Locked);
        Assert.Equal(4, Buttons().Length);
    }

    [Fact]
    public void TheFilterSwitchRunsThePlanCheckWhichOpensTheSignInAndLeavesTheEffectOff()
    {
        StartEditorCore();
        GameObject login() => GameObject.Find("evravel.login.main");
        Assert.Null(login());
        // The effect object and the switch are built by hand; the 0.2 run lets their components
        // start before the switch turns on.
        var effect = new GameObject("filters", typeof(PostProcessingEditor));
        var toggle = new GameObject("switch", typeof(RectTransform), typeof(UnityEngine.UI.Toggle), typeof(PostProcessingEditorBuiltInToggle)).GetComponent<UnityEngine.UI.Toggle>();
        PlayerLoop.RunUntil(() => false, 0.2f);
        // With no one signed in, turning the switch on opens the sign-in window, turns the switch
        // back off and leaves the effect object inactive.
        toggle.isOn = true;
        Assert.True(PlayerLoop.RunUntil(() => login() != null, 10), "the sign-in window did not open");
        Assert.False(toggle.isOn);
        Assert.False(effect.activeSelf);
    }

    [Fact]
    public void ACopyIsNamedWithTheNextNumberAfterTheLastUnderscore()
    {
        // Rename is static and needs no started program. As asserted: a number after a single
        // underscore goes up by one (Chair_3 to Chair_4); no underscore, or a last part that is no
        // number, gets _1; a_b_2, with two underscores, also gets _1 rather than becoming a_b_3.
        Assert.Equal("Chair_4", PeldaRel.EditorSceneModule.Rename("Chair_3"));
        Assert.Equal("Chair_1", PeldaRel.EditorSceneModule.Rename("Chair"));
        Assert.Equal("Chair_x_1", PeldaRel.EditorSceneModule.Rename("Chair_x"));
        Assert.Equal("a_b_2_1", PeldaRel.EditorSceneModule.Rename("a_b_2"));
    }

    [Fact]
    public void AModelWithoutAFormatIsTakenForFbxByItsHeaderElseForAZip()
    {
        // ASCII FBX under a .bin name, so only the header can give the format away.
        var fbx = Export(WriteObj("crate"), "crate.bin", "fbxa");
        Assert.Equal("fbx", PeldaRel.AssetLoaders.trilibloader.GetFileFormats(fbx));
        var zip = Path.Combine(dir, "crate.pack");
        using (var z = new Ionic.Zip.ZipFile()) { z.AddFile(fbx, ""); z.Save(zip); }
        Assert.Equal("zip", PeldaRel.AssetLoaders.trilibloader.GetFileFormats(zip));
        // crate.obj, written by WriteObj above, has no FBX header and is taken for zip as well.
        Assert.Equal("zip", PeldaRel.AssetLoaders.trilibloader.GetFileFormats(Path.Combine(dir, "crate.obj")));
        // An exact match: one whole log entry reads UNKNOW FORMAT, raised by at least one of these
        // calls.
        Assert.Contains("UNKNOW FORMAT", log);
    }

    /// <summary>
    /// From the start through the player with a script: the stage's light rows (shown while nothing is selected) turn the
    /// sun; a model imported through 文件 > 导入模型 is picked by a click on the stage of the 创建动画 page, its floating tool
    /// bar's 删除 takes it off the stage, 编辑 > 撤销 brings it back (listed in the properties panel's 对象 tab) and ctrl+Y
    /// takes it off again.
    /// </summary>
    [Fact]
    public void TheLightRowTurnsTheSunAndAModelPickedOnTheStageIsDeletedFromItsFloatingToolBarUndoneAndRedone()
    {
        // One command per line: wait-for names a line the program logs, wait pauses for a count,
        // click and type find objects by path, scene and dump print stage objects or a UI subtree,
        // key sends a shortcut, quit ends the player. The three scene [3D对象] dumps follow 删除, 撤销
        // and ctrl+Y, and are told apart by their position in the output.
        var script = "wait-for 初始化主页界面 - 检查软件更新 finished\nwait 60\nclick evravel.login.main/Button (UGUI-FW)\n"
            + "wait-for 初始化主页界面 - 自动登录 finished\nclick NewProject/button\nwait-for 初始化主页界面 - 结束设置 finished\nwait 60\n"
            + "click Button-是\ntype GlobalLightingProperty/angle/input 20\nscene [光照]\n"
            + "click 编辑器菜单/文件\nwait 30\nclick \"导入模型 - FBX\"\nwait 60\ntype fileNameInputField floor.fbx\n"
            + "click StatusBar/open\nwait-for 3D对象加载完毕\nclick createAnimation\nwait 100\nclick [DisplayBlock]\nwait 30\n"
            + "dump FloatingToolBar\nclick FloatingToolBar/buttonsViewUI/view/prefab(Clone)\nwait 30\nscene [3D对象]\n"
            + "click 编辑\nclick 撤销\nwait 30\nscene [3D对象]\nclick SettingChange/rect/对象\nwait 30\ndump 对象列表\n"
            + "key ctrl+Y\nwait 30\nscene [3D对象]\nquit\n";
        // Before the player starts, the home folder gets Desktop/floor.fbx, which is OBJ text
        // under an FBX name holding one quad; the imported model is named floor after the file.
        var (code, output) = StartTests.RunScript(script, h => File.WriteAllText(
            Directory.CreateDirectory(Path.Combine(h, "Desktop")).FullName + "/floor.fbx", "o Floor\nv -1 0 -1\nv 1 0 -1\nv 1 0 1\nv -1 0 1\nf 1 2 3 4\n"));
        Assert.True(code == 0, output);
        Assert.DoesNotContain("[script] not found", output);
        Assert.DoesNotContain("[script] timed out", output);
        // Returns what an action printed: the output is split at each echo '[script] > action',
        // part index + 1 follows the index-th echo, and it is cut at the next echo. After("scene
        // [3D对象]", 1) is thus the second dump, the one printed after undo.
        string After(string action, int index = 0) => output.Split(new[] { "[script] > " + action + "\n" }, StringSplitOptions.None)[index + 1].Split(new[] { "[script] >" }, StringSplitOptions.None)[0];
        // The 20 typed into the light row's angle shows as the sun's x rotation.
        Assert.Contains("Sun position=(0, 0, 0) rotation=(20, 330, 0)", After("scene [光照]"));
        // Only the text between the first and second prefab(Clone) counts, so the first button,
        // which the script clicks without an index, must be 删除.
        Assert.Contains("text text=\"删除\"", After("dump FloatingToolBar").Split(new[] { "prefab(Clone)" }, StringSplitOptions.None)[1]);
        // First dump, after 删除: no floor.
        Assert.DoesNotContain("floor position=", After("scene [3D对象]"));
        // Second dump, after 撤销: floor is back, indented two spaces.
        Assert.Contains("  floor position=", After("scene [3D对象]", 1));
        Assert.Contains("inputField input=\"floor\"", After("dump 对象列表"));
        // Third dump, after ctrl+Y: gone again.
        Assert.DoesNotContain("floor position=", After("scene [3D对象]", 2));
    }
    /// <summary>
    /// From the start through the player: the floating tool bar's 放置 makes the model picked on the stage follow the pointer
    /// until the next click on the stage, and its 克隆 makes a copy that the next click places (the buttons act on their
    /// click, so the tool they start does not end on their own press).
    /// </summary>
    [Fact]
    public void TheFloatingToolBarsPlaceAndCloneFollowThePointerUntilTheNextClickOnTheStage()
    {
        // The bar's buttons share one path; the number after # picks one. The assertions tie #3 to
        // the move and #4 to the clone.
        const string Button = "click FloatingToolBar/buttonsViewUI/view/prefab(Clone)#";
        // After the model is picked: #3, a stage click that ends the move, a second stage click,
        // then #4 and one stage click that places the copy.
        var script = "wait-for 初始化主页界面 - 检查软件更新 finished\nwait 60\nclick evravel.login.main/Button (UGUI-FW)\n"
            + "wait-for 初始化主页界面 - 自动登录 finished\nclick NewProject/button\nwait-for 初始化主页界面 - 结束设置 finished\nwait 60\n"
            + "click Button-是\nclick 编辑器菜单/文件\nwait 30\nclick \"导入模型 - FBX\"\nwait 60\ntype fileNameInputField floor.fbx\n"
            + "click StatusBar/open\nwait-for 3D对象加载完毕\nclick createAnimation\nwait 100\nclick [DisplayBlock]\nwait 30\n"
            + Button + "3\nwait 30\nclick [DisplayBlock]\nwait 30\nclick [DisplayBlock]\nwait 30\n"
            + Button + "4\nwait 60\nclick [DisplayBlock]\nwait 30\nscene [3D对象]\nquit\n";
        var (code, output) = StartTests.RunScript(script, h => File.WriteAllText(
            Directory.CreateDirectory(Path.Combine(h, "Desktop")).FullName + "/floor.fbx", "o Floor\nv -1 0 -1\nv 1 0 -1\nv 1 0 1\nv -1 0 1\nf 1 2 3 4\n"));
        Assert.True(code == 0, output);
        Assert.DoesNotContain("[script] not found", output);
        // The output from the first echo of from up to the next echo of to; searching from at + 1
        // keeps the echo of from itself from ending the span at once.
        string Between(string from, string to)
        {
            var at = output.IndexOf("[script] > " + from, StringComparison.Ordinal);
            return output.Substring(at, output.IndexOf("[script] > " + to, at + 1, StringComparison.Ordinal) - at);
        }
        // Pressing #3 must not finish the drag by itself; it is finished by the time #4 is
        // pressed, after the following stage click.
        Assert.DoesNotContain("Drag move finishged", Between(Button + "3", "click [DisplayBlock]"));
        Assert.Contains("Drag move finishged", Between(Button + "3", Button + "4"));
        // Likewise, the stage click after #4 places the clone, not the press itself.
        Assert.DoesNotContain("放置内容完成", Between(Button + "4", "click [DisplayBlock]"));
        Assert.Contains("放置内容完成", Between(Button + "4", "scene"));
        // The copy is named floor_1, as Rename gives for floor.
        Assert.Contains("  floor_1 position=", Between("scene", "quit"));
    }
}
