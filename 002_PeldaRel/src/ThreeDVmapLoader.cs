/*
 * Imports a zipped static scene into a VisionStaticObject. The whole archive is extracted to a
 * temp folder and the index JSON is read. Its object tree is then loaded into scene parts, either
 * one at a time through the silent importer or queued in parallel on the trilib loader. Element
 * entries name a file "dependence/<md5>" that is resolved through the md52tmp cache. Stage entries
 * become parts got from root by name. Failed elements are collected and retried. The temp folder,
 * caches, error lists and trilib counters are reset at the start of each load and updated by the
 * callbacks of tasks pushed during it.
 */
using Ionic.Zip;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using PeldaRel;
using PeldaRel.AssetLoaders;
using PeldaRel.UI;

using static PeldaRelEditor;

using static Program;
using System.Text.RegularExpressions;
using Evravel.AnimizRest;
using UnityEngine.Video;

/// <summary>
/// 三维场景加载器 (VMAP-ViewStatic)
/// </summary>
[SceneLoader(type = SceneSourceType.VMap)]
public class ThreeDVmapLoader : ThreeDSceneLoader
{
    /// <summary>
    /// True selects the sequential importor path, false the queued trilib path.
    /// </summary>
    public bool useSpecialLoader = false;

    IVisionImportor importor;

    /// <summary>
    /// Maps md5 to extracted temp path. It holds only files that were found on disk.
    /// </summary>
    Dictionary<string, string> md52tmp;

    string tmpDir;

    /// <summary>
    /// Failures on the sequential path as (file, item, stage), retried once at its end.
    /// </summary>
    List<(string file,VisionStaticObjectInfo obj,VisionStaticScenePart root)> errorLoadingOptions;

    /// <summary>
    /// The loading coroutine runs inside the using block so the zip stays open while tasks run. A
    /// missing index ends the load before the progress bar is cleared or the success box shown.
    /// </summary>
    public override IEnumerator loadAdditveStaticSceneAsync(string file, VisionStaticObject root, string stageName = "")
    {
        //unpack
        using (ZipFile zip = new ZipFile(file))
        {
            tmpDir = Storage.CreateATempFolder();
            md52tmp = new Dictionary<string, string>();
            errorLoadingOptions = new List<(string, VisionStaticObjectInfo, VisionStaticScenePart)>();
            // Everything is extracted up front because tryExtraEntry only checks for files on disk
            // and never reads the zip.
            extractAllWithin(zip, tmpDir);
            var index = Path.Combine(tmpDir, FileHandlerStaticSceneJson.STATIC_SCENE_JSON_FILENAME);

            if (!File.Exists(index))
            {
                MessageBox.Show("错误的场景文件");
                yield break;
            }

            VisionStaticObjectFile indexFile = new VisionStaticObjectFile();
            indexFile.ReadFile(index);

            if (string.IsNullOrEmpty(stageName))
            {
                // Defaults to the archive name, so "city.vmap" gives stage "city".
                stageName = Path.GetFileNameWithoutExtension(file);
            }

            if (root.EntryStage == null) root.CreateEntryStage();

            VisionStaticScenePart stage = root.GetOrCreate(stageName);

            if (useSpecialLoader)
            {
                yield return loadAsyncUsingOldLoader(indexFile.objects, zip, stage, root);
            }
            else
            {
                yield return loadAsyncUsingTrilibLoaderBegin(indexFile.objects, zip, stage, root);
            }
        }
        Editor.Utility.ClearProgressBar();
        MessageBox.Show("导入成功", "VMAP导入通知", () =>
        {
            ViewTool_UserKeys.SetFocusTarget(root);
            EvravelDebug.LogError("对焦到刚刚生成的场景当中");
        });

    }
            /// <summary>
            /// Keyed by exception message, holding the first exception seen and how many times that
            /// message occurred.
            /// </summary>
            Dictionary<string, (Exception e, int count)> excepts = null;


    /// <summary>
    /// Each task's Complete callback increments trilib_loaded, and the wait loops compare it with
    /// trilib_TotalLoadings.
    /// </summary>
    float trilib_TotalLoadings = -1;
    float trilib_loaded = 0;
    string trilib_color = "";
    Action<string, float> trilib_onProgress;

