/*
 * Saves the open project as a password-protected .vscene zip. Save flushes editor state and sets
 * isZipingFiles, then ZipFiles resolves the target name, asking the file browser when none is
 * given. SaveProject runs on the calling thread: it builds a schematic, packs its files into an
 * inner archive inside the scene index, optionally renders a thumbnail, and writes the static
 * scene to a temp file. A background thread then runs FlushProjectData to assemble the final zip,
 * while a coroutine shows progress from fields that thread updates. currentSaveArgs carries state
 * between these steps, so they must run in this order.
 */
using Assets.Core.PeldaRel.Module.SaveAndLoad;
using HinxCor.Win32;
using Ionic.Zip;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Vision.MovieDirector;
using PeldaRel.FIleBrowser;
using static PeldaRelEditor;

namespace PeldaRel.SaveAndLoad
{



    /// <summary>
    /// 保存项目工具类
    /// </summary>
    public class SaveProjectUtil
    {
        #region 文件保存相关
        #region 字段

        /// <summary>
        /// One-shot completion callback. onSaveDone invokes it with the result and then clears it.
        /// After FlushProjectData it runs on that worker thread.
        /// </summary>
        internal Action<bool> nextSaveDoneCallback;
        /// <summary>
        /// 项目依赖文件
        /// </summary>
        List<string> packageDependencies = new List<string>();
        /// <summary>
        /// 项目是否正在压缩文件
        /// 异步写入文件使用
        /// </summary>
        internal bool isZipingFiles;

        /// <summary>
        /// Current entry name and fraction. Zip_SaveProgress writes them during zip.Save, and the
        /// progress coroutine reads them each frame.
        /// </summary>
        string currentContent = "";
        float currentProgress = 0;

        /// <summary>
        /// Failure details read by onSaveDone. Only the catch in ZipFilesZZ sets them, and
        /// RestoreProjsaveParams clears them before each save.
        /// </summary>
        bool zipFailure = false;
        string errorString = "";

        /// <summary>
        /// Arguments for the save in progress. SaveProject fills them on the calling thread before
        /// the worker thread reads them.
        /// </summary>
        SaveFileArgs currentSaveArgs;
        /// <summary>
        /// Keeps the snapshot choice across the asynchronous file browser, because
        /// OnBrowsingSavePath receives only the chosen name.
        /// </summary>
        bool pendingCreateSnap;
        #endregion
        /// <summary>
        /// 保存项目到文件
        /// </summary>
        /// <param name="fileName"></param>
        public void Save(string fileName, bool createSnap = false)
        {
            fileName = Storage.EnsureExtension(fileName, ".vscene");
            PeldaRelEditor.Editor.Utility.DisplayProgressBar("保存项目", "资源检查", 0);
            // Editor state and the cache are written out before packing starts, so the archive
            // reflects the current edits.
            SaveChanges();
            // Set before ZipFiles so that the watcher coroutine started in SaveProject loops until
            // FlushProjectData clears the flag. A cancelled browser clears it too.
            isZipingFiles = true;
            PeldaRelEditor.Editor.Utility.DisplayProgressBar("保存项目", "更新本地资源完毕", 1);
            ZipFiles(createSnap, fileName);
        }
        #region aboutSave



        /// <summary>
        /// 保存当前的改动
        /// </summary>
        public void SaveChanges()
        {
            //资源可能变更
            PeldaRelEditor.Editor.Flush();
            //将缓存写入磁盘
            PeldaRelEditor.Editor.cache.Save();
        }

        /// <summary>
        /// Empty or null names go to SetSaveName unchanged, with no disk access. Any other name has
        /// its directory created if missing and is passed on as an absolute path, so a relative
        /// out/a.vscene becomes a full path under the current directory.
        /// </summary>
        public void SetSaveFileName(string file)
        {
            if (string.IsNullOrEmpty(file))
            {
                PeldaRelEditor.Editor.SaveAndLoad.SetSaveName(file);
                return;
            }

            var fileInfo = new FileInfo(file);
            //确保文件目录已建立
            if (!fileInfo.Directory.Exists)
            {
                fileInfo.Directory.Create();
            }
            PeldaRelEditor.Editor.SaveAndLoad.SetSaveName(fileInfo.FullName);
        }

