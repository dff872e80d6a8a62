/*
 * Queues downloads of textures, byte arrays, strings and whole files, and runs them on one hidden
 * MonoBehaviour whose coroutines poll their lists once per frame. Static DownloadMgr methods push
 * requests onto the helper's stacks and queues, so init must have created the helper before most
 * of them are called. Textures are kept in memory in a url-keyed collection, so asking again for
 * the same url returns at once. File downloads first fetch an ETag with a HEAD request, then write
 * the data and a meta file whose names both come from the salted MD5 of the url. TestCacheFile
 * treats a url as cached only when both of those files exist. A shared list of in-flight urls lets
 * callers see what is being downloaded.
 */
using PeldaRel.UI;
using LitJson;
using System;
using System.IO;
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.Video;
using System.Collections.Generic;
using PeldaRel;
using UnityEngine.Networking;
using Evravel.AnimizRest;

/// <summary>
/// Holds a status code and a list of FileRequestItem entries, each giving a url, name and type.
/// </summary>
struct FileRequestResponse
{
    public int status { get; set; }
    public FileRequestItem[] list { get; set; }
}

struct FileRequestItem
{
    public string url { get; set; }
    public string name { get; set; }
    public string type { get; set; }
}

/// <summary>
/// Pairs a dependency type with its name.
/// </summary>
struct requestDependency
{
    public string type { get; set; }
    public string name { get; set; }
}

/// <summary>
/// Fields shared by every request kind; each worker reads url, and only the texture worker reads
/// localCache.
/// </summary>
public abstract class DownloadRequestBase
{
    /// <summary>
    /// Every request built in DownloadMgr sets this to false.
    /// </summary>
    public bool usingEtag;
    public string url;
    /// <summary>
    /// 如果是false,则进入目录设置 , 临时目录,覆盖下载
    /// </summary>
    public bool localCache = true;
}

/// <summary>
/// OnFinished receives the loaded texture, or null after all retries fail.
/// </summary>
public class DownloadRequest_t2d : DownloadRequestBase
{
    public Action<Texture2D> OnFinished;
}

public class DownloadRequest_str : DownloadRequestBase
{
    public Action<string> OnFinished;
}

/// <summary>
/// OnFinished receives the response bytes, or null when the server answers with an HTTP error.
/// </summary>
public class DownloadRequest : DownloadRequestBase
{
    public Action<byte[]> OnFinished;
}

public class DownloadRequestFile : DownloadRequestBase
{
    /// <summary>
    /// When empty, the file worker fills it with the Download-folder path named by the salted MD5
    /// of the url.
    /// </summary>
    public string savefile;
    /// <summary>
    /// Called every frame while the request runs, with the text "下载中" and the progress value
    /// between 0 and 1.
    /// </summary>
    public Action<string, float> onProgress; // msg , progress
    /// <summary>
    /// Gets (true, savefile) on success or (false, error text plus url) on failure.
    /// </summary>
    public Action<bool, string> onDownloadFinished; //是否成功,失败的原因/成功后的文件位置
}

/// <summary>
/// In-memory texture cache keyed by url, filled by the texture worker after each successful load.
/// </summary>
public class DownloadThumbnailCollection
{
    private Dictionary<string, Texture2D> map = new Dictionary<string, Texture2D>();
    public int Count { get { return map.Count; } }

    ~DownloadThumbnailCollection()
    {
        Clear();
    }
    /// <summary>
    /// Adding a key that already exists replaces its texture instead of throwing as Dictionary.Add
    /// would, so the latest texture wins.
    /// </summary>
    public void Add(string item, Texture2D texture)
    {
        if (!map.ContainsKey(item))
        {
            map.Add(item, null);
        }
        map[item] = texture;
    }
    public void Clear()
    {
        map.Clear();
        PeldaRel.AM3D.CLC();
    }
    public bool Contains(string item)
    {
        return map.ContainsKey(item);
    }
    /// <summary>
    /// Returns false when the key is absent, without touching the map.
    /// </summary>
    public bool Remove(string item)
    {
        return Contains(item) && map.Remove(item);
    }
    /// <summary>
    /// A missing key logs an error and gives null; a key stored with a null texture also gives
    /// null.
    /// </summary>
    public Texture2D Get(string uri)
    {
        if (map.ContainsKey(uri))
        {
            return map[uri];
        }
        else
        {
            EvravelDebug.LogError("没有收录此内容");
            return null;
        }
    }
}
/// <summary>
/// Same url-keyed map as the texture collection, holding video clips.
/// </summary>
public class DownloadThumbnailCollectionVideo
{
    private Dictionary<string, VideoClip> map = new Dictionary<string, VideoClip>();
    public int Count { get { return map.Count; } }