    /// <summary>
    /// Flattens the index tree into element tasks paired with their target stage, then pushes every
    /// task to the trilib loader. It polls until all tasks have completed, retries failures, and
    /// reports grouped exceptions.
    /// </summary>
    IEnumerator loadAsyncUsingTrilibLoaderBegin(List<VisionStaticObjectInfo> objs, ZipFile zip, VisionStaticScenePart stage, VisionStaticObject root)
    {
        excepts = new Dictionary<string, (Exception e, int count)>();
        trilib_color = "#669";

        errorLoads = new List<(VisionStaticObjectInfo obj, VisionStaticScenePart stage)>();
        float progress = 0;

        trilib_TotalLoadings = -1;
        trilib_loaded = 0;
        // The callback ignores its own float and shows the local progress, which the wait loop
        // below updates.
        trilib_onProgress = (s, f) =>
        {
            Editor.Utility.DisplayProgressBar(
                $"加载3D Map中", s ?? "", progress);
        };
        var tasks = new List<LoadingTsk>();
        var trilib = PeldaRelEditor.Editor.GetTrilibloader();


        // Declared null first so the lambda can call itself for nested stages.
        Action<VisionStaticObjectInfo, VisionStaticScenePart> collect = null;
        collect = (o, s) =>
        {
            CheckItemTypeFallback(o);

            switch (o.Type)
            {
                case VisionStaticObjectType.Element:
                    {
                        var tempFileExtract = "";
                        tryGetTempFileFromMD5(o.md5, zip, out tempFileExtract);

                        tasks.Add(new LoadingTsk() { source = o, stage = s, zip_extrad_temp = tempFileExtract });
                    }
                    break;
                case VisionStaticObjectType.Stage:
                    {
                        var stageName = o.Name;
                        // Stage names resolve against root, not the parent stage, so nested stages
                        // all become direct parts of root.
                        var nextStage = root.GetOrCreate(stageName);
                        if (o.children != null)
                        {
                            foreach (var subItem in o.children)
                            {
                                collect(subItem, nextStage);
                            }
                        }
                    }
                    break;
                case VisionStaticObjectType.Unknow:
                default:
                    EvravelDebug.LogError("未知的任务:" + o.Name);
                    break;
            }
        };

        foreach (var item in objs)
        {
            collect(item, stage);
        }

        Comparison<LoadingTsk> comparison = (x, y) =>
        {
            return x.source.Type.CompareTo(y.source.Type);
        };
        tasks.Sort(comparison);

        trilib_TotalLoadings = tasks.Count;

        foreach (var t in tasks)
        {
            ///这里是实际的加载这一部分

            var tempFileExtract = t.zip_extrad_temp;
            var tempFile_FormatType = GetFileFormats(tempFileExtract);
            var tempFile_BoardName = t.source?.Name;
            // Falls back to "3D File", and GetFileName strips directories, so "props/chair.fbx"
            // shows as "chair.fbx".
            if (string.IsNullOrEmpty(tempFile_BoardName))
            {
                tempFile_BoardName = "3D File";
            }
            var tempfile_name = Path.GetFileName(tempFile_BoardName);
            var tsk = new trilibLoadingTsk()
            {
                file = tempFileExtract,
                formats = tempFile_FormatType,
                name = tempfile_name,
                onProgressed = trilib_onProgress,
                progress = 0,
            };
            tsk.onException = AddExceptions;
            tsk.onError = msg => onErrorTsk(tsk);
            // A null result sends the item and stage to errorLoads for the retry pass.
            tsk.onFinished = go => FinishedDeploy(go, t.source, t.stage, tsk);
            tsk.Complete = () =>
            {
                trilib_loaded++;
            };
            trilib.Push(tsk);
        }

        // The loop ends only once every pushed task has called Complete. With no tasks, 0 equals 0
        // and it exits at once.
        while (trilib_loaded != trilib_TotalLoadings)
        {
            if (trilib_TotalLoadings != 0)
            {
                // The float division gives, for example, 3 of 12 as 0.25.
                progress = trilib_loaded / trilib_TotalLoadings;
            }
            yield return new WaitForEndOfFrame();
        }

        if (errorLoads.Count > 0)
        {
            trilib_color = "#965";
            // The loop value starts at 5 and counts down to 0, allowing up to six retry rounds
            // while failures remain.
            yield return WaitErrorTskReloads(zip, root, 5);
            EvravelDebug.Log($"错误处理完成,{errorLoads.Count} errors", "#797");
        }
        else
        {
            EvravelDebug.Log($"所有内容处理完成, 很完美", "#585");
        }

        if (excepts.Count > 0)
        {
            foreach (var e in excepts)
            {
                string tip = e.Key;
                // One log per distinct message, with its count and the stack trace of its first
                // occurrence.
                tip = $"导入器: 发生{e.Value.count}次,{tip},\n{e.Value.e.StackTrace}";
                EvravelDebug.LogError(tip);
            }
        }
        else
        {
            EvravelDebug.Log("0 errors, 0 warnings (load vmap by trilib)", "green");
        }

        PeldaRelEditor.Editor.SceneRoot.ReceivedVMaploader();
    }