        internal void SaveStaticSceneToStream(Stream s)
        {
            VisionStaticObject root = PeldaRelEditor.Editor.SceneRoot.GetSceneRootObject();
            var tempFileName = Path.GetTempFileName();
            root.OnSaveFlush();
            string RootMap = root.Reference.Path;
            // Writes a nested zip. It holds the root map under the static-scene JSON name, plus
            // each referenced package file under dependence/<md5>.
            ZipFile zip = new ZipFile();
            zip.AddFile(RootMap).FileName = FileHandlerStaticSceneJson.STATIC_SCENE_JSON_FILENAME;
            // Elements give their own md5 and stages give the md5 of each child, while null
            // entries and other types give nothing. For example, one element plus a stage with two
            // children yields three hashes.
            var res = root.Reference.objects.SelectMany(inf =>
            {
                if (inf != null)
                {
                    switch (inf.Type)
                    {
                        case VisionStaticObjectType.Element:
                            return new[] { inf.md5 };
                        case VisionStaticObjectType.Stage:
                            return inf.children.Select(c => c.md5);
                        default:
                            break;
                    }
                }
                return new string[] { };
            });
            List<string> existingFiles = new List<string>();
            foreach (var hash in res)
            {
                if (!string.IsNullOrEmpty(hash))
                {
                    string packageFile = PeldaRel.Common.AssetDatabase.CurrentScene.CheckFileNameForMd5(hash);
                    // Deduplicated by resolved file path, so two hashes that resolve to the same
                    // file are added once, under the first hash's name.
                    if (!existingFiles.Contains(packageFile))
                    {
                        existingFiles.Add(packageFile);
                        zip.AddFile(packageFile).FileName = $"dependence/{hash}";
                    }
                }
            }
            // The zip goes to the caller's stream, and the caller keeps ownership of that stream
            // and closes it.
            zip.Save(s);
            s.Flush();
        }
        /// <summary>
        /// Uses the same hash selection as SaveStaticSceneToStream and returns true at the first
        /// non-empty hash. A scene whose items all have empty md5 values therefore gets no static
        /// scene file.
        /// </summary>
        internal bool hasToSaveScene()
        {
            VisionStaticObject root = PeldaRelEditor.Editor.SceneRoot.GetSceneRootObject();
            var res = root.Reference.objects.SelectMany(inf =>
            {
                if (inf != null)
                {
                    switch (inf.Type)
                    {
                        case VisionStaticObjectType.Element:
                            return new[] { inf.md5 };
                        case VisionStaticObjectType.Stage:
                            return inf.children.Select(c => c.md5);
                        default:
                            break;
                    }
                }
                return new string[] { };
            });
            foreach (var hash in res)
            {
                if (!string.IsNullOrEmpty(hash))
                {
                    return true;
                }
            }
            return false;
        }




        #endregion
        #region Write))))
        /// <summary>
        /// 文件压缩类
        /// </summary>
        /// <param name="createSnap"></param>
        private void ZipFiles(bool createSnap, string ProjectSceneSaveFileName)
        {
            //准备参数 [可能要从外部获取 但是在这里设置比较有方便性]
            currentSaveArgs = new SaveFileArgs()
            {
                isNewTemplate = false,
                saveName = ProjectSceneSaveFileName
            };

            //try save name
            if (string.IsNullOrEmpty(ProjectSceneSaveFileName))
            {
                // With no name, the save is handed to the file browser and this call ends; the
                // callback records the chosen name and then starts the save.
                pendingCreateSnap = createSnap;
                FileBrowserUtil.SaveNewTemplate(OnBrowsingSavePath);
                return;
            }
            //验证保存名是否正确
            if (checkSceneFileElieagel(ProjectSceneSaveFileName))
            {
                // Any non-empty name passes the check.
                SaveProject(createSnap);
            }
            else
            {
                EvravelDebug.LogError("保存文件路径错误");
            }


        }

        private void OnBrowsingSavePath(string newName)
        {
            // The rest of the save is handed to CoroutineProcessor with a zero delay instead of
            // running inside the browser callback.
            CoroutineProcessor.Begin(new Action(() =>
            {
                // A cancelled dialog (empty name) ends the save here: isZipingFiles is cleared and
                // the progress bar removed, and no save-done callback fires.
                if (string.IsNullOrEmpty(newName))
                {
                    isZipingFiles = false;
                    PeldaRelEditor.Editor.Utility.ClearProgressBar();
                    return;
                }
                currentSaveArgs.saveName = newName;
                SetSaveFileName(newName);
                // Marks the save as a new template, since the name came from the browser.
                currentSaveArgs.isNewTemplate = true;
                SaveProject(pendingCreateSnap);
            }), 0f, "在浏览获取文件保存路径后", false);
        }