    ~DownloadThumbnailCollectionVideo()
    {
        Clear();
    }
    public void Add(string item, VideoClip clip)
    {
        if (!map.ContainsKey(item))
        {
            map.Add(item, null);
        }
        map[item] = clip;
    }
    public void Clear()
    {
        map.Clear();
        PeldaRel.AM3D.CLC();
    }
    public bool Contains(string item)
    {
        return map.ContainsKey(item);
    }
    public bool Remove(string item)
    {
        return Contains(item) && map.Remove(item);
    }
    /// <summary>
    /// Indexes the map directly, so a missing key throws KeyNotFoundException instead of returning
    /// null.
    /// </summary>
    public VideoClip Get(string uri)
    {
        return map[uri];
    }
}

/// <summary>
/// 下载器
/// </summary>
public class DownloadMgr
{
    /// <summary>
    /// 下载器创建后可用
    /// </summary>
    public static bool isReady { get { return singleton != null; } }
    /// <summary>
    /// 下载辅助器
    /// </summary>
    static DownloadHelper singleton { get; set; }


    /// <summary>
    /// 可以用来下载模型封面的代码
    /// 也可以用来下载其他内容
    /// </summary>
    /// <param name="uri"></param>
    /// <param name="onfinished"></param>
    /// <returns></returns>
    public static bool DownloadThumbnailAsync(string uri, System.Action<UnityEngine.Texture2D> onfinished)
    {
        // Passes cacheToLocal as false, so the texture is loaded straight from the url without the
        // on-disk .part cache step.
        return DownloadThumbnailAsync(uri, onfinished, false);
    }

    /// <summary>
    /// 可以用来下载模型封面的代码
    /// 也可以用来下载其他内容
    /// </summary>
    /// <param name="uri"></param>
    /// <param name="onfinished"></param>
    /// <param name="cacheToLocal"></param>
    /// <returns></returns>
    public static bool DownloadThumbnailAsync(string uri, System.Action<Texture2D> onfinished, bool cacheToLocal)
    {
        // Uses Unity's object-to-bool conversion, which is false both for null and for a destroyed
        // helper; returning false tells the caller nothing was queued.
        if (!singleton)
        {
            UnityEngine.Debug.LogWarning("Unable to download file cause instance not ready." + uri);
            return false;
        }
        // On a cache hit the callback runs synchronously, before this method returns, and outside
        // the try/catch used below.
        if (singleton.ThumbCollection.Contains(uri))
        {
            onfinished?.Invoke(singleton.ThumbCollection.Get(uri));
            return true;
        }
        // Exceptions thrown by the caller's callback go to Program.HandleException instead of
        // propagating into the worker coroutine.
        var request = new DownloadRequest_t2d
        {
            localCache = cacheToLocal,
            usingEtag = false,
            url = uri,
            OnFinished = (t) =>
            {
                try
                {
                    onfinished?.Invoke(t);
                }
                catch (Exception e)
                {
                    Program.HandleException(e);
                }
            }
        };
        // Non-http uris such as local file paths never take the disk-cache branch; the texture
        // worker checks the same prefix.
        if (!uri.StartsWith("http"))
        {
            request.localCache = false;
        }
        // TextureDownloadList is a stack, so the most recently requested thumbnail is the next one
        // a free worker picks up.
        singleton.TextureDownloadList.Push(request);
        return true;
    }

    /// <summary>
    /// Filled only by RequestETag after a successful HEAD response, and kept in memory for the life
    /// of the process.
    /// </summary>
    static Dictionary<string, string> urlToEtag = new Dictionary<string, string>();