    /// <summary>
    /// Re-pushes last round's failures through pushAnLoadTask, whose FinishedDeploy adds new
    /// failures back to errorLoads. It recurses while loop is above zero and failures remain.
    /// Callers enter only with errorLoads non-empty, so the total is above zero and sign can become
    /// true.
    /// </summary>
    IEnumerator WaitErrorTskReloads(ZipFile zip, VisionStaticObject root, int loop = 3)
    {
        // The loop count becomes the last color digit in hex, so loop 5 gives "#965" and loop 10
        // gives "#96a".
        trilib_color = $"#96{loop.ToString("x")}";
        var sign = false;
        float progress = 0;
        trilib_loaded = 0;
        trilib_TotalLoadings = errorLoads.Count;
        EvravelDebug.Log($"尚有{trilib_TotalLoadings}待加载, 巡回:{loop}", trilib_color);
        // The list is copied before it is cleared, so this round's new failures collect in the
        // emptied list.
        var backup = new List<(VisionStaticObjectInfo obj, VisionStaticScenePart stage)>(errorLoads);
        System.GC.Collect();
        errorLoads.Clear();
        foreach (var item in backup)
        {
            pushAnLoadTask(item.obj, zip, item.stage, root);
        }

        // Task progress is silenced; the loop below draws its own bar.
        trilib_onProgress = (s, f) => { };

        while (!sign)
        {
            int second = DateTime.Now.Second % 4;
            // The spinner frame is chosen by the current second mod 4: second 6 gives index 2,
            // '|'.
            char c = "-/|\\"[second];
            PeldaRelEditor.Editor.Utility.DisplayProgressBar($"恢复失败加载 {c}", $"修复加载过程中有错误的内容..{trilib_loaded}/{trilib_TotalLoadings}", progress);



            if (trilib_TotalLoadings != 0)
            {
                progress = trilib_loaded / trilib_TotalLoadings;
                sign = (progress == 1);
            }
            yield return new WaitForEndOfFrame();
        }
        if (loop > 0 && errorLoads.Count > 0)
        {
            loop--;
            yield return WaitErrorTskReloads(zip, root, loop);
        }
    }
    /// <summary>
    /// Returns how many element tasks were pushed across the whole subtree.
    /// </summary>
    int pushLoadAsyncUsingTrilibLoader(List<VisionStaticObjectInfo> objs, ZipFile zip, VisionStaticScenePart stage, VisionStaticObject root)
    {
        int total = 0;
        foreach (var obj in objs)
        {
            total += pushAnLoadTask(obj, zip, stage, root);
        }
        return total;
    }