        private void SaveProject(bool createSnap)
        {

            // Order matters here. The schematic is built and packed by SaveSche, and the thumbnail
            // rendered, on this thread before the worker starts, because the worker only reads the
            // prepared currentSaveArgs.
            currentSaveArgs.sche =  PeldaRelEditor.Editor.SaveAndLoad.CreateSchematic();

            SaveSche();
            //flush 会主动访问屏幕 这不被允许 直接讲屏幕数据应和下来
            currentSaveArgs.snapTexData = null;
            if (createSnap)
            {
                currentSaveArgs.snapTexData = CreateSnapForCurr();
            }

            // The progress fields are reset before the watcher starts, so it never shows values
            // from an earlier save.
            RestoreProjsaveParams();
            CoroutineProcessor.Begin(zipFileWatchProgress(), "压缩文件进程");
            

            // Decides whether the worker adds staticscene.vmap to the archive.
            currentSaveArgs.staticSceneSave = hasToSaveScene();
            currentSaveArgs.vscene_temp = Path.GetTempFileName();
            if (currentSaveArgs.staticSceneSave)
            {
                // The stream is closed here, before the worker thread adds the temp file by its
                // path.
                using (FileStream fs = File.Open(currentSaveArgs.vscene_temp, FileMode.Create)) { SaveStaticSceneToStream(fs); /*写入后数据同步*/ }
            }

            // FlushProjectData runs on a background STA thread, so this method returns before the
            // archive is written. Completion is signalled through isZipingFiles and onSaveDone. As
            // a background thread it does not keep the process alive.
            Thread t = new Thread(FlushProjectData);
            t.SetApartmentState(ApartmentState.STA);
            t.IsBackground = true;//后台线程
            t.Start();
        }

        /// <summary>
        /// A struct held in a field, so members are assigned through currentSaveArgs directly.
        /// Copying it into a local variable would change only the copy.
        /// </summary>
        private struct SaveFileArgs
        {
            public bool isNewTemplate;
            public string saveName;
            public Stream index_stream;
            public SaveSchematic sche;
            public bool staticSceneSave;
            public string vscene_temp;
            public byte[] snapTexData;
        }

        /// <summary>
        /// 保存项目的中间状态
        /// </summary>
        private void SaveSche()
        {
            // A fresh in-memory stream for the scene index. FlushProjectData rewinds it and adds
            // it as index.vproj.
            currentSaveArgs.index_stream = new MemoryStream();
            var scene = currentSaveArgs.sche.Scene;
            // Inner archive of project files. Its bytes end up in scene.datas, not directly in the
            // outer .vscene zip.
            ZipFile zip = new ZipFile(Encoding.UTF8);
            //开始写入项目文件了
            foreach (var item in currentSaveArgs.sche.files)
            {
                // Schematic files go in first, under their RelativePath. A later write to the same
                // path replaces the earlier entry in FlushAnFIO.
                FlushAnFIO(zip, item);
            }
            //TTS音频储存
            {
                var fios = currentSaveArgs.sche.TTSAudios;
                if (fios != null && fios.Length > 0)
                {
                    foreach (var item in fios)
                    {
                        //存储到根目录为了兼容扩展兼容性 为了调用的方便
                        FlushAnFIO(zip, item, "Audio/" + item.NameWithExtension);
                    }
                }
            }

            //静态场景
            TryFlushAnFIO(zip, "Level art 为空", currentSaveArgs.sche.Levelart);
            // Each optional part is logged and skipped when absent, rather than failing the save.
            TryFlushAnFIO(zip, "静态场景为空", currentSaveArgs.sche.StaticScene);
            TryFlushAnFIO(zip, "天空盒子为空", currentSaveArgs.sche.Skybox);
            TryFlushAnFIO(zip, "字幕设置为空", currentSaveArgs.sche.SrtSetting);
            TryFlushAnFIO(zip, "特效设置为空", currentSaveArgs.sche.Filters);
            // project.json is generated from the live project only when no schematic file already
            // supplied it.
            if (!zip.ContainsEntry("project.json"))
            {
                var proj = PeldaRelEditor.Editor.SaveAndLoad.Project;
                if (proj != null)
                {
                    var project_json = VisionHelper.ToJson(proj, true);
                    var project_json_byte = Encoding.UTF8.GetBytes(project_json);
                    zip.AddEntry("project.json", project_json_byte);
                }
                else
                {
                    EvravelDebug.LogError("项目是空的, 正式不正确的操作");
                }
            }

            //默认存储在Roor目录
            using (var _tmpstr = new MemoryStream())
            {
                // The inner zip is serialised to bytes and stored on the scene. Save0 then writes
                // the whole scene, these bytes included, into index_stream.
                zip.Save(_tmpstr);
                scene.datas = _tmpstr.ToArray();
            }
            
            VisionSceneHelper.Save0(scene, currentSaveArgs.index_stream);
            currentSaveArgs.index_stream.Flush();
        }

