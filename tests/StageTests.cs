using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PeldaRel;
using TriLibCore.SFB;
using UnityEngine;
using Xunit;

/// <summary>The stage's jobs, on the editor opened as the home page opens it.</summary>
public class StageTests : EngineTest, IDisposable
{
    readonly List<string> log = new List<string>();
    readonly string dir = Path.Combine(Path.GetTempPath(), "stage-" + Guid.NewGuid().ToString("N"));

    public StageTests()
    {
        Directory.CreateDirectory(dir);
        Application.logMessageReceived += Listen;
    }

    void Listen(string text, string stack, LogType type) { lock (log) log.Add(text); }

    public new void Dispose()
    {
        Application.logMessageReceived -= Listen;
        base.Dispose();
    }

    static PeldaRelEditor Editor => PeldaRelEditor.Editor;

    /// <summary>Starts the program as the player's startup object does (past its launch check) and opens the editor.</summary>
    static void OpenEditor()
    {
        AM3D.program = new PeldaRelProgram();
        AM3D.program.MainWindowHwd = NewWin32Api.GetMainWindowHwd();
        AM3D.w32 = new NewWin32Api(AM3D.program.MainWindowHwd);
        AM3D.Config = new PeldaRel.Common.EwbConfig();
        AM3D.program.Run();
        Assert.True(PlayerLoop.RunUntil(() => UIMgr.Homepage != null, 60), "the home page did not open");
        SceneMgr.LoadEditorWithCache();
        Assert.True(PlayerLoop.RunUntil(() => PeldaRelEditor.isEditorReady, 60), "the editor did not open");
    }

    /// <summary>A two-part model (a quad and a triangle, each with its material) as OBJ with its MTL.</summary>
    string WriteObj(string name)
    {
        File.WriteAllText(Path.Combine(dir, name + ".mtl"), "newmtl Red\nKd 1 0 0\nmap_Kd red.png\nnewmtl Blue\nKd 0 0 1\n");
        var obj = Path.Combine(dir, name + ".obj");
        File.WriteAllText(obj, "mtllib " + name + ".mtl\no Box\nv 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nvt 0 0\nvt 1 0\nvt 1 1\nvt 0 1\n" +
            "vn 0 0 1\nusemtl Red\nf 1/1/1 2/2/1 3/3/1 4/4/1\no Roof\nv 0 1 0\nv 1 1 0\nv 0.5 2 0\nusemtl Blue\nf 5 6 7\n");
        return obj;
    }

    /// <summary>The model in another format, written by assimp's own exporter.</summary>
    string Export(string obj, string file, string format)
    {
        var path = Path.Combine(dir, file);
        using (var p = Process.Start(new ProcessStartInfo("assimp", $"export \"{obj}\" \"{path}\" -f{format}") { UseShellExecute = false, RedirectStandardOutput = true }))
        {
            p.StandardOutput.ReadToEnd();
            p.WaitForExit();
        }
        Assert.True(File.Exists(path), "assimp did not write " + file);
        return path;
    }

    /// <summary>The user's import: the menu's 导入模型 asks for a file, the dialog answers with it.</summary>
    NormalSceneObject3D Import(string file)
    {
        var before = Editor.SceneRoot.ExposedObjects.Count;
        StandaloneFileBrowser.Answers.Enqueue(new[] { file });
        Editor.SceneRoot.ImportFbxFromFile();
        PlayerLoop.RunUntil(() => Editor.SceneRoot.ExposedObjects.Count > before || log.Any(l => l.Contains("加载失败")), 30);
        return Editor.SceneRoot.ExposedObjects.Skip(before).OfType<NormalSceneObject3D>().LastOrDefault();
    }

    [Fact]
    public void ACopyIsNamedWithTheNextNumberAfterTheLastUnderscore()
    {
        Assert.Equal("Chair_4", PeldaRel.EditorSceneModule.Rename("Chair_3"));
        Assert.Equal("Chair_1", PeldaRel.EditorSceneModule.Rename("Chair"));
        Assert.Equal("Chair_x_1", PeldaRel.EditorSceneModule.Rename("Chair_x"));
        Assert.Equal("a_b_2_1", PeldaRel.EditorSceneModule.Rename("a_b_2"));
    }

    [Fact]
    public void AModelWithoutAFormatIsTakenForFbxByItsHeaderElseForAZip()
    {
        var fbx = Export(WriteObj("crate"), "crate.bin", "fbxa");
        Assert.Equal("fbx", PeldaRel.AssetLoaders.trilibloader.GetFileFormats(fbx));
        var zip = Path.Combine(dir, "crate.pack");
        using (var z = new Ionic.Zip.ZipFile()) { z.AddFile(fbx, ""); z.Save(zip); }
        Assert.Equal("zip", PeldaRel.AssetLoaders.trilibloader.GetFileFormats(zip));
        Assert.Equal("zip", PeldaRel.AssetLoaders.trilibloader.GetFileFormats(Path.Combine(dir, "crate.obj")));
        Assert.Contains("UNKNOW FORMAT", log);
    }
}