    /// <summary>
    /// Returns 1 for an element, the subtree total for a stage and 0 for other types.
    /// </summary>
    int pushAnLoadTask(VisionStaticObjectInfo obj, ZipFile zip, VisionStaticScenePart stage, VisionStaticObject root)
    {
        var trilib = PeldaRelEditor.Editor.GetTrilibloader();
        CheckItemTypeFallback(obj);

        switch (obj.Type)
        {
            case VisionStaticObjectType.Element:
                {
                    var tempFileExtract = "";
                    tryGetTempFileFromMD5(obj.md5, zip, out tempFileExtract);

                    var tempFile_FormatType = GetFileFormats(tempFileExtract);

                    var tsk = new trilibLoadingTsk()
                    {
                        file = tempFileExtract,
                        formats = tempFile_FormatType,
                        name = obj?.Name,
                        onProgressed = trilib_onProgress,
                        progress = 0
                    };
                    tsk.onException = AddExceptions;
                    tsk.onError = msg => onErrorTsk(tsk);
                    tsk.onFinished = go => FinishedDeploy(go, obj, stage, tsk);
                    tsk.Complete = () =>
                    {
                        trilib_loaded++;
                    };
                    trilib.Push(tsk);

                    return 1;
                }

            case VisionStaticObjectType.Stage:
                {
                    var stageName = obj.Name;
                    var substage = root.GetOrCreate(stageName);
                    return pushLoadAsyncUsingTrilibLoader(obj.children, zip, substage, root);
                }
            case VisionStaticObjectType.Unknow:
            default:
                EvravelDebug.LogError("无法加载处理的类型");
                return 0;
        }

    }

    /// <summary>
    /// Pushes every file in the relative "errorloadings" folder, taking the format from the
    /// extension: "a.FBX" gives "FBX".
    /// </summary>
    internal static void DEBUG_TryloadErrorFilesFromErrorLoadingFolder()
    {
        var dir = "errorloadings";
        var files = Directory.GetFiles(dir);

        var trilib = PeldaRelEditor.Editor.GetTrilibloader();
        foreach (var file in files)
        {
            trilib.Push(new trilibLoadingTsk()
            {
                Complete = () =>
                {
                    EvravelDebug.Log("good:" + file);
                },
                file = file,
                formats = Path.GetExtension(file).Replace(".", "").Trim(),
                name = Path.GetFileName(file),
                onError = msg => { },
                onException = Program.HandleException,
                onFinished = obj => { EvravelDebug.LogError("finished."); },
                onProgressed = (s, f) => { },
            });
        }
        EvravelDebug.Log("推送任务完成");
    }

    private void onErrorTsk(trilibLoadingTsk tsk)
    {
    }

    /// <summary>
    /// A pending element, the stage it goes to and its extracted temp path.
    /// </summary>
    struct LoadingTsk
    {
        public VisionStaticObjectInfo source;
        public VisionStaticScenePart stage;
        public string zip_extrad_temp;
    }



    /// <summary>
    /// The tuple is a value type, so the count is read, incremented and written back. Three
    /// exceptions with one message leave count 3.
    /// </summary>
    private void AddExceptions(Exception e)
    {
        Program.HandleException(e);
        var key = e.Message;
        if (!excepts.ContainsKey(key))
        {
            excepts.Add(key, (e, 0));
        }
        var n = excepts[key];
        n.count++;
        excepts[key] = n;
    }

    /// <summary>
    /// Trilib failures as (item, stage), consumed and refilled by WaitErrorTskReloads.
    /// </summary>
    List<(VisionStaticObjectInfo obj, VisionStaticScenePart stage)> errorLoads;


    private void FinishedDeploy(GameObject go, VisionStaticObjectInfo obj, VisionStaticScenePart stage, trilibLoadingTsk tsk)
    {
        if (go != null)
        {
            go.transform.SetParent(stage.transform);
            obj.transform.WriteToTransform(go.transform);
            go.name = obj.Name;

            CompleteLoadContent(obj, tsk.file, stage, go);

        }
        else
        {
            errorLoads.Add((obj, stage));
        }
    }


    private static string GetFileFormats(string file)
    {
        return trilibloader.GetFileFormats(file);

    }