        /// <summary>
        /// Runs on the worker thread. The outer archive holds index.vproj, raw/&lt;hash&gt; for
        /// each dependency, staticscene.vmap when a static scene was written, and thumbnail.png
        /// when a snapshot exists.
        /// </summary>
        private void FlushProjectData()
        {
            //校验文件夹
            bool saveDone = false;
            // Any previous file is deleted and its folder ensured before FileMode.Create opens it.
            Storage.Delete(currentSaveArgs.saveName);
            Storage.EnsureFolder(Path.GetDirectoryName(currentSaveArgs.saveName));
            using (FileStream fs = File.Open(currentSaveArgs.saveName, FileMode.Create))
            {
                //写入列队开始
                try
                {
                    fs.Position = 0;
                    ZipFile zip = new ZipFile(Encoding.UTF8);
                    //密码
                    zip.Password = "<zip-password>";
                    //设置项目的配置文件
                    currentSaveArgs.index_stream.Position = 0;
                    // SaveSche left the index stream at its end, and the rewind above makes this
                    // entry contain all of it. DotNetZip reads stream entries only when Save runs,
                    // so the stream must still be open at that point.
                    zip.AddEntry("index.vproj",currentSaveArgs.index_stream);
                    foreach (var item in currentSaveArgs.sche.Dependence)
                    {
                        AppendDependence(zip, item);
                    }
                    if (currentSaveArgs.staticSceneSave)
                    {
                        zip.AddFile(currentSaveArgs.vscene_temp).FileName = "staticscene.vmap";
                    }
                    else
                    {
                        // A missing static scene is only a warning, and the archive is still
                        // written.
                        EvravelDebug.TipsWarning("there is no vmap to save. ");
                    }
                    AppendSnap(currentSaveArgs.snapTexData, zip);//写入缩略图资源
                    // Handlers are attached just before Save, which raises them on this thread and
                    // so updates the progress fields while it writes.
                    zip.SaveProgress += Zip_SaveProgress;
                    zip.ZipError += Zip_SaveError;
                    zip.Comment = ".vscene\r\nVision Scene object, Vision 场景文件. \r\nCopy @Evravel. VisionMovie Director";
                    zip.Save(fs);
                    fs.Flush();
                    EvravelDebug.Log("Ziped Finished.", Color.green);
                    // Clearing the flag lets the progress coroutine exit and remove the bar.
                    isZipingFiles = false;
                    saveDone = true;
                    EvravelDebug.Tips("正常保存结束且开始保存完成的回调", "#0FF");
                }
                catch (Exception e)
                {
                    // Any exception goes to the program's handler and is reported as a failed
                    // save, without escaping the thread.
                    Program.HandleException(e);
                    saveDone = false;
                    EvravelDebug.LogError("保存失败");
                }
            }
            // Cleared again outside the try so that the progress coroutine ends after a failure as
            // well.
            isZipingFiles = false;
            // Runs once per save, on this worker thread.
            onSaveDone(saveDone);
            EvravelDebug.Tips(currentSaveArgs.sche.ToString(), "#8CF");
        }

