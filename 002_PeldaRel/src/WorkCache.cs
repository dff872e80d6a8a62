/*
 * Keeps an in-memory tree of VisionFile objects that mirrors a cache directory on disk, and loads,
 * looks up, adds and saves those files. Create prepares the directory, optionally wiping it, and
 * builds the root folder. LoadFilesFromDirectory then rebuilds the tree, using handler factories
 * from FileHandlerUtil to turn files on disk into VisionFile objects and placing each one under
 * folders that match its relative path. Lookups search the tree by type or by name and can create
 * and read a missing file. Saving either runs synchronously through Root.SaveRecursize or drains a
 * queue of files on a background task, with progress reported through SaveWorkCacheAsync.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CalraRio.FIO;
using Vision.MovieDirector;
using System.Threading;
using PeldaRel.UI;

/// <summary>
/// Both constructors are private, so instances come only from Create, which makes sure the
/// directory exists before the root folder is built over it.
/// </summary>
public class WorkCache : Ifio
{
    public VisionFolder Root { get; private set; }
    /// <summary>
    /// Factory key used for files directly in the root directory. onSubFolder is the key for files
    /// under subdirectories.
    /// </summary>
    private const string onCreate = "on_Create";
    private const string onSubFolder = "on_SubFolderMet";
    public FileHandleFactoryUtil FileHandlerUtil { get; }
    /// <summary>
    /// Root-level file names are lowercased before they are checked against this list, so entries
    /// must be written in lowercase to match.
    /// </summary>
    public static List<string> IgnoreFileHandlerFiles = new List<string>()
    {
        "srt.setting"
    };

    private WorkCache() { }

    private WorkCache(string dir)
    {
        Root = VisionFolder.CreateRoot(dir);
        FileHandlerUtil = new FileHandleFactoryUtil();
    }

    /// <summary>
    /// Errors are shown to the user in a message box instead of being rethrown, so callers cannot
    /// tell whether the save succeeded.
    /// </summary>
    public void Save()
    {
        try
        {
            ClearFolders();
            Root.SaveRecursize();
        }
        catch (Exception e)
        {
            GlobalCanvas.MessageBox("Error Saveing Files:" + e.Message);
        }
    }

    void ClearFolders()
    {
        // Builds two sorted path lists: every file on disk under Root.Path, searched recursively,
        // and the paths of the files held in the tree.
        List<string> allPath = new List<string>(Directory.GetFiles(Root.Path, "*", SearchOption.AllDirectories));
        allPath.Sort();
        var fio = Root.GetFiles(false);
        List<string> allFIOPath = new List<string>();
        foreach (var f in fio)
        {
            allFIOPath.Add(f.Path);
        }
        allFIOPath.Sort();


    }

    //用户从当前的缓冲区里移除了该文件，需要调用此方法
    internal void Delete(VisionFile file)
    {
        // The Contains check makes removing a file that is not in the tree a no-op. Add below uses
        // the same check to avoid adding a file twice.
        if(Root.Contains(file))
        {
            Root.Remove(file);
        }
    }

    //用户将某个素材增加到了缓冲区中，需要调用此方法
    internal void Add(VisionFile file)
    {
        if(!Root.Contains(file))
        {
            Root.Add(file);
        }
    }

    /// <summary>
    /// Root.SaveRecursizeAsync fills the queue with the files to write. The returned object is
    /// already running, and callers poll its Progress and finished.
    /// </summary>
    public fioAsyncResult SaveAsync()
    {
        Queue<VisionFile> jobs = Root.SaveRecursizeAsync(new Queue<VisionFile>());
        var result = new SaveWorkCacheAsync(jobs);
        SaveWorkCacheAsync.Start(result);
        return result;
    }

    public T GetFirst<T>() where T : VisionFile , new()
    {
        // Returns the first file in the tree that is a T, or null. The new() constraint is not
        // needed for the search itself.
        var finded = Root.Find((VisionFile ff) =>
        {
            return ff is T;
        });

        if(finded != null)
        {
            return finded as T;
        }

        return null;
    }

    public bool RemoveFirst<T>() where T : VisionFile, new()
    {
        var finded = Root.Find((VisionFile ff) =>
        {
            return ff is T;
        });

        if (finded != null)
        {
            Root.Remove(finded);
            return true;
        }
        return false;
    }

    public T GetOrCreate<T>() where T : VisionFile, new()
    {
        // Looks for an existing T first. Only when none is found is a new one created, loaded or
        // written, and then added to the tree.
        var finded = Root.Find((VisionFile ff) =>
        {
            return ff is T;
        });

        if (finded != null)
        {
            return finded as T;
        }

        var t = new T();
        // Parent is set to Root before Path is read and before the file is added to the tree.
        t.parent = this.Root;
        var targetFile = t.Path;

        // An existing file on disk is read into the new instance. Otherwise Flush(null) writes the
        // fresh instance out, so the file exists afterwards.
        if (File.Exists(targetFile))
        {
            t.ReadFile(targetFile);
        }
        else
        {
            t.Flush(null);
        }
       
        Root.Add(t);
        return t;
    }

    /// <summary>
    /// filename = c:/xxx/vision/cache/MusicList.json
    /// </summary>
    public T GetOrCreate<T>(string filename) where T : VisionFile, new()
    {

        // Matches on name only, not on type. If the matched file is not a T, the "as T" cast below
        // returns null.
        var finded = Root.Find((VisionFile ff) =>
        {
            if (string.IsNullOrEmpty(ff.Name))
                return false;

            var justName = System.IO.Path.GetFileNameWithoutExtension(filename);

            // For example, filename "c:/x/MusicList.json" gives justName "MusicList", so a file
            // named either "c:/x/MusicList.json" or "MusicList" matches. Files with a null or
            // empty Name never match.
            return ff.Name.Equals(filename) || ff.Name.Equals(justName);

        });

        if (finded != null)
        {
            return finded as T;
        }

        var t = new T();
        t.parent = this.Root;
        t.Name = filename ;
        // Unlike the parameterless overload, there is no File.Exists check here. ReadFile is
        // called on the given name whether or not the file exists.
        t.ReadFile(filename);
        Root.Add(t);
        return t;
    }

    public static WorkCache Create(string path, bool cleanPath = true)
    {
        // A plain file at the path blocks creation. The user is told, and null is returned, so
        // callers must check for null.
        if (File.Exists(path))
        {
            GlobalCanvas.MessageBox("该路径是个文件, 不能创建工作区");
            return null;
        }
        // With cleanPath, which is the default, any existing workspace directory is deleted with
        // all its contents before being recreated. Pass false to keep the contents.
        if (cleanPath && Directory.Exists(path))
        {
            EvravelDebug.LogError("清理工作区");
            Directory.Delete(path, true);
            // Short pause between the recursive delete and recreating the directory on the next
            // line.
            Thread.Sleep(20);
        }

        Directory.CreateDirectory(path);
        return new WorkCache(path);
    }

    /// <summary>
    /// Empties the tree first, then adds the root-level files, then the files in subfolders, so
    /// reloading does not stack duplicates onto the old contents.
    /// </summary>
    internal void LoadFilesFromDirectory()
    {
        Root.ClearFolder();
        ProcessRootFolderFiles();
        ProcessSubfolders();
    }

    private void ProcessSubfolders()
    {
        var dir = Root.Path;
        var factory = this.FileHandlerUtil.GetFactory(onSubFolder);
        //访问子文件夹
        DirectoryInfo info = new DirectoryInfo(dir);
        DirectoryInfo[] subDirs = info.GetDirectories();
        // For example, root "C:\cache" has length 8, so baseIndex is 9 and skips the separator.
        // The file "C:\cache\music\a\b.mp3" then gives relativeName "music\a\b.mp3", and the
        // subdirectory gives folderName "music".
        var baseIndex = info.FullName.Length + 1;//取出来的数据不带"\\" 因此baseDir 应该比rootdir长一个字符数
        foreach (var subdir in subDirs)//遍历子文件夹
        {
            var subfiles = subdir.GetFiles("*", SearchOption.AllDirectories);
            var folderName = subdir.FullName.Substring(baseIndex);
            foreach (var f in subfiles)
            {
                var filename = f.Name;
                var relativeName = f.FullName.Substring(baseIndex);
                // The handler is chosen by the top-level subfolder name and the bare file name.
                // Files with no matching handler are skipped.
                var handler = factory.GetHandler(folderName, filename);
                if (handler == null)
                    continue;
                var vf = handler.Generate(f.FullName);
                if(vf != null)
                {
                    // The generated file's Name is set to the bare file name, while relativeName,
                    // which still includes the folders, decides where it goes in the tree.
                    vf.Name = f.Name;
                }
                onVisionFileWasCreated(relativeName, vf);
            }
        }
    }

    //创建了一个Vision文件
    private void onVisionFileWasCreated(string relativeName, VisionFile vf)
    {
        // A handler may return null, and such files are dropped here. The Contains check keeps a
        // file from being added to the same folder twice.
        if (vf == null)
            return;

        var folder = AnalyzeFolder(relativeName);
        if (!folder.Contains(vf))
        {
            folder.Add(vf);
        }
    }

    //根据相对路径, 分析并找到此目录对应的对象
    VisionFolder AnalyzeFolder(string path)
    {
        // The last part is the file name and is not walked, which is why the loop stops one short
        // of the length.
        var pathParts = path.Split('\\', '/');
        var index = pathParts.Length - 1;

        var folder = Root;
        for(int i = 0; i < index ;i ++)
        {
            var folderName = pathParts[i];
            // Looks among the current folder's children for a VisionFolder whose name matches
            // exactly, with case counting.
            var findIt = folder.Find((VisionFolder f) =>
            {
                return string.Equals(f.Name, folderName);
            });

            if(findIt == null)
            {
                // A missing level is created through VisionFolder.CreateOrFind, so walking
                // "music\a\b.mp3" ends in folder "a" under "music" even if neither existed yet.
                findIt = VisionFolder.CreateOrFind(folder, folderName);
            }

            folder = findIt;
        }

        return folder;
    }


    private void ProcessRootFolderFiles()
    {
        var dir = Root.Path;
        var factory = this.FileHandlerUtil.GetFactory(onCreate);
        DirectoryInfo rootInfo = new DirectoryInfo(dir);
        FileInfo[] rootfiles = rootInfo.GetFiles();
        var rootIndex = rootInfo.FullName.Length + 1;//取出来的数据不带"\\" 因此baseDir 应该比rootdir长一个字符数
        foreach (var f in rootfiles)
        {
            var filename = f.FullName.Substring(rootIndex);

            #region 跳过特殊文件
            // Files ending in .vproj are skipped before any handler lookup. The check is
            // case-sensitive.
            if (f.Name.EndsWith(".vproj"))
                continue;

            if (IgnoreFileHandlerFiles.Contains(System.IO.Path.GetFileName(f.FullName).ToLower()))
            {
                continue;//应该暂时忽略的文件
            }

            #endregion


            // At the root level the handler is chosen from the full path, whereas subfolder files
            // use the folder name and file name.
            var handler = factory.GetHandler(f.FullName);
            if (handler == null)
                continue; //没有找到合适的处理方式, 那就忽略它
            var vf = handler.Generate(f.FullName);
            if(vf == null)
            {
                EvravelDebug.Log("Cannot load " + f.Name + " , " + handler.GetType().FullName);
                continue;
            }
            // Files added here keep whatever Name the handler gave them. Only subfolder files get
            // their Name overwritten.
            if (!Root.Contains(vf))
            {
                Root.Add(vf);
            }
            EvravelDebug.LogError("新增了文件,应该做上对应的处理");
        }

    }

    /// <summary>
    /// Tracks one background flush of a queue of files. The handled count, the finished flag and
    /// the error fields are written from the worker task and read by whoever polls this object.
    /// </summary>
    public class SaveWorkCacheAsync : fioAsyncResult
    {
        public float Progress
        {
            get
            {
                // For example, 3 of 12 files flushed gives 0.25. With no queue, or an empty one,
                // progress stays 0.
                if(m_Jobs != null && total > 0)
                {
                    return this.handled * 1.0f / total;
                }
                return 0;
            }
        }

        private Queue<VisionFile> m_Jobs;
        private int handled;
        private int total;

        public SaveWorkCacheAsync(Queue<VisionFile> jobs)
        {
            this.m_Jobs = jobs;
            handled = 0;
            // total is fixed when the object is created, so files added to the queue later are not
            // counted in Progress.
            total = jobs != null ? jobs.Count : 0;
        }

        private void start()
        {
            // The loop runs on a thread-pool task, so start returns at once, and the caller learns
            // the outcome only through finished and hasError.
            System.Threading.Tasks.Task.Run(() =>
            {
                this.handled = 0;
                try
                {
                    if (m_Jobs != null)
                    {
                        while (m_Jobs.Count > 0)
                        {
                            var vf = m_Jobs.Dequeue();
                            // The result object is passed to Flush, so each file can report
                            // through it.
                            vf.Flush(this);
                            handled++;
                        }
                    }
                }
                catch(Exception exception)
                {
                    // On the first exception the loop stops and the remaining files stay in the
                    // queue. message carries the full exception text and message_type is -1.
                    this.message_type = -1;
                    finished = true;
                    hasError = true;
                    this.message = exception.ToString();
                    return;
                }

                // On success message is "success" and message_type is 0.
                this.message = "success";
                this.message_type = 0;
                finished = true;
                hasError = false;
            });
        }

        public static void Start(SaveWorkCacheAsync obj)
        {
            obj.start();
        }

        #region Imp for fioAsyncResult
        public string message { get; set; }
        public int message_type { get; set; }
        public bool finished { get; set; }
        public bool hasError { get; set; }

        #endregion

    }





}
