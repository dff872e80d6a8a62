/*
 * Resolves asset references, given either as file paths or as md5 hashes, against three file
 * libraries (built-in, raw cache and user documents) and a per-scene list of registered links.
 * tryGetResource decides which form it was given, CheckMD5ForFile and CheckFileNameForMd5
 * translate between the two forms, and GetLink turns the result into a link that the scene list
 * keeps. Init must run before CurrentScene is used, and Clear drops the scene instance. The static
 * GUID, etag and metadata dictionaries belong to the type, not the instance, so they survive
 * Clear.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PeldaRel.ExAssets;

namespace PeldaRel.Common
{
    /// <summary>
    /// 此类的实例是场景级实例，用于存储场景级的资源缓存，需要单独创建与清除。
    /// </summary>
    public class AssetDatabase
    {
        /// <summary>
        /// Null until Init runs. Init is the only way to get an instance, because the constructor
        /// is private.
        /// </summary>
        public static AssetDatabase CurrentScene = null;
        /// <summary>
        /// The built-in library is shared program-wide, while raw and docs are created anew for
        /// each scene instance.
        /// </summary>
        private MemoryDependencyLibrary BuildIn => AM3D.program.buildInLib;
        private UserCacheRawLibrary raw { get; set; }
        private UserDocumentLibrary docs { get; set; }

        /// <summary>
        /// Scene-level links, searched by md5 in GetLink and listFilesFor.
        /// </summary>
        private List<VisionRawDataLink> dependence = new List<VisionRawDataLink>();

        private AssetDatabase()
        {
            docs = new UserDocumentLibrary();
            raw = new UserCacheRawLibrary();
        }


        /// <summary>
        /// The list keeps each link once, judged by the link type's equality, but the built-in
        /// library is told about the link on every call.
        /// </summary>
        internal void Register(VisionRawDataLink link)
        {
            if (!dependence.Contains(link))
            {
                dependence.Add(link);
            }

            BuildIn.UpdateNew(link);
        }

        /// <summary>
        /// 通过md5查询文件链接
        /// </summary>
        /// <param name="md5"></param>
        /// <returns></returns>
        internal VisionRawDataLink GetLink(string md5)
        {
            string filepath;
            // md5 doubles as the out target, so after this call it holds the resolved hash instead
            // of the argument. When nothing resolves, both outputs may be empty.
            tryGetResource(md5, out md5, out filepath);
            VisionRawDataLink ret = dependence.Find((l) => string.Equals(l.md5, md5));

            // A link is created only for an existing file that no link covers yet, so repeated
            // calls for the same hash return the same stored link.
            if (ret == null && File.Exists(filepath))
            {
                VisionRawDataLink newLink = new VisionRawDataLink()
                {
                    originFileName = filepath,
                    md5 = md5
                };
                dependence.Add(newLink);
                ret = newLink;
            }
            return ret;
        }

        public static void Init()
        {
            CurrentScene = new AssetDatabase();
        }
        public static void Clear()
        {
            CurrentScene = null;
        }

        /// <summary>
        /// try to find a resource by md5.
        /// return true if found, or return false if not exists.
        /// </summary>
        /// <param name="res"></param>
        /// <param name="md5"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        internal bool tryGetResource(string res, out string md5, out string filePath)
        {
            // Both outputs start empty, so every failing path leaves empty strings behind.
            md5 = filePath = string.Empty;
            // A string counts as a path if it names an existing file or contains a separator.
            // Anything else is treated as a bare hash.
            if (File.Exists(res) || res.Contains("/") || res.Contains("\\"))
            {
                if (!File.Exists(res))
                {
                    // For a path that does not exist, the file name without its extension is taken
                    // as the hash; for example, a stale path ending in abc123.png is looked up as
                    // abc123.
                    string file = Path.GetFileNameWithoutExtension(res);
                    string foundPath = CheckFileNameForMd5(file);
                    if (string.IsNullOrEmpty(foundPath) || !File.Exists(foundPath)) return false;
                    else
                    {
                        md5 = file;
                        filePath = foundPath;
                        return true;
                    }
                }
                else
                {
                    filePath = res;
                    try
                    {
                        // Hashing may throw, for example on an unreadable file. The error is
                        // logged and false is returned, while filePath keeps the given path.
                        md5 = CheckMD5ForFile(res);
                        return true;
                    }
                    catch (System.Exception e)
                    {
                        EvravelDebug.LogError("Something wrong:" + e?.Message);
                        EvravelDebug.LogError(e?.StackTrace);
                        return false;
                    }
                }
            }
            else
            {
                md5 = res;
                filePath = CheckFileNameForMd5(md5);

                // Success needs both a mapped path and a file that actually exists on disk.
                return !string.IsNullOrEmpty(filePath) && File.Exists(filePath);
            }
        }

        internal string CheckMD5ForFile(string filePath)
        {
            // Both libraries are refreshed before every lookup, so files added since the last call
            // are seen.
            raw.Refresh();
            docs.Refresh();
            // Libraries are consulted in a fixed priority: built-in first, then the raw cache,
            // then documents.
            if (BuildIn.containsFile(filePath))
            {
                return BuildIn.GetMD5(filePath);
            }
            else if (raw.containsFile(filePath))
            {
                return raw.GetMD5(filePath);
            }
            else if (docs.containsFile(filePath))
            {
                return docs.GetMD5(filePath);
            }
            else
            {
                BuildIn.Record(filePath);
                return raw.GetMD5(filePath);
            }
        }

        internal string CheckFileNameForMd5(string md5)
        {
            raw.Refresh();
            docs.Refresh();
            // Candidates come back in priority order, so the first one still on disk wins. An
            // empty string means none of them exists.
            var allFileInLib = listFilesFor(md5);
            foreach (var filepath in allFileInLib)
            {
                if (File.Exists(filepath)) return filepath;
            }
            return string.Empty;
        }
        List<string> listFilesFor(string md5)
        {
            // An empty or null hash yields no candidates, so CheckFileNameForMd5 returns an empty
            // string.
            if (string.IsNullOrEmpty(md5)) return new List<string>();
            string md5_pured = string.Empty;
            string md5_mixed = string.Empty;
            // Hashes may be stored with or without dashes, so both spellings are built and both
            // are searched.
            if (md5.Contains("-"))
            {
                md5_mixed = md5;
                md5_pured = md5.Replace("-", "");
            }
            else
            {
                md5_pured = md5;
                md5_mixed = md5;
                // Dashes are inserted right to left, so each earlier index still points at the
                // original characters. A 32-character hash gets dashes at 28, 18 and 8, giving
                // groups of 8, 10, 10 and 4.
                if (md5.Length > 28)
                {
                    md5_mixed = md5_mixed.Insert(28, "-");
                    md5_mixed = md5_mixed.Insert(18, "-");
                    md5_mixed = md5_mixed.Insert(8, "-");
                }
                else
                {
                    // The hash is too short for the dashed form, so both spellings stay equal and
                    // a library may add the same path twice. Callers that take the first match are
                    // unaffected.
                    EvravelDebug.LogWarning($"{md5} md5 not enough length");
                }
            }

            List<string> rets = new List<string>();
            // Undashed matches for all libraries come first, then dashed ones, and the scene link
            // comes last.
            if (BuildIn.ContainsMd5(md5_pured))
                rets.Add(BuildIn.GetFilePath(md5_pured));
            if (raw.ContainsMd5(md5_pured))
                rets.Add(raw.GetFilePath(md5_pured));
            if (docs.ContainsMd5(md5_pured))
                rets.Add(docs.GetFilePath(md5_pured));

            if (BuildIn.ContainsMd5(md5_mixed))
                rets.Add(BuildIn.GetFilePath(md5_mixed));
            if (raw.ContainsMd5(md5_mixed))
                rets.Add(raw.GetFilePath(md5_mixed));
            if (docs.ContainsMd5(md5_mixed))
                rets.Add(docs.GetFilePath(md5_mixed));

            // Any failure while searching the scene list is swallowed, so library matches are
            // still returned.
            try
            {
                //动态缓存
                var result = dependence.Find(i => string.Equals(i.md5, md5_pured) || string.Equals(i.md5, md5_mixed));
                if (result != null)
                {
                    rets.Add(result.originFileName);
                }
            }
            catch
            {
            }
            return rets;
        }


        #region 资源缓存
        /// <summary>
        /// 记录载入的资源
        /// </summary>
        /// <param name="guid">GUID</param>
        /// <param name="item">资源</param>
        /// <returns>是否载入成功</returns>
        internal static bool MarkLoadedAsset(string guid, object item)
        {
            // The first object registered under a GUID stays; any later one is refused with false.
            if (!loadedOjbect.ContainsKey(guid))
            {
                loadedOjbect.Add(guid, item);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 通过GUID获取已经载入的资源对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="guid"></param>
        /// <returns></returns>
        internal static T GetByGuid<T>(string guid) where T : class
        {
            // Returns null when the stored object is not a T, and throws like GetByGuid when the
            // GUID is absent.
            return GetByGuid(guid) as T;
        }

        /// <summary>
        /// 检查资源
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="guid"></param>
        /// <returns></returns>
        internal static bool Contains<T>(string guid) where T : class
        {
            // Presence is checked first so the lookup cannot throw. The result is false if the
            // stored object has another type.
            return Contains(guid) && (GetByGuid(guid) as T) != null;
        }

        /// <summary>
        /// 检查资源
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        internal static bool Contains(string guid)
        {
            return loadedOjbect.ContainsKey(guid);
        }

        /// <summary>
        /// 通过GUID获取已经载入的资源对象
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        internal static object GetByGuid(string guid)
        {
            // Dictionary indexer: an unknown GUID throws KeyNotFoundException, so call Contains
            // first.
            return loadedOjbect[guid];
        }


        internal bool eraseFile(string fileName)
        {
            // Deletes only files directly in the documents folder, and the directory string must
            // equal FolderPath exactly. A file in a subfolder, or one whose path is spelled
            // differently, is left alone and false is returned.
            if (File.Exists(fileName) && Path.GetDirectoryName(fileName) == docs.FolderPath)
            {
                try
                {
                    File.Delete(fileName);
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }

        private static System.Collections.Generic.Dictionary<string, string> animizLoadedEtag = new System.Collections.Generic.Dictionary<string, string>();
        /// <summary>
        /// On a miss, etag is an empty string and the result is false.
        /// </summary>
        public static bool TryGetEtagByUrl(string url, out string etag)
        {
            etag = "";
            if (animizLoadedEtag.ContainsKey(url))
            {
                etag = animizLoadedEtag[url];
                return true;
            }
            return false;
        }

        /// <summary>
        /// 本地文件资源
        /// <para>Key = url</para>
        /// </summary>
        public static bool TryGetLocalFileByUrl(string url, out string file)
        {
            file = string.Empty;
            // Two-step lookup: the url maps to an etag, and the etag maps to a local file. A miss
            // at either step gives false and an empty file.
            if (TryGetEtagByUrl(url, out string etag))
            {
                if (TryGetLocalFileByEtag(etag, out file))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 本地文件资源
        /// <para>Key = etag</para>
        /// </summary>
        static System.Collections.Generic.Dictionary<string, string> EtagFile = new System.Collections.Generic.Dictionary<string, string>();

        /// <summary>
        /// 文件大小
        /// <para>Key = etag</para>
        /// </summary>
        static System.Collections.Generic.Dictionary<string, int> EtagSize = new System.Collections.Generic.Dictionary<string, int>();

        /// <summary>
        /// 存放已经载入的资源
        /// <para>Key = GUID</para>
        /// <para>Value = 载入的资源</para>
        /// </summary>
        static System.Collections.Generic.Dictionary<string, object> loadedOjbect = new System.Collections.Generic.Dictionary<string, object>();

        /// <summary>
        /// 存放资源版本元数据
        /// <para>Key = GUID</para>
        /// <para>Value = 元数据</para>
        /// </summary>
        static System.Collections.Generic.Dictionary<string, VisionMeta> guidToMetas = new System.Collections.Generic.Dictionary<string, VisionMeta>();
        static System.Collections.Generic.Dictionary<VisionMeta, object> metasToObject = new System.Collections.Generic.Dictionary<VisionMeta, object>();

        /// <summary>
        /// <para>资源请求队列【暂不启用，意义不大】</para>
        /// <para>记录正在请求资源的Etag</para>
        /// </summary>
        static System.Collections.Generic.Stack<RequestDataEtagDetailTask> etagRequests = new System.Collections.Generic.Stack<RequestDataEtagDetailTask>();

        /// <summary>
        /// On a miss, file stays empty.
        /// </summary>
        public static bool TryGetLocalFileByEtag(string etag, out string file)
        {
            file = string.Empty;
            if (EtagFile.ContainsKey(etag))
            {
                file = EtagFile[etag];
                return true;
            }

            return false;
        }

        #endregion
    }
}
