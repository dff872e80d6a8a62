/*
 * Loads the working cache folder into the editor's project tree and saves the project, with the
 * current save path held in a static field shared by every instance. On Start, files at the cache
 * root become VisionFiles through the "on_Create" factory, and files under each subfolder through
 * the "on_SubFolderMet" factory. Each file is placed into a matching VisionFolder. The other
 * editor modules then restore their content while a coroutine waits for them in turn, and finally
 * the player seeks to zero. Saving goes through SaveProjectUtil, with the file browser asking for
 * a path first when none is usable. CreateSchematic gathers every module's files and their
 * dependencies into the structure describing what a save holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Assets.Core.PeldaRel.Module.SaveAndLoad;
using UnityEngine;
using Vision.MovieDirector;
using PeldaRel.Common;
using PeldaRel.FIleBrowser;
using PeldaRel.Module.Core;
using PeldaRel.SaveAndLoad;
using PeldaRel.UI;
using static PeldaRelEditor;

namespace PeldaRel
{
    public class SLModule : EditorModule
    {
        /// <summary>
        /// Root-folder files whose names start with this prefix are skipped by shouldSkipFile; the
        /// match is case-sensitive.
        /// </summary>
        const string NONE_NAME_PREFIX = "__empty_cache";
        /// <summary>
        /// Keys under which Init registers the two file factories; GetFactory in the two loading
        /// passes must use the same strings.
        /// </summary>
        const string onCreate = "on_Create";
        const string onSubFolder = "on_SubFolderMet";

        /// <summary>
        /// Static, so every SLModule and the static SetSaveFileName share one path; null or empty
        /// means the project has no save name yet.
        /// </summary>
        static string lastSaveName;

        /// <summary>
        /// 导演椅文件, 导演椅文件用来纪录动画信息
        /// </summary>
        public MovieDirectorProject Project;
        internal bool IsChanged;
        /// <summary>
        /// When true, the load coroutine ends with a completion message box; nothing in this class
        /// sets it.
        /// </summary>
        public bool IsLoaded=false;

        /// <summary>
        /// 文件处理器 , 可以获取该目录下的0级和子级文件进行处理.
        /// </summary>
        FileHandleFactoryUtil FileHandlerUtil;

        /// <summary>
        /// The saver and the factories are created here, so both exist before Start loads files or
        /// any save is requested.
        /// </summary>
        public SLModule()
        {
            projectSaver = new SaveProjectUtil();
            Init();
        }
        public override void Start()
        {
            // Loading runs first and an empty project is created only if none has been assigned,
            // so a project set earlier through OnLoadProject is kept.
            LoadFilesFromDirectory();

            if (Project == null)
            {
                Project = new MovieDirectorProject();
            }
        }

        internal void OnLoadProject(SaveAndLoad.MovieDirectorProjectJsonFile file)
        {

            if (Project == null)
            {
                Project = new MovieDirectorProject();
            }

            // The project from the file replaces whatever was held before.
            Project = file.GetProject();

            string version = Project.EditorVersion;
            // A project recorded with a different editor version is still loaded; the mismatch is
            // only logged.
            if (!string.Equals(
                BuildInfo.GetVersionInfo(), version))
            {
                EvravelDebug.LogError("编辑器版本为:'" + version + "', 与当前版本不同, 可能需要做数据升级");
            }

            // The player's capture limit follows the loaded project's config; SetProjectLength
            // later changes only the config.
            Player.CaptureMaxLength = Project.Config.maxCaptureLength;
        }

        public bool NeedsToSaveContent()
        {
            return isNewToTheSaveFile();
        }

        public bool isNewToTheSaveFile()
        {
            // True when there is no save name, when the named file is gone from disk, or otherwise
            // when the editor history has something to undo; for example, an existing saved file
            // with an empty undo stack gives false.
            return

                string.IsNullOrEmpty(lastSaveName) ? true :

                !File.Exists(lastSaveName) ? true :

                Editor.History.CanUndo;

        }

        public string GetSaveName()
        {
            // An unnamed project gets a fixed default title; otherwise only the file stem is
            // returned, so "projects/demo.vproj" gives "demo".
            return
                string.IsNullOrEmpty(lastSaveName) ? "未命名-星图3D工程" :
                Path.GetFileNameWithoutExtension(lastSaveName);
        }

        public string GetSavePath()
        {
            return lastSaveName;
        }

        public void SetSaveName(string file)
        {
            SetSaveFileName(file);
        }

        public static void SetSaveFileName(string file)
        {
            lastSaveName = file;
        }



        public void OnCreateNewProejct(MovieDirectorProjectJsonFile file)
        {
            EvravelDebug.TODO("新的项目已经加载完成了 , 检查一些收尾的工作.");

        }

        /// <summary>
        /// Always asks for a new path, even when the current file exists, and on confirmation
        /// switches the module's save path to it before saving.
        /// </summary>
        internal void SaveAsNew()
        {
            // As in Save: a cancelled save-then's one-shot callback is not this save's.
            projectSaver.nextSaveDoneCallback = null;
            FileBrowserUtil.SaveNewTemplate((string newName) =>
            {
                //如果文件名非空,则保存文件
                if (!string.IsNullOrEmpty(newName))
                {
                    // The path is stored before saving so later Save calls write to the new file
                    // without asking again.
                    SetSaveFileName(newName);
                    projectSaver.Save(lastSaveName);

                    // The thumbnail is named after the file stem, matching the name the
                    // recent-projects record uses.
                    SaveSceneViewAsThumbnail(Path.GetFileNameWithoutExtension(newName));
                    AddToRecentProjects(lastSaveName);
                }
                //否则提示用户保存被取消啦.
                else
                {
                    GlobalCanvas.Message("用户取消了保存操作", MessageType.Log);
                }
            });
        }

        internal void Save()
        {
            // The in-app browser's cancel gives no answer, so a save-then whose browser was
            // cancelled still holds the one-shot callback; this save is not its save.
            projectSaver.nextSaveDoneCallback = null;
            //如果保存的文件还不存在 , 弹出保存文件窗口等待用户选择保存到哪个文件
            if (!File.Exists(lastSaveName))
            {
                FileBrowserUtil.SaveNewTemplate(
                    (string newSaveName) =>
                    {
                        // 如果用户取消保存这次保存作废. 
                        if (string.IsNullOrEmpty(newSaveName))
                        {
                            GlobalCanvas.Message("用户取消了保存操作", MessageType.Log);
                        }
                        // 用户的选择决定了保存在哪里, 保存操作继续
                        else
                        {
                            // Assigning here has the same effect as SetSaveFileName; later saves
                            // reuse this path.
                            lastSaveName = newSaveName;
                            projectSaver.Save(lastSaveName);
                            SaveSceneViewAsThumbnail(Path.GetFileNameWithoutExtension(lastSaveName));
                            AddToRecentProjects(lastSaveName);
                        }

                    }
                    );
            }
            else
            {
                // The file already exists, so it is overwritten in place without showing the
                // browser.
                projectSaver.Save(lastSaveName);
                SaveSceneViewAsThumbnail(Path.GetFileNameWithoutExtension(lastSaveName));
                AddToRecentProjects(lastSaveName);
            }
        }

        /// <summary>
        /// The saved project goes to the home page's recent projects (one record per name, as the
        /// home page keeps them), with the scene view's capture as its thumbnail.
        /// </summary>
        static void AddToRecentProjects(string file)
        {
            var name = Path.GetFileNameWithoutExtension(file);
            // Records live in Temp/History, one JSON per project name; the folder is ensured
            // before writing.
            var history = Path.Combine(Storage.Temp, "History");
            Storage.EnsureFolder(history);
            var record = new UI.Home.RecentProjectData
            {
                Name = name,
                WriteTime = DateTime.Now,
                Commercial = "N",
                ThumbnailFilePath = Path.Combine(Storage.Temp, "Thumbnail", Storage.EnsureExtension(name, "jpg")),
                ProjectFilePath = file
            };
            // WriteAllText replaces any earlier record with the same name, which is how one record
            // per name is kept.
            File.WriteAllText(Path.Combine(history, name + ".json"), LitJson.JsonMapper.ToJson(record));
        }

        private void SaveSceneViewAsThumbnail(string name)
        {
            // EnsureExtension makes the capture name end in .jpg before it is passed to the scene
            // view panel.
            name = Storage.EnsureExtension(name, "jpg");
            (Editor.UI.mainPanel as EditorUI.SceneViewPanel).CaptureSceneView(name);
        }

        /// <summary>
        /// Runs afterSave only when the saver reports success; on failure it shows a message box
        /// instead. A one-shot callback on the saver sets two captured flags. A coroutine wait
        /// watches isCallback and runs the continuation once it turns true. Unlike Save, this path
        /// takes no thumbnail and writes no recent-projects record.
        /// </summary>
        internal void SaveThen(Action afterSave)
        {
            bool isCallback=false;
            bool isSuccess=false;
            Action after=()=>
            {
                if(isSuccess) 
                    afterSave.Invoke();
                else
                {
                    GlobalCanvas.MessageBox("保存工程失败");
                }
                    
                // Clearing the one-shot callback after use keeps a later plain save from reporting
                // into this finished wait.
                projectSaver.nextSaveDoneCallback=null;
            };
            CoroutineProcessor.Wait(()=>
            {   
                return isCallback;
            },after);

            // Set before any save starts, so the result is captured whether the saver reports
            // immediately or later.
            projectSaver.nextSaveDoneCallback=(bool success)=>
            {
                isCallback=true;
                isSuccess=success;
            };

            // Only an empty or blank name opens the browser here; a set path whose file no longer
            // exists is saved to directly, unlike Save, which checks File.Exists.
            if (
                string.IsNullOrWhiteSpace(lastSaveName)
                )
            {
                FileBrowserUtil.SaveNewTemplate(BrowsingAndSave);
            }
            else
            {
                projectSaver.Save(lastSaveName);
            }
        }

        private SaveProjectUtil projectSaver;

        /// <summary>
        /// Browser answer for SaveThen: a chosen path becomes the save path and is saved. A cancel
        /// reports failure through the pending callback, so SaveThen's wait ends with its failure
        /// message.
        /// </summary>
        private void BrowsingAndSave(string newSaveName)
        {
            // 如果用户取消保存这次保存作废. 
            if (!string.IsNullOrEmpty(newSaveName))
            {
                lastSaveName = newSaveName;
                projectSaver.Save(lastSaveName);

            }
            else
            {
                GlobalCanvas.Message("用户取消了保存操作", MessageType.Log);
                // Null-conditional, so a cancel with no SaveThen pending only shows the log
                // message.
                projectSaver.nextSaveDoneCallback?.Invoke(false);
            }
        }


        private void OnSaveProgressFinish(bool successSave)
        {

        }

        #region 初始化与数据加载
        /// <summary>
        /// Both factories must be registered before LoadFilesFromDirectory asks for them by key.
        /// </summary>
        void Init()
        {
            FileHandlerUtil = new FileHandleFactoryUtil();
            //处理根目录下的主文件的文件工厂
            FileHandlerUtil.RegisterFactory(onCreate, new FileHandleFactoryDefault());
            //处理子文件夹的文件工厂
            FileHandlerUtil.RegisterFactory(onSubFolder, new FileHandleFactorySubFolders());


        }

        /// <summary>
        /// Seconds go into the project config only; with no project the call does nothing.
        /// </summary>
        internal void SetProjectLength(int secs)
        {
            if (Project != null)
            {
                Project.Config.maxCaptureLength = secs;
            }
        }

        /// <summary>
        /// The root folder is cleared first so a reload does not keep entries from the previous
        /// load. Top-level files are processed before subfolders, and the module restores run after
        /// both.
        /// </summary>
        void LoadFilesFromDirectory()
        {
            VisionFolder Root = GlobalCacheMgr.cache.Root;
            Root.ClearFolder();
            ProcessRootFolderFiles(Root);
            ProcessSubfolders(Root);
            AfterProcessFolders(Root);
        }

        private void AfterProcessFolders(VisionFolder root)
        {

            // These module calls start restoring from the loaded folder tree;
            // WaitProjectLoadFinished then waits for their results.
            Editor.SceneRoot.BeinLoadMarkAsToLoadObjects();
            Editor.CameraModule.ReloadCameras();
            Editor.RoleCenter.RestoreRoles();
            Editor.CanvasModule.RestoreCanvas();
            CoroutineProcessor.Begin(WaitProjectLoadFinished(), "等待场初始化完成.");
        }

        /// <summary>
        /// Waits for the scene, TTS, audio, 3D objects and roles strictly in that order, then seeks
        /// player and camera to zero and notifies the mode manager last.
        /// </summary>
        IEnumerator WaitProjectLoadFinished()
        {
            yield return Editor.SceneRoot.WaitSceneloaded();
            EvravelDebug.Log("场景节点实例化结束", "#259");
            yield return Editor.TTSModule.WaitTTSLoadFinished();
            EvravelDebug.Log("TTS实例化结束", "#259");
            yield return Editor.AudioModule.WaitAudioFileLoadFinished();
            EvravelDebug.Log("AUDIO实例化结束", "#259");

            yield return Editor.SceneRoot.WaitObjectsLoadFinished();
            EvravelDebug.Log("3D对象加载结束", "#259");

            yield return Editor.RoleCenter.WaitRolesLoadFinished();
            EvravelDebug.Log("角色加载结束", "#259");

            // One more frame passes before the final notifications.
            yield return null;

            if(IsLoaded)
            {
            GlobalCanvas.MessageBox("场景加载完毕.");
            }

            Player.Seek(0);
            Editor.CameraModule.FlashTo(0);
            SoftwareModeMgr.Instance.OnProjectLoaded();
        }

        /// <summary>
        /// Handles only files directly in the root folder; GetFiles here does not recurse. A
        /// handler is chosen by full path, and files without a handler are ignored. A throwing
        /// handler is reported and the file skipped. A null result is flagged unless the file name
        /// starts with "static", ignoring case. Files already in Root are not added twice.
        /// </summary>
        void ProcessRootFolderFiles(Vision.MovieDirector.VisionFolder Root)
        {
            string path = Root.Path;
            //出去已经有的文件
            IFileHandleFactory factory_new = FileHandlerUtil.GetFactory(onCreate);

            //处理该文件加上的新文件.
            DirectoryInfo info = new DirectoryInfo(path);
            FileInfo[] files = info.GetFiles();
            // The extra 1 drops the separator after the root path, so relative names do not start
            // with one.
            int removeDestLength = info.FullName.Length + 1/*来掉最前面的 '\' */;

            EvravelDebug.Tips("success load files from extred cache , pls load them after editor init finished . ");
            foreach (FileInfo file in files)
            {
                EvravelDebug.Tips("Processing: " + file?.Name, "#f09");

                //进行处理后的相对路径
                string relativeName = file.FullName.Substring(removeDestLength);

                // Project files are handled elsewhere, so they are never given to a factory here.
                if (file.Name.EndsWith(".vproj")) //工程文件 , (注. * .vproj 文件被单独处理 .)
                    continue;

                if (shouldSkipFile(file)) continue;

                var fileHandler = factory_new.GetHandler(file.FullName);

                if (fileHandler != null)
                {
                    VisionFile visionFile = null;
                    try
                    {
                        visionFile = fileHandler.Generate(file.FullName);
                    }
                    catch (Exception ex)
                    {
                        Program.HandleException(ex);

                        EvravelDebug.LogError("生成:" + file.Name);
                    }
                    if (visionFile == null)
                    {
                        if (!file.Name.ToLower().StartsWith("static"))
                            EvravelDebug.TipsError("处理器处理了, 但是没有返回实质性的内容 , 这可能是个错误 " + file.Name + " , " + fileHandler.GetType().FullName + " ");
                    }
                    else
                    {
                        if (!(Root.Contains(visionFile)))
                        {
                            Root.Add(visionFile);
                        }
                    }

                }

            }
        }

        /// <summary>
        /// A file is skipped if it appears in WorkCache's ignore list, starts with the empty-cache
        /// prefix, starts with "thumb" in any case, or ends with ".tmp". For example,
        /// "Thumb_01.jpg" is skipped, while only exact-case ".tmp" matches that last rule.
        /// </summary>
        private bool shouldSkipFile(FileInfo file)
        {
            // 忽略 TTS
            if (WorkCache.IgnoreFileHandlerFiles != null)
            {
                if (WorkCache.IgnoreFileHandlerFiles.Contains(file.Name))
                    return true;
            }

            // 忽略一些文件前缀
            if (file.Name.StartsWith(NONE_NAME_PREFIX))
                return true;

            if (file.Name.ToLower().StartsWith("thumb"))
                return true;

            if (file.Name.EndsWith(".tmp"))
                return true;

            return false;
        }

        /// <summary>
        /// Walks each direct subfolder, collecting files at every depth below it. The handler is
        /// chosen by that subfolder's name and the file name. The path relative to the root places
        /// the result. For example, root/roles/a/b.x is asked of the handler as ("roles", "b.x")
        /// and is stored under root/roles/a.
        /// </summary>
        void ProcessSubfolders(Vision.MovieDirector.VisionFolder root)
        {
            string path = root.Path;
            IFileHandleFactory factory_old = FileHandlerUtil.GetFactory(onSubFolder);

            //处理子目录带来的新文件
            DirectoryInfo info = new DirectoryInfo(path);
            int removeDestLength = info.FullName.Length + 1/*来掉最前面的 '\' */;
            DirectoryInfo[] subDirectories = info.GetDirectories();

            //为了实现层级处理的文件加载机制,所以 此处要采用二级遍历.
            //先遍历子目录
            foreach (DirectoryInfo subFolder in subDirectories)
            {
                //再在子目录里边获取子目录.
                FileInfo[] files = subFolder.GetFiles("*", SearchOption.AllDirectories);

                //保存下这个可用的文件夹路径
                string folderName = subFolder.FullName.Substring(removeDestLength);

                //处理文件.
                foreach (var file in files)
                {
                    string path0 = file.Name;

                    //进行处理后的相对路径
                    string relativeName = file.FullName.Substring(removeDestLength);

                    var fileSrteamHandler = factory_old.GetHandler(folderName, path0);
                    if (fileSrteamHandler != null)
                    {
                        var vf = fileSrteamHandler.Generate(file.FullName);

                        //生成文件名
                        if (vf != null)
                        {
                            // Each generated file is renamed to its bare disk file name, dropping
                            // any name the handler gave.
                            vf.Name = file.Name;
                        }

                        onVisionFileWasCreated(relativeName, vf, root);
                    }
                }
            }
        }

        /// <summary>
        /// Null results are ignored; otherwise the file goes into the folder its relative path
        /// names, unless it is already there.
        /// </summary>
        void onVisionFileWasCreated(string relativeName, VisionFile vf, VisionFolder root)
        {
            if (vf != null)
            {
                VisionFolder folder = AnalyzeFolder(relativeName, root);
                if (!(folder.Contains(vf)))
                    folder.Add(vf);

                EvravelDebug.TipsWarning("创建了一个VisionFile,理应对其处理一下");
            }
        }

        /// <summary>
        /// Walks or creates one folder per segment except the last, which is the file name. For
        /// example, "roles\a\b.x" ends at root/roles/a; a name without a separator resolves to root.
        /// </summary>
        VisionFolder AnalyzeFolder(string path, VisionFolder root)
        {
            string[] split = path.Split('\\', '/');
            int length = split.Length - 1;
            VisionFolder lastFolder = root;
            for (int i = 0; i < length; i++)
            {
                var folderName = split[i];

                //search self , and create one if not found
                Predicate<VisionFolder> pred = x => string.Equals(x.Name, folderName);
                // Matches an existing child by exact, case-sensitive Name; CreateOrFind is reached
                // only when that search finds nothing.
                VisionFolder folder = lastFolder.Find(pred);
                if (folder == null)
                {
                    folder = VisionFolder.CreateOrFind(lastFolder, folderName);
                }

                lastFolder = folder;
            }

            return lastFolder;
        }
        #endregion

        #region 获取工程结构

        /// <summary>
        /// The project JSON comes first in files, followed by camera, subtitle, role, audio,
        /// particle, 3D object and canvas files. Files from every module that provides its own save
        /// list come last. TTS audio is kept in a separate array but still feeds the dependency
        /// list. Dependencies are appended in the same order with no removal of repeats.
        /// </summary>
        internal SaveSchematic CreateSchematic()
        {
            var files = new List<VisionFile>();
            files.Add(SaveAndLoad.MovieDirectorProjectJsonFile.Temp(Project));
            files.Add(Editor.CameraModule.DestnateFile);
            files.Add(Editor.Subtitles.MainFile);
            files.AddRange(Editor.RoleCenter.CollectRoleFiles());
            files.AddRange(Editor.AudioModule.CollectAudioFiles());

            List<VisionFile> ttsAudioFiles = new List<VisionFile>(Editor.TTSModule.CollectTTSFiles());

            files.AddRange(Editor.FxModule.CollectParticles());
            files.AddRange(Editor.SceneRoot.Collect3DObjects());


            files.AddRange(Editor.CanvasModule.CollectCanvas());

            // A provider that returns null or throws contributes nothing and is logged by module
            // name; the others still add their files.
            Editor.TravelModels((m) =>
            {
                var saver = m as IVisionFilesProvider;

                if (saver != null)
                {
                    try
                    {
                        var toSave = saver.GetFilesToSave();

                        if (toSave != null)
                        {
                            files.AddRange(toSave);
                            return;
                        }
                    }
                    catch (Exception e)
                    {
                        Program.HandleException(e);
                    }


                    EvravelDebug.LogError("获取存储器失败:" + m.ModuleName);
                }
            });

            PostProcessingMgr mgr;
            // If no post-processing module is found, mgr stays null and Filters is null; the array
            // overload of append_to_dependence then adds nothing.
            Editor.TryGetEditorModule(out mgr);

            SaveSchematic schematic = new SaveSchematic()
            {
                files = files.ToArray(),
                Scene = new VisionScene { contentType = 1, desc = "peldarel0000" },
                TTSAudios = ttsAudioFiles.ToArray(),
                Levelart = Editor.SceneRoot.GetConfigedSceneFile(),
                StaticScene = Editor.SceneRoot.GetStaticSceneFile(),
                Skybox = Editor.SkyboxModule.GetSkyboxConfig(),
                SrtSetting = Editor.Subtitles.GetSubtitleSettings(),
                Filters = mgr?.GetFilterList()
            };

            List<string> depends = new List<string>();

            foreach (var file in files)
            {
                append_to_dependence(depends, file);
            }
            foreach (var ttsfile in ttsAudioFiles)
            {
                append_to_dependence(depends, ttsfile);
            }

            // The single-file overload logs a warning for a null scene, skybox or subtitle entry
            // and skips it.
            append_to_dependence(depends, schematic.Levelart);
            append_to_dependence(depends, schematic.StaticScene);
            append_to_dependence(depends, schematic.Skybox);
            append_to_dependence(depends, schematic.SrtSetting);
            append_to_dependence(depends, schematic.Filters);

            schematic.Dependence = depends.ToArray();
            return schematic;
        }

        private static void append_to_dependence(List<string> dependencies, VisionFile[] files)
        {
            if (files != null)
            {
                foreach(var file in files)
                {
                    append_to_dependence(dependencies,file);
                }
            }
        }
        /// <summary>
        /// A null file, or one listing no dependencies, adds nothing to the list and logs a
        /// warning.
        /// </summary>
        private static void append_to_dependence(List<string> dependencies, VisionFile file)
        {
            if (file == null)
            {
                EvravelDebug.TipsWarning("文件为空, 不能获取到文件所依赖的内容");
                return;
            }

            var list = file.ListDependence();
            if(list!=null && list.Count>0)
                dependencies.AddRange(list);
            else
                EvravelDebug.TipsWarning(file.Name + " 没有返回任何依赖");
        }
        #endregion
    }
}
