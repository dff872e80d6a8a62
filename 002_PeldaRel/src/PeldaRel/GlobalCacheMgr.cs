/*
 * Gives static access to the editor's work cache. Clear empties the cache root folder and drops
 * the editor's cache reference. ClearCacheFolder wipes the temp cache folder on disk, recreates it
 * empty, then calls Clear.
 */
using System;
using System.IO;
using UnityEngine;
using static PeldaRelEditor;

namespace PeldaRel
{
    public class GlobalCacheMgr
    {
        public static WorkCache cache => Editor?.cache;

        /// <summary>
        /// 检测缓存是否可用
        /// </summary>
        public static bool cacheReady => PeldaRelEditor.isEditorReady && cache != null;

        /// <summary>
        /// 清理缓存（仅文件缓存）
        /// </summary>
        internal static void Clear()
        {
            if (cacheReady)
            {
                cache.Root.ClearFolder();
                Editor.cache = null;
            }
        }

        /// <summary>
        /// 清理缓存文件夹
        /// </summary>
        internal static void ClearCacheFolder()
        {
            EvravelDebug.Tips("Clear Cache Folder");
            string target = Global.Environment.GetTempCacheFolder();
            // Read-only flags are cleared first so that read-only files do not make the recursive
            // Directory.Delete below fail.
            if (Directory.Exists(target))
                foreach (var file in new DirectoryInfo(target).GetFiles("*", SearchOption.AllDirectories))
                {
                    if (file.IsReadOnly) file.IsReadOnly = false;
                }
            if (Directory.Exists(target))
                Directory.Delete(target, true);

            if (!Directory.Exists(target))
                Directory.CreateDirectory(target);

            Clear();
        }
    }
}