        /// <summary>
        /// 以一定的方式添加依赖到Zip中
        /// </summary>
        /// <param name="zip"></param>
        /// <param name="item"></param>
        private void AppendDependence(ZipFile zip, string item)
        {
            // Resolves a dependency name through the current scene's resource table. Empty names
            // and unknown resources are logged and left out instead of failing the save.
            if (string.IsNullOrEmpty(item))
            {
                EvravelDebug.LogError("empty dependence getcha");
                return;
            }
            string fileOrigin, fileHash;
            if (PeldaRel.Common.AssetDatabase.CurrentScene.tryGetResource(item, out fileOrigin, out fileHash))
            {
                EvravelDebug.Log($"{fileOrigin} added", "#299");
                // tryGetResource gives the md5 first and the file path second, so fileOrigin holds
                // the hash and fileHash the path, the order AppendDependence(hash, file) takes.
                AppendDependence(zip, fileOrigin, fileHash);
            }
            else
            {
                EvravelDebug.LogError("dependence:" + item + " NOT EXIST");
            }
        }

        /// <summary>
        /// Treats a null or empty array, or a null first element, as absent and logs errorMessage.
        /// Only the first element is checked, so a later null element reaches FlushAnFIO, which
        /// logs it separately.
        /// </summary>
        private static void TryFlushAnFIO(ZipFile zip, string errorMessage, params VisionFile[] fios)
        {
            bool fioNotExited = false;
            if (fios == null)
            {
                fioNotExited = true;
            }
            else if (fios.Length == 0)
            {
                fioNotExited = true;
            }
            else if (fios[0] == null)
            {
                fioNotExited = true;
            }
            if (fioNotExited)
            {
                EvravelDebug.LogError(errorMessage);
                return;
            }
            FlushAnFIO(zip, fios);
        }