    /// <summary>
    /// 当目前没有在下载的时候尝试
    /// 寻找本地文件.
    /// 已经将saveName本地路径存放了,所以如同更新ETag, 会导致原来本地文件失效
    /// 可以根据 CheckLocalFileMD5 进行文件是否一致性的判断,但是很低效,而且没有必要
    /// </summary>
    /// <param name="url"></param>
    /// <param name="etag"></param>
    /// <returns>本地是否存在该文件而且etag相同</returns>
    public static bool TryResolveLocalFile(string url, out string etag)
    {
        try
        {
            if (urlToEtag.ContainsKey(url))
            {
                etag = urlToEtag[url];
                return true;
            }
            etag = Path.GetFileNameWithoutExtension(url);
            return false;
        }
        catch
        {
            // Reached when the lookup or path parsing throws, such as for a null url or invalid
            // path characters.
            etag = "";
            return false;
        }

    }
    public static string TryResolveLocalFile(string url)
    {
        // The bool is discarded, so callers get either the real ETag or the fallback name without
        // knowing which.
        TryResolveLocalFile(url, out var etag);
        return etag;
    }


    /// <summary>
    /// 是否在下载
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public static bool isDownloading(string url)
    {
        // Requires init to have created the helper; singleton is not checked here.
        return singleton.isDownloading(url);
    }