    /// <summary>
    /// Loads top-level items in order, waiting on each, then retries failures once with
    /// appendToError false. Progress is i/max, so item 3 of 8 shows 0.25 with label 3/8.
    /// </summary>
    IEnumerator loadAsyncUsingOldLoader(List<VisionStaticObjectInfo> objs, ZipFile zip, VisionStaticScenePart stage, VisionStaticObject root)
    {
        EvravelDebug.Log($"将要加载场景对象:{objs.Count}个");
        if (importor == null) importor = Editor.ImporterSilence;
        var max = objs.Count;
        float progress = 0;
        for (int i = 0; i < max; i++)
        {
            progress = i * 1f / max;
            var item = objs[i];
            Editor.Utility.DisplayProgressBar($"导入对象中 ({i + 1}/{max})", item.Name, progress);
            CheckItemTypeFallback(item);
            switch (item.Type)
            {
                case VisionStaticObjectType.Element:
                    yield return LoadObjectsAsync(item, zip, stage);
                    break;
                case VisionStaticObjectType.Stage:
                    yield return LoadStageAsync(item, zip, root);
                    break;
                case VisionStaticObjectType.Unknow:
                default:
                    break;
            }
        }
        //错误类型处理
        {
            if (errorLoadingOptions.Count > 0)
            {
                // The list is snapshotted because retries add their failures to the same list.
                var duplicate = errorLoadingOptions.ToArray();
                max = duplicate.Length;
                errorLoadingOptions.Clear();
                for (int i = 0; i < max; i++)
                {
                    var item = duplicate[i];
                    yield return LoadObjectsAsync(item.file, item.obj, item.root, false);
                }
                EvravelDebug.LogError($"有{errorLoadingOptions.Count}/{max}个文件加载失败了.");
            }
        }
    }
    /// <summary>
    /// Obsolete with error set to true, so any call fails to compile.
    /// </summary>
    [Obsolete("使用Root.GetOrCreate替代",true)]
    private VisionStaticScenePart CreateStage(string stageName, VisionStaticObject root)
    {
        VisionStaticScenePart stage = null;

        var stageGo = new GameObject();

        stageGo.transform.SetParent(root.transform);
        stageGo.name = stageName;

        stage = stageGo.AddComponent<VisionStaticScenePart>();
        root.AddParts(stage);
        return stage;
    }

    /// <summary>
    /// Waits one frame after getting the stage, then loads children sequentially. Nested stages
    /// again resolve against root.
    /// </summary>
    private IEnumerator LoadStageAsync(VisionStaticObjectInfo obj, ZipFile zip, VisionStaticObject root)
    {
        var stage = root.GetOrCreate(obj.Name);
        yield return new WaitForEndOfFrame();
        var max = obj.children.Count;
        float progress = 0;
        for (int i = 0; i < max; i++)
        {
            progress = i * 1f / max;
            var item = obj.children[i];
            Editor.Utility.DisplayProgressBar($"导入对象中({i}/{max})", item.Name, progress);
            CheckItemTypeFallback(item);
            switch (item.Type)
            {
                case VisionStaticObjectType.Element:
                    yield return LoadObjectsAsync(item, zip, stage);
                    break;
                case VisionStaticObjectType.Stage:
                    yield return LoadStageAsync(item, zip, root);
                    break;
                default:
                    break;
            }
        }
    }


    /// <summary>
    /// A missing md5 file shows a message and is skipped without joining the retry list.
    /// </summary>
    IEnumerator LoadObjectsAsync(VisionStaticObjectInfo obj, ZipFile zip, VisionStaticScenePart root)
    {
        string tempFileExtract = "";
        if (!tryGetTempFileFromMD5(obj.md5, zip, out tempFileExtract))
        {
            MessageBox.Show("遗失数据:" + obj.Name);
            yield break;
        }

        yield return LoadObjectsAsync(tempFileExtract, obj, root);
    }

    /// <summary>
    /// The first lookup of an md5 checks disk and caches only a hit. Repeated md5s share one path,
    /// and a miss returns false with file set to "".
    /// </summary>
    private bool tryGetTempFileFromMD5(string md5, ZipFile zip, out string file)
    {
        file = "";
        if (!md52tmp.ContainsKey(md5))
        {
            string tmpName;
            if (tryExtraEntry(zip, md5, tmpDir, out tmpName))
            {
                md52tmp.Add(md5, tmpName);
            }
            else
            {
                return false;
            }
        }
        file = md52tmp[md5];
        return true;
    }