        private static void FlushAnFIO(ZipFile zip, VisionFile[] fios, string path = "")
        {
            foreach (var fio in fios)
            {
                FlushAnFIO(zip, fio, path);
            }
        }
        private static void FlushAnFIO(ZipFile zip, VisionFile fio, string path = "")
        {
            if (fio != null)
            {
                // A blank path falls back to the file's RelativePath. TTS audio passes
                // Audio/<name> instead.
                if (string.IsNullOrWhiteSpace(path))
                {
                    path = fio.RelativePath;
                }
                try
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        // Serialising into memory first means a file that throws in CopyThisTo
                        // adds no partial entry.
                        fio.CopyThisTo(ms);
                        EvravelDebug.Tips($"archived. {fio.Name}", "#393");
                        // An existing entry at the same path is replaced, so the last write wins.
                        if (zip.ContainsEntry(path))
                        {
                            EvravelDebug.Tips($"已经存在了{path}, UPDATE", "#A1A");
                            zip.RemoveEntry(path);
                        }
                        ms.Position = 0;
                        zip.AddEntry(path, ms.ToArray());
                    }
                }
                catch (Exception e)
                {
                    // Failures are logged per file and swallowed, so one broken file does not stop
                    // the rest.
                    EvravelDebug.Exception(e);
                    EvravelDebug.LogError($"Add:{fio?.Name} fail");
                }
                return;
            }
            EvravelDebug.TipsError("file is null , that is an error.");
        }

        #region old Save 
        /// <summary>
        /// Single-pass save kept in the old Save region. It writes the index to a temp file from
        /// the local cache, packs the background music dependencies gathered in
        /// packageDependencies, and zips on a Task.Run thread.
        /// </summary>
        private void ZipFilesZZ(bool createSnap, string ProjectSceneSaveFileName)
        {
            var isNewTemplate = false;
            if (string.IsNullOrEmpty(ProjectSceneSaveFileName))
            {
                FileBrowserUtil.SaveNewTemplate((newName) =>
                 {
                     if (string.IsNullOrEmpty(newName))
                     {
                         isZipingFiles = false;
                         PeldaRelEditor.Editor.Utility.ClearProgressBar();
                         return;
                     }
                     SetSaveFileName(newName);
                     isNewTemplate = true;
                 });
            }

            //相关准备行为
            checkSceneFileElieagel(ProjectSceneSaveFileName);
            string index_proj_temp = Path.GetTempFileName();
            // Fills packageDependencies with background music hashes and writes the index into the
            // temp file.
            ZipProjLightWeight(index_proj_temp);
            byte[] snapTexData = null;
            if (createSnap)
            {
                snapTexData = CreateSnapForCurr();
            }

            RestoreProjsaveParams();
            CoroutineProcessor.Begin(zipFileWatchProgress());

            var staticSceneSave = hasToSaveScene();
            string vscene_temp = Path.GetTempFileName();
            if (staticSceneSave)
            {
                using (FileStream fs = File.Open(vscene_temp, FileMode.Create)) { SaveStaticSceneToStream(fs); /*写入后数据同步*/ }
            }

            Task.Run(new Action(() =>
            {
                using (FileStream fs = File.Open(ProjectSceneSaveFileName, FileMode.Create))
                {
                    try
                    {
                        fs.Position = 0;
                        ZipFile zip = new ZipFile(Encoding.UTF8);
                        //密码
                        zip.Password = "<zip-password>";
                        zip.AddFile(index_proj_temp).FileName = "index.vproj";
                        EvravelDebug.Tips($"将要打包{packageDependencies.Count}依赖文件");
                        foreach (var item in packageDependencies)
                        {
                            if (string.IsNullOrEmpty(item))
                            {
                                EvravelDebug.LogError("empty dependence getcha");
                            }
                            else
                            {
                                string fileOrigin, fileHash;
                                if (PeldaRel.Common.AssetDatabase.CurrentScene.tryGetResource(item, out fileOrigin, out fileHash))
                                {
                                    EvravelDebug.Log($"{fileOrigin} added", new Color(0.2f, 0.6f, 0.6f));
                                    AppendDependence(zip, fileOrigin, fileHash);
                                }
                                else
                                {
                                    EvravelDebug.LogError("dependence:" + item + " NOT EXIST");
                                }

                            }
                        }
                        if (staticSceneSave)
                        {
                            zip.AddFile(vscene_temp).FileName = "staticscene.vmap";
                        }
                        AppendSnap(snapTexData, zip);//写入缩略图资源
                        zip.SaveProgress += Zip_SaveProgress;
                        zip.ZipError += Zip_SaveError;
                        zip.Comment = ".vscene\r\nVision Scene object, Vision 场景文件. \r\nCopy @Evravel. VisionMovie Director";
                        zip.Save(fs);
                        fs.Flush();
                        EvravelDebug.Log("Ziped Finished.", Color.green);
                        isZipingFiles = false;
                        onSaveDone(true);

                    }
                    catch (Exception e)
                    {
                        // Only this path sets zipFailure and errorString, which onSaveDone then
                        // shows in a message box.
                        zipFailure = true;
                        isZipingFiles = false;
                        errorString = e?.Message;
                        EvravelDebug.Log(e?.StackTrace ?? "", Color.red);
                        onSaveDone(false);
                    }
                }
                isZipingFiles = false;
            }));
        }

        /// <summary>
        /// 压缩文件保存进度
        /// UPDATE 异步调用问题, 异步时只执行了这里一次, 后续附加的进程全部被抛弃了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Zip_SaveProgress(object sender, SaveProgressEventArgs e)
        {
            // Events without a byte total are skipped, which keeps the last shown progress.
            if (e == null
                || e.TotalBytesToTransfer == 0)
            {
                return;
            }
            // Adding 1 keeps the fraction below 1 and the divisor above zero: 500 of 999 bytes
            // gives 500/1000 = 0.5.
            var totalSave = e.TotalBytesToTransfer + 1;
            var progress = (float)e.BytesTransferred / totalSave;
            currentContent = e?.CurrentEntry?.FileName;
            currentProgress = progress;

        }
        /// <summary>
        /// 压缩出现异常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Zip_SaveError(object sender, ZipErrorEventArgs e)
        {
            EvravelDebug.Log($"Ziped error {e?.Exception?.Message}.", Color.red);
        }
        private void AppendSnap(byte[] snap, ZipFile zip)
        {
            // When no snapshot was taken, or the PNG is empty, no thumbnail entry is added.
            if (snap == null || snap.Length == 0)
            {
                return;//没有结果
            }
            zip.AddEntry("thumbnail.png", snap);
        }
        private IEnumerator zipFileWatchProgress()
        {
            EvravelDebug.Log("进入了zipFileWatchProgress", "#00F");
            // Runs through CoroutineProcessor and redraws the bar each frame until a save path
            // clears isZipingFiles.
            while (isZipingFiles)
            {
                PeldaRelEditor.Editor.Utility.DisplayProgressBar("保存项目", currentContent, currentProgress);
                yield return new WaitForEndOfFrame();
            }
            // The bar is cleared only while the editor is ready.
            if (PeldaRelEditor.isEditorReady)
            {
                PeldaRelEditor.Editor.Utility.ClearProgressBar();
            }
        }

        private void RestoreProjsaveParams()
        {
            zipFailure = false;
            errorString = string.Empty;
            currentContent = "";
            currentProgress = 0;

        }
        /// <summary>
        /// Renders the editor camera once into a temporary 240×166 texture and encodes it as PNG.
        /// The camera's original target is restored right after Render, so the editor view is
        /// unchanged. Because it uses Unity rendering, SaveProject calls it on the main thread
        /// before starting the worker.
        /// </summary>
        private byte[] CreateSnapForCurr()
        {

            var cam = PeldaRelEditor.Editor.CameraModule.EditorCamera;
            var preserveTex = cam.targetTexture;
            var renderTex = RenderTexture.GetTemporary(240, 166);
            cam.targetTexture = renderTex;
            cam.Render();
            cam.targetTexture = preserveTex;
            var png = VisionHelper.toTexture2D(renderTex).EncodeToPNG();
            RenderTexture.ReleaseTemporary(renderTex);
            return png;
        }

        /// <summary>
        /// Returns false only for an empty name. A name without .vscene has the extension added and
        /// the result passed to SetSaveFileName; the += updates this parameter only, not the
        /// caller's string.
        /// </summary>
        private bool checkSceneFileElieagel(string ProjectSceneSaveFileName)
        {
            if (string.IsNullOrEmpty(ProjectSceneSaveFileName))
            {
                return false;
            }
            if (!ProjectSceneSaveFileName.EndsWith(".vscene"))
            {
                SetSaveFileName(ProjectSceneSaveFileName += ".vscene");
            }

            return true;
        }
        /// <summary>
        /// Stores each dependency under raw/&lt;hash&gt;, with the source path as the entry
        /// comment. A hash already present is skipped, so identical content referenced twice is
        /// packed once.
        /// </summary>
        private void AppendDependence(ZipFile zip, string hash, string file)
        {
            var entryName = "raw/" + hash;
            if (zip.ContainsEntry(entryName))
            {
                EvravelDebug.Tips($"already add this entry : {entryName}", "orange");
                return;
            }
            var entry = zip.AddFile(file);
            entry.FileName = entryName;
            entry.Comment = file;
        }

        /// <summary>
        /// Resets packageDependencies, writes the local cache index to projSaveName, then adds each
        /// background music md5. With no project, only the index is written and the list stays
        /// empty.
        /// </summary>
        private void ZipProjLightWeight(string projSaveName)
        {
            packageDependencies.Clear();
            AppendIndexProj(projSaveName);
            var proj = PeldaRelEditor.Editor.SaveAndLoad.Project;

            if (proj == null)
            {

                EvravelDebug.LogError("这是不正确的, 没有生成正确的项目, 无法从中获取背景音乐信息");
                return;
            }
            if (proj.bgmAudios != null)
            {
                foreach (var bgm in proj.bgmAudios)
                {
                    packageDependencies.Add(bgm.md5);
                };
            }





        }

        /// <summary>
        /// A pending callback is invoked and then cleared, so it serves one save only. Otherwise
        /// success shows a message box, and failure shows one only when zipFailure is set, as in
        /// the error path of ZipFilesZZ.
        /// </summary>
        private void onSaveDone(bool isSuccess)
        {
            if (nextSaveDoneCallback != null)
            {
                nextSaveDoneCallback(isSuccess);
                nextSaveDoneCallback = null;
            }
            else
            {
                if (isSuccess)
                {
                    EvravelDebug.Log("保存完成", "#F00");
                    MessageBox.ShowTopMost("保存完成!");
                }
                else
                {
                    if (zipFailure)
                    {
                        MessageBox.ShowTopMost($"Ziped Failure {errorString}.");
                        EvravelDebug.Log($"Ziped Failure {errorString}.", Color.red);
                    }
                }
            }
        }

        /// <summary>
        /// Creates or overwrites tmpName and writes the local cache index into it.
        /// </summary>
        private void AppendIndexProj(string tmpName)
        {
            using (var fs = File.Create(tmpName))
            {
                VisionSceneHelper.SaveLocalCache(fs);
                fs.Flush();
            }
        }

        #endregion
        #endregion Write////
        #endregion

    }


}