    /// <summary>
    /// Scans only the file requests still waiting in the stack; once the worker pops one, it is
    /// reported by isDownloading instead.
    /// </summary>
    public static bool IsWaitingDownload(string url)
    {
        foreach (var item in singleton.FileDownloadsList)
        {
            if (item.url == url)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Both the data file and its meta file must exist; the meta is written only after a successful
    /// file download, so an interrupted download reads as not cached. The ETag is not compared yet.
    /// </summary>
    public static bool TestCacheFile(string url, out string localfile)
    {
        localfile = string.Empty;
        if (string.IsNullOrEmpty(url)) { return false; }
        var md5 = urlTomd5(url);

        // localfile is set for every non-empty url, even when the method then returns false, and
        // AsyncDownloadT2dFromLocalUrl relies on that path.
        localfile = md5toSaveName(md5);
        var etagfile = md5toDownloadedMeta(md5);
        if (File.Exists(localfile) && File.Exists(etagfile))
        {
            //需要获取一个远程的etag
            //这个etag是可以重复的
            EvravelDebug.TODO("使用etag去完成文件版本的校验");
            return true;
        }
        return false;
    }

    /// <summary>
    /// The in-flight check comes first, so a url being fetched again while its old data and meta
    /// still exist reports Downloading, not Ready.
    /// </summary>
    public static AnimizAssetState Test(AnimizAssetInfo asset)
    {
        if (!singleton)
        {
            return AnimizAssetState.Unknow;
        }
        if (singleton.isDownloading(asset.url))
        {
            return AnimizAssetState.Downloading;
        }
        if (TestCacheFile(asset.url, out var _localfile))
        {
            return AnimizAssetState.Ready;
        }
        return AnimizAssetState.Notdownload;
    }

    /// <summary>
    /// 下载物体缓存
    /// </summary>
    /// <param name="url"></param>
    /// <param name="downloadingLogs"></param>
    /// <param name="finished"></param>
    public static void DownloadItsCache(string url, Action<string, float> downloadingLogs, Action<bool, string> finished)
    {
        // Only urls already popped by a worker count as downloading; a request still waiting in
        // the stack does not block another push. When rejected, finished is never called.
        if (isDownloading(url))
        {
            PeldaRel.UI.GlobalCanvas.Message("文件下载中,请稍后", MessageType.Log);
            return;
        }
        // savefile stays empty, so the worker saves to the MD5-named path that TestCacheFile
        // checks.
        singleton.FileDownloadsList.Push(new DownloadRequestFile
        {
            url = url,
            onProgress = downloadingLogs,
            onDownloadFinished = finished
        });
    }

    /// <summary>
    /// The data path and the meta path both derive from this one hash, which is how TestCacheFile
    /// pairs them.
    /// </summary>
    static string urlTomd5(string url)
    {
        return CryptographyUtil.SaltedMD5(url);
    }
    static string md5toSaveName(string md5)
    {
        return Path.Combine(Storage.Download, md5);
    }
    static string md5toDownloadedMeta(string md5)
    {
        // Meta files live in the Library folder as dl_<md5>.meta, apart from the data files in the
        // Download folder.
        return Path.Combine(Storage.Library, "dl_" + md5 + ".meta");
    }

    /// <summary>
    /// Like key, used to detect whether the file has been changed
    /// </summary>
    public const string ETag = "ETag";
    public const string ContentLength = "Content-Length";

    /// <summary>
    /// refresh a unique resource collection
    /// </summary>
    public static void RequestETag(string url, Action<string, bool, string> callback)
    {
        // A null callback returns before any request is sent, so no ETag is cached either.
        if (callback == null)
        {
            return;
        }
        // HEAD fetches only the response headers, not the body.
        var request = UnityWebRequest.Head(url);
        // The callback receives the ETag or an error message, a success flag, and the url that was
        // asked for.
        request.SendWebRequest().completed += (ao) =>
        {
            if (string.IsNullOrEmpty(request.error))
            {
                try
                {
                    var headers = request.GetResponseHeaders();
                    if (headers.ContainsKey(ETag))
                    {
                        var etag = trimEtag(headers[ETag]);
                        if (!string.IsNullOrEmpty(etag))
                        {
                            urlToEtag.AddOrCover(url, etag);
                            callback.Invoke(etag, true, url);
                        }
                        else
                        {
                            // Reached when the header holds only quotes, e.g. "\"\"" trims to an
                            // empty string.
                            callback.Invoke("空白的Etag", false, url);
                        }
                    }
                    else
                    {
                        callback.Invoke("返回头部无ETag," + url, false, url);
                    }
                }
                catch (Exception e)
                {
                    callback.Invoke("获取Etag失败," + e.Message, false, url);
                }
            }
            else
            {
                callback.Invoke("网络错误:(" + request.error + ")", false, url);
            }
        };
    }

    /// <summary>
    /// 腾讯云返回格式为 FileName="xxx.jpg.mp4"
    /// 返回 xxx.jpg.mp4
    /// </summary>
    /// <param name="etag"></param>
    /// <returns></returns>
    public static string trimEtag(string etag)
    {
        // Takes the text between the first and last double quote. For W/"abc" the first quote is
        // at index 2, so start is 3; the last is at 6, so length is 3 and the result is "abc". A
        // value with no quotes is returned unchanged.
        if (string.IsNullOrEmpty(etag))
        {
            return string.Empty;
        }
        char split = '"';
        if (!etag.Contains(split.ToString()))
        {
            return etag;
        }
        /// 腾讯云返回格式为 FileName="xxx.jpg.mp4"
        /// 返回 xxx.jpg.mp4
        int start = etag.IndexOf(split) + 1;
        int length = etag.LastIndexOf(split) - start;
        // With a single quote, start lies one past the last quote, so length is -1 and is clamped
        // to give an empty string.
        if (length < 0)
        {
            length = 0;
        }
        return etag.Substring(start, length);
    }
    /// <summary>
    /// 这个文件夹下全部都是以etag命名的下载项目
    /// 可以进行版本检测.使用 Download Storage.Download
    /// </summary>
    public static string tempFolder = "Download/Temp";

    /// <summary>
    /// Never call this, it will be auto after have a DownloadNetworkConnector
    /// </summary>
    internal static void init()
    {
        // Once the helper exists, later calls return here, so only one helper is created by
        // repeated calls after the first completes.
        if (singleton)
        {
            return;
        }
        CoroutineProcessor.Begin(AsyncCreateDownloaderInstance(), "创建下载器");
    }
    static IEnumerator AsyncCreateDownloaderInstance()
    {
        // DontDestroyOnLoad keeps the helper and all its coroutines alive across scene loads;
        // destroying the object stops every worker and makes isReady false.
        var client = new GameObject("[download helper]");
        GameObject.DontDestroyOnLoad(client);
        singleton = client.AddComponent<DownloadHelper>();
        yield break;
    }

    /// <summary>
    /// 无论文件是否存在. 不进行检测
    /// 可以使用 FileInfo.Exists 检测它
    /// </summary>
    /// <param name="etag"></param>
    /// <returns></returns>
    public static string etagToStoredFile(string etag)
    {
        // FullName turns the combined path into an absolute one, e.g. ETag "abc" becomes
        // <DocumentRoot>/Download/Temp/abc.
        return new FileInfo(Path.Combine(Storage.DocumentRoot, tempFolder, etag)).FullName;
    }

    /// <summary>
    /// 直接下载到路径,路径不存在会创建,
    /// 用于预留appdomain的更新
    /// </summary>
    /// <param name="url"></param>
    /// <param name="folder"></param>
    /// <param name="callback"></param>
    public static void DownloadTo(string url, string folder, Action<bool, string> callback, Action<string, float> onProgress, string saveName = "")
    {
        if (string.IsNullOrEmpty(saveName))
        {
            saveName = Path.GetFileName(url);
        }
        var savefile = Path.Combine(folder, saveName);
        // Creates the target's parent folder before the request is queued.
        Storage.EnsureFolderByFile(savefile);
        // With an explicit savefile, the worker still writes a meta named by the url's MD5, so
        // TestCacheFile looks for data at the MD5 path, not at this savefile.
        singleton.FileDownloadsList.Push(new DownloadRequestFile
        {
            onDownloadFinished = callback,
            onProgress = onProgress,
            savefile = savefile,
            url = url,
            localCache = false,
            usingEtag = false
        });
    }

    /// <summary>
    /// 将一个Asset转换成本地的物理文件
    /// </summary>
    /// <param name="asset">云端资源</param>
    /// <param name="localFile">存放在Temp的本地文件</param>
    /// <returns></returns>
    public static bool tryAssetToLocalFile(AnimizAssetInfo asset, out string localFile)
    {
        // With no known ETag, the fallback from TryResolveLocalFile is the url's file name without
        // extension, so the lookup uses that name inside the temp folder.
        localFile = string.Empty;
        TryResolveLocalFile(asset.url, out var etag);
        if (string.IsNullOrWhiteSpace(etag))
        {
            return false;
        }
        localFile = etagToStoredFile(etag);
        if (File.Exists(localFile))
        {
            return true;
        }
        return false;
    }



    /// <summary>
    /// Its lists are public so the static DownloadMgr methods can push requests that the coroutines
    /// started in Start consume.
    /// </summary>
    class DownloadHelper : MonoBehaviour
    {
        /// <summary>
        /// Queues are served first-in first-out; the two stacks serve the newest request first.
        /// </summary>
        public Queue<DownloadRequest> BundleDownloadList = new Queue<DownloadRequest>();
        public Stack<DownloadRequest_t2d> TextureDownloadList = new Stack<DownloadRequest_t2d>();
        public Queue<DownloadRequest_str> JsonDownloadList = new Queue<DownloadRequest_str>();

        public Stack<DownloadRequestFile> FileDownloadsList = new Stack<DownloadRequestFile>();

        /// <summary>
        /// 以 FULL-PATH 存储的下载信息
        /// </summary>
        private Dictionary<string, string> downloadRecord;

        /// <summary>
        /// Relative path, resolved against the process working directory; Start creates it when
        /// missing.
        /// </summary>
        static readonly DirectoryInfo tmp_download = new DirectoryInfo("Temp/_download");

        /// <summary>
        /// Shared by every worker. Entries are kept unique, so when two requests for one url run at
        /// once, the first to finish removes the entry for both.
        /// </summary>
        List<string> downloading = new List<string>();

        internal DownloadThumbnailCollection ThumbCollection;

        /// <summary>
        /// Unity calls Start on a later frame than AddComponent, so isReady is already true while
        /// ThumbCollection and the workers do not exist yet. Start launches 14 coroutines: one JSON
        /// worker, six bundle workers, six texture workers and one file worker.
        /// </summary>
        void Start()
        {


            if (!tmp_download.Exists)
            {
                tmp_download.Create();
            }
            downloadRecord = new Dictionary<string, string>();
            ThumbCollection = new DownloadThumbnailCollection();
            StartCoroutine(JsonDownloader());
            for (int i = 0; i < 6; i += 1)
            {
                StartCoroutine(BundleDownloader(i));
                StartCoroutine(TextureDownloader(i));
            }
            StartCoroutine(HandlingDownloadRequestFile());
        }


        /// <summary>
        /// has this url file downloading
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public bool isDownloading(string url)
        {
            return downloading.Contains(url);
        }
        private void testAddDownloading(string url)
        {
            if (!downloading.Contains(url))
            {
                downloading.Add(url);
            }
        }
        private void testRemoveDownloading(string url)
        {
            if (downloading.Contains(url))
            {
                downloading.Remove(url);
            }
        }

        /// <summary>
        /// A single coroutine serves file requests, so files download one at a time, newest first.
        /// </summary>
        IEnumerator HandlingDownloadRequestFile()
        {
            while (true)
            {
                yield return new WaitForEndOfFrame();
                if (FileDownloadsList.Count > 0)
                {
                    var que = FileDownloadsList.Pop();
                    // A request with an empty url is popped and dropped without any callback.
                    if (!string.IsNullOrEmpty(que.url))
                    {
                        var md5 = urlTomd5(que.url);
                        if (string.IsNullOrEmpty(que.savefile))
                        {
                            que.savefile = md5toSaveName(md5);
                        }
                        // Marked before the ETag wait, so Test reports Downloading during the HEAD
                        // request too.
                        testAddDownloading(que.url);

                        using (var webrequest = UnityWebRequest.Get(que.url))
                        {
                            var hasRevEtag = false;
                            var etag = string.Empty;
                            // The callback sets the flag on failure as well, so a failed HEAD
                            // leaves etag empty and the download still proceeds.
                            DownloadMgr.RequestETag(que.url, (s, d, url) =>
                            {
                                if (d)
                                {
                                    etag = s;
                                }
                                hasRevEtag = true;
                            });

                            while (!hasRevEtag)
                            {
                                yield return new WaitForEndOfFrame();
                            }
                            // Data is written straight into savefile while the download runs.
                            webrequest.downloadHandler = new DownloadHandlerFile(que.savefile);
                            var ao = webrequest.SendWebRequest();
                            while (!ao.isDone)
                            {
                                // Progress is sampled only while the request is unfinished, so the
                                // final value passed may be below 1.
                                Program.SafeRun(que.onProgress, "下载中", ao.progress, "安全运行的时候发生了错误");
                                yield return new WaitForEndOfFrame();
                            }
                            // Removed before the callbacks run, so a finished callback that queues
                            // the same url again is not rejected by DownloadItsCache.
                            testRemoveDownloading(que.url);
                            if (!string.IsNullOrEmpty(webrequest.error))
                            {
                                Program.SafeRun(que.onDownloadFinished, false, "下载失败," + webrequest.error + "\n" + webrequest.url, "安全运行的时候发生了错误");
                            }
                            else
                            {
                                // The meta is written only on success, which is what lets
                                // TestCacheFile report the file as cached.
                                writeToLocalMeta(que.url, md5, etag);
                                Program.SafeRun(que.onDownloadFinished, true, que.savefile, "安全运行的时候发生了错误");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores the url in Base64, the ETag, the url's extension with its dot (e.g. ".png") and
        /// the hash; a write failure is only logged, and the download is still reported as
        /// successful.
        /// </summary>
        private static void writeToLocalMeta(string url, string md5, string etag)
        {
            try
            {
                var mate = new DownloadCacheMeta
                {
                    destination = CryptographyUtil.EncodeBase64(url),
                    etag = etag,
                    formats = System.IO.Path.GetExtension(url),
                    md5 = md5
                };
                var metaString = VisionHelper.ToJson(mate, true);
                var _file = md5toDownloadedMeta(md5);
                var fileinfo = new FileInfo(_file);
                // Creates the Library folder on first use so WriteAllText can succeed.
                if (!fileinfo.Directory.Exists)
                {
                    fileinfo.Directory.Create();
                }
                File.WriteAllText(_file, metaString);
            }
            catch
            {
                EvravelDebug.TipsError("写入meta文件失败");
            }
        }

        /// <summary>
        /// Serves string requests one at a time in arrival order, with no retry.
        /// </summary>
        IEnumerator JsonDownloader()
        {
            while (true)
            {
                yield return new WaitForEndOfFrame();
                if (JsonDownloadList.Count > 0)
                {
                    DownloadRequest_str que = JsonDownloadList.Dequeue();

                    testAddDownloading(que.url);
                    using (var webrequest = new UnityWebRequest(que.url))
                    {
                        webrequest.downloadHandler = new DownloadHandlerBuffer();
                        yield return webrequest.SendWebRequest();

                        testRemoveDownloading(que.url);
                        // The callback gets whatever text the buffer holds, even when the request
                        // failed.
                        Program.SafeRun(que.OnFinished, webrequest.downloadHandler.text, "安全运行的时候发生了错误");
                    }
                }
            }
        }
        IEnumerator TextureDownloader(int corindex)
        {
            while (true)
            {
                yield return new WaitForEndOfFrame();
                if (TextureDownloadList.Count > 0)
                {
                    DownloadRequest_t2d que = TextureDownloadList.Pop();
                    {
                        // The first attempt plus up to 10 retries, 11 in all: retryTimes passes 10
                        // only on the eleventh failure, after which OnFinished gets null.
                        int retryTimes = 0;
                        testAddDownloading(que.url);

                        while (true)  //重试循环
                        {
                            yield return new WaitForEndOfFrame();
                            var success = false;

                            Action<bool> surev = (su) =>
                            {
                                success = su;
                            };
                            if (que.localCache && que.url.StartsWith("http"))
                            {
                                // When this path fails partway after it has already called
                                // OnFinished with the cached texture, it reports success so no
                                // retry runs.
                                yield return AsyncDownloadT2dFromLocalUrl(que, surev);// sucess 会变化
                            }
                            else
                            {
                                yield return AsyncDownloadT2dFromUrl(que, surev);
                            }

                            if (success) { break; }
                            // WaitForSeconds(0) waits one frame before counting the failure.
                            yield return new WaitForSeconds(0);
                            if (++retryTimes > 10)
                            {
                                EvravelDebug.TipsError("尝试了10次任然加载失败, 这是一个错误的请求. 地址是" + que.url);
                                testRemoveDownloading(que.url);
                                Program.SafeRun(que.OnFinished, null, "安全运行的时候发生了错误");
                                break;
                            }
                            else
                            {
                                // Waits 1.5 seconds between failed attempts.
                                yield return new WaitForSeconds(1.5f);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// 会去创建一个缓存文件
        /// 先尝试直接下载
        /// 会创建一个临时文件, 完整文件绝对存在, 但未必有 meta
        /// 只有Meta存在的文件才可以直接下载
        /// </summary>
        /// <param name="que"></param>
        /// <param name="surev">是否描述成功</param>
        /// <returns></returns>
        IEnumerator AsyncDownloadT2dFromLocalUrl(DownloadRequest_t2d que, Action<bool> surev)
        {
            // 有可能url会失效
            //已经下载了还要这儿请求, 就无法返回texture

            EvravelDebug.LogError("request img from local serv");
            // Used here only to compute the MD5 path; the bool is ignored, so an existing data
            // file is served even without a meta.
            DownloadMgr.TestCacheFile(que.url, out var file);

            // Happens only when the url is empty, because the path is filled for any non-empty
            // url.
            if (string.IsNullOrWhiteSpace(file))
            {
                EvravelDebug.LogError("无法为文件创建缓存路径");
                yield break;
            }

            var delivered = false;
            // An existing file is delivered first, so OnFinished can fire twice: once with the old
            // cached texture and again with the freshly downloaded one.
            if (System.IO.File.Exists(file))
            {
                var req = UnityWebRequestTexture.GetTexture(file);
                yield return req.SendWebRequest();
                if (string.IsNullOrEmpty(req.error))
                {
                    Program.SafeRun(que.OnFinished, DownloadHandlerTexture.GetContent(req), "安全运行的时候发生了错误");
                    delivered = true;
                }
            }

            // Downloading into a .part file keeps a half-finished download from overwriting the
            // cached file.
            var tmpfile = file + ".part";
            var request = new UnityWebRequest(que.url);
            // The download replaces the cached file only once it completes, but no meta is written
            // here, so TestCacheFile only reports the file once some other path has written a meta for it.
            request.downloadHandler = new DownloadHandlerFile(tmpfile);
            yield return request.SendWebRequest();

            if (string.IsNullOrWhiteSpace(request.error))
            {
                // Disposed before the move so the download handler releases its handle on the
                // .part file.
                request.Dispose();
                // File.Delete does not throw when the file is absent, which covers the first
                // download of a url.
                System.IO.File.Delete(file);
                System.IO.File.Move(tmpfile, file);
                var req = UnityWebRequestTexture.GetTexture(file);
                yield return req.SendWebRequest();
                if (string.IsNullOrEmpty(req.error))
                {
                    var value = DownloadHandlerTexture.GetContent(req);
                    // Cached in memory so later DownloadThumbnailAsync calls for this url return
                    // at once.
                    DownloadMgr.singleton.ThumbCollection.Add(que.url, value);
                    testRemoveDownloading(que.url);
                    Program.SafeRun(que.OnFinished, value, "安全运行的时候发生了错误");
                    surev(true);
                    yield break;
                }
            }
            // A failed refresh still counts as success when a cached texture was already
            // delivered.
            if (delivered)
            {
                testRemoveDownloading(que.url);
            }
            surev(delivered);
        }

        /// <summary>
        /// 最快的下载方式
        /// </summary>
        /// <param name="que"></param>
        /// <param name="surev">是否描述成功</param>
        /// <returns></returns>
        IEnumerator AsyncDownloadT2dFromUrl(DownloadRequest_t2d que, Action<bool> surev)
        {
            // The using block disposes the request on every exit, including the early yield break.
            using (var webrequest = UnityWebRequestTexture.GetTexture(que.url))
            {
                yield return webrequest.SendWebRequest();
                if (string.IsNullOrEmpty(webrequest.error))
                {
                    try
                    {
                        // GetContent can throw when the bytes are not a decodable image; the empty
                        // catch then falls through to report failure, which makes the worker
                        // retry.
                        var value = DownloadHandlerTexture.GetContent(webrequest);
                        DownloadMgr.singleton.ThumbCollection.Add(que.url, value);//缓存,下次直接平移效果
                        testRemoveDownloading(que.url);
                        Program.SafeRun(que.OnFinished, value, "安全运行的时候发生了错误");
                        surev(true);
                        yield break;
                    }
                    catch
                    {

                    }

                }
            }
            surev(false);
        }

        /// <summary>
        /// Six workers share one FIFO queue. An HTTP error ends the request with no retry, while
        /// network errors retry every 5 seconds with no limit.
        /// </summary>
        IEnumerator BundleDownloader(int corindex)
        {
            while (true)
            {
                yield return new WaitForEndOfFrame();
                if (BundleDownloadList.Count > 0)
                {
                    DownloadRequest que = BundleDownloadList.Dequeue();
                    testAddDownloading(que.url);
                    while (true)
                    {
                        yield return new WaitForEndOfFrame();

                        using (var webrequest = UnityWebRequest.Get(que.url))
                        {
                            // Yielding the operation suspends the worker until the response is
                            // complete.
                            yield return GetAO(webrequest);
                            //7,3 网络好的时候基本都是7, 7需要重试.
                            // webrequest.downloadHandler.data 非空
                            // web.error 为空 但是
                            // error : unable to read next DEFLATE block
                            // 7 的内容都是 web.isNetworkError 空.
                            if (webrequest.isHttpError)
                            {
                                testRemoveDownloading(que.url);
                                OnErrorDownloadBundle(que);
                                break;
                            }
                            if (webrequest.isNetworkError)
                            {
                                EvravelDebug.Tips("目前内容可以重试, 且频率不高,暂时不对外输出日志");
                                yield return new WaitForSeconds(5);
                                continue;
                            }
                            // The url stays in the downloading list for every network-error retry;
                            // an HTTP error ends the request above with OnFinished(null).
                            testRemoveDownloading(que.url);
                            Program.SafeRun(que.OnFinished, webrequest.downloadHandler.data, "安全运行的时候发生了错误");
                            break;
                        }
                    }

                }
            }
        }
        /// <summary>
        /// The buffer handler must be attached before SendWebRequest, since data is collected while
        /// the request runs.
        /// </summary>
        UnityWebRequestAsyncOperation GetAO(UnityWebRequest webrequest)
        {
            webrequest.downloadHandler = new DownloadHandlerBuffer();
            return webrequest.SendWebRequest();
        }
        /// <summary>
        /// Reports failure by passing null bytes to OnFinished.
        /// </summary>
        void OnErrorDownloadBundle(DownloadRequest que)
        {
            EvravelDebug.Tips("资料下载错误, 等待下次重试");
            Program.SafeRun(que.OnFinished, null, "安全运行的时候发生了错误");
        }
    }
}