    /// <summary>
    /// Waits until importor is idle, so only one import runs at a time. It then waits for the
    /// callback to set loaded. Failures always join errorLoadingOptions; appendToError only changes
    /// the last ImportFile argument and logging.
    /// </summary>
    IEnumerator LoadObjectsAsync(string file, VisionStaticObjectInfo obj, VisionStaticScenePart root, bool appendToError = true)
    {
        bool loaded = false;

        while (importor.IsWorking)
        {
            yield return new WaitForEndOfFrame();
        }

        var loadType = GetFileFormats(file);
        System.Action<GameObject> onGameObject = (go) =>
        {
            if (go)
            {
                CompleteLoadContent(obj, file, root, go);

                if (!appendToError)
                {
                    EvravelDebug.Log("恢复成功.." + file, "green");
                }
            }
            else
            {
                errorLoadingOptions.Add((file, obj, root));
                if (!appendToError)
                {
                    EvravelDebug.LogError("内容加载失败啦." + loadType + "-" + file + " , 尝试继续加载其他内容");
                }
            }
            loaded = true;
        };

        if (appendToError)
        {
            importor.ImportFile(file, onGameObject, obj.Name, loadType, false);
        }
        else
        {
            importor.ImportFile(file, onGameObject, obj.Name, loadType, true);
        }
        while (!loaded)
        {

            yield return new WaitForEndOfFrame();
        }
    }

    private static void extractAllWithin(ZipFile zip, string baseDir)
    {
        // The trailing separator stops "C:\tmp\a" from prefix-matching "C:\tmp\ab".
        var basePath = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        foreach (ZipEntry entry in zip)
        {
            var target = Path.GetFullPath(Path.Combine(basePath, entry.FileName));
            // Entries whose resolved path lies outside the base, such as "../x", are skipped; the
            // others overwrite existing files.
            if (!target.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }
            entry.Extract(baseDir, ExtractExistingFileAction.OverwriteSilently);
        }
    }

    /// <summary>
    /// Builds "dependence/&lt;md5&gt;" under tmpDir and reports whether it exists, returning the
    /// full path either way.
    /// </summary>
    private bool tryExtraEntry(ZipFile zip, string md5, string tmpDir, out string tmpName)
    {
        var selectedName = "dependence/" + md5;
        var tmpFile = new FileInfo(Path.Combine(tmpDir, selectedName));
        tmpName = tmpFile.FullName;
        return tmpFile.Exists;
    }

    /// <summary>
    /// Gives every MeshFilter a MeshCollider sharing its mesh, then attaches a
    /// VisionStaticSceneElement recording the source file. The result is parented under the stage
    /// and registered with AddElement.
    /// </summary>
    private void CompleteLoadContent(VisionStaticObjectInfo obj, string file, VisionStaticScenePart root, GameObject go)
    {
        obj.transform.WriteToTransform(go.transform);
        foreach (var mesh in go.transform.GetComponentsInChildren<MeshFilter>())
        {
            var collider = mesh.gameObject.AddComponent<MeshCollider>();
            collider.sharedMesh = mesh.sharedMesh;
        }

        var name = "(Clone)";

        go.name = Regex.Replace(obj.Name, name, string.Empty).Trim();
        var e = go.gameObject.AddComponent<VisionStaticSceneElement>();
        go.transform.SetParent(root.transform);
        go.name = obj.Name;
        e.File = file;

        root.AddElement(e);
    }

    /// <summary>
    /// An Unknown item with an md5 becomes an Element, otherwise a Stage. Because the item is
    /// changed in place, later passes see the resolved type.
    /// </summary>
    private void CheckItemTypeFallback(VisionStaticObjectInfo item)
    {
        if (item.Type == VisionStaticObjectType.Unknow)
        {
            if (!string.IsNullOrEmpty(item.md5))
            {
                item.Type = VisionStaticObjectType.Element;
            }
            else
            {
                item.Type = VisionStaticObjectType.Stage;
            }
        }
    }

}
