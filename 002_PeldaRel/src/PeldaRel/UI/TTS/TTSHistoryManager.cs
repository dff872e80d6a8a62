/*
 * Stores text-to-speech history on disk as one JSON file per record under the document root's
 * TTS/History folder, and keeps a static cache of the parsed records. Saving runs as a coroutine
 * that writes the file, reloads the cache, waits a second and then calls back. Loading rebuilds
 * the cache from every file in the folder. Each saved record carries its own file path, which
 * deletion later uses to remove the file; callers then reload to drop the record from the list.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace PeldaRel.UI.TTS
{
    internal class TTSHistoryMgr
    {
        /// <summary>
        /// Replaced on every load; Count loads it on first use.
        /// </summary>
        static List<TTSData> datas;
        internal static int Count {
            get
            {
                if (datas == null)
                {
                    GetTTSHistoryDatas();
                }
                return datas.Count;
            }
        }

        internal static List<TTSData> GetTTSHistoryDatas()
        {
            // A new list is made on each call, so lists handed out earlier keep their old
            // contents.
            datas = new List<TTSData>();
            string historyPath = Path.Combine(Storage.DocumentRoot, "TTS/History");
            if (!Directory.Exists(historyPath))
            {
                Directory.CreateDirectory(historyPath);
            }
            string[] fileList = Directory.GetFiles(historyPath);
            foreach (string file in fileList)
            {
                DateTime time;
                long fileTime;
                if (long.TryParse(Path.GetFileNameWithoutExtension(file), out fileTime))
                {
                    time = new DateTime(fileTime);
                }

                //datainfo->data
                TTSData data = JsonMapper.ToObject<TTSData>(File.ReadAllText(file));

                //数据判断

                if (data != null && data.role != null && data.setting != null && data.task != null)
                {
                    // Only records with role, setting and task all present are kept; files lacking
                    // any of them are skipped.
                    datas.Add(data);
                }
            }

            return datas;
        }

        internal static void SaveTTSHistoryData(TTSHistoryData data, Action callback = null)
        {
            CoroutineProcessor.Begin(SaveTTSHistory(data, callback), null);
        }
        internal static void SaveTTSHistoryData(TTSData data, Action callback = null)
        {
            CoroutineProcessor.Begin(SaveTTSHistory(data, callback), "创建tts历史记录");
        }

        static IEnumerator SaveTTSHistory(TTSData data, Action callback)
        {
            // Named by the current tick count, the same form the loader tries to parse back from
            // the file name.
            string fileName = DateTime.Now.Ticks + ".json";
            string path = Path.Combine(Storage.DocumentRoot, "TTS/History", fileName);
            // Set before serializing so the file stores its own path, which DeleteTTSHistoryData
            // uses to find it.
            data.historyUrl = path;
            string json = JsonMapper.ToJson(data);
            FileInfo fileInfo = new FileInfo(path);
            if (!fileInfo.Directory.Exists)
            {
                fileInfo.Directory.Create();
            }
            File.WriteAllText(path, json);
            // The cache is reloaded before the one-second wait, so by the time the callback runs
            // it already holds the new record.
            GetTTSHistoryDatas();
            yield return new WaitForSeconds(1);
            if (callback != null) {
                callback.Invoke();
            }
        }
        static IEnumerator SaveTTSHistory(TTSHistoryData data, Action callback)
        {
            string fileName = DateTime.Now.Ticks+ ".json";
            string path = Path.Combine(Storage.DocumentRoot, "TTS/History", fileName);
            // Same scheme as the TTSData overload, but the path goes into FileUrl.
            data.FileUrl = path;
            string json = JsonMapper.ToJson(data);
            FileInfo fileInfo = new FileInfo(path);
            if (!fileInfo.Directory.Exists)
            {
                fileInfo.Directory.Create();
            }
            File.WriteAllText(path, json);
            GetTTSHistoryDatas();
            yield return new WaitForSeconds(1);
            if (callback != null)
            {
                callback.Invoke();
            }
        }

        internal static void DeleteTTSHistoryData(TTSData data)
        {
            // Walks the cache from the last GetTTSHistoryDatas call without changing it, so
            // callers reload afterwards, as TTSHistory.DeleteItem does.
            foreach (var d in datas)
            {
                //通过代码判断删除文件
                if (d.GetHashCode() == data.GetHashCode())
                {
                    // Deletes the path stored in the given record, once for each cached record
                    // whose hash code matches.
                    File.Delete(data.historyUrl);
                }
            }
        }
    }

    /// <summary>
    /// Flat history record holding role name, icon, text and audio address; FileUrl is filled in
    /// when the save coroutine writes it.
    /// </summary>
    public class TTSHistoryData
    {
        public string RoleName;
        public string RoleIcon;
        public string SpeechText;
        public string AudioUrl;
        public string FileUrl;
        public TTSHistoryData() {
            
        }
        public TTSHistoryData(string roleName, string roleIcon, string speechText, string audioUrl) {
            RoleName = roleName;
            RoleIcon = roleIcon;
            SpeechText = speechText;
            AudioUrl = audioUrl;
        }
    }
}
