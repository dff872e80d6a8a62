/*
 * Editor module that manages fonts. It builds TextMeshPro font assets from Unity fonts and caches
 * them by a numeric id, downloads online font files into a fixed folder under Storage.Download,
 * and maps font files to ids derived from their contents. Construction downloads the default font
 * file in the background if it is missing, builds the default TMP asset with id -1 and registers
 * two style presets. BeginDownload records each in-flight download in downloadingTsk, which
 * TestAssetState and QueryDownloadProgress read until CompleteTask removes the entry. CreateInfo
 * works backwards from a font object to its id, then to the file registered for that id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using PeldaRel.Datas;
using PeldaRel.Module.Core;
using PeldaRel.UI;

namespace PeldaRel.Module
{
    internal class FontModuleCenter:EditorModule
    {
        /// <summary>
        /// In-flight downloads keyed by name; an entry exists only between BeginDownload and
        /// CompleteTask.
        /// </summary>
        private Dictionary<string, DownloadFontTsk> downloadingTsk;

        private const string fontsPath = "Fonts/Online";
        private readonly string defaultFontPath;
        private TMP_FontAsset defaultFont;
        private Font defUnityFont;
        /// <summary>
        /// TMP assets by id; id -1 is the default font.
        /// </summary>
        private Dictionary<long, TMP_FontAsset> loadedFonts = new Dictionary<long, TMP_FontAsset>();
        private Dictionary<long, UnityEngine.Font> id2unityfont = new Dictionary<long, UnityEngine.Font>();
        /// <summary>
        /// Maps a font file path to the id CreateUID computed for it.
        /// </summary>
        private Dictionary<string, long> file2uid = new Dictionary<string, long>();

        public Dictionary<string, FontStyleData> fontPresets = new Dictionary<string, FontStyleData>();

        public FontModuleCenter() : base()
        {
            downloadingTsk = new Dictionary<string, DownloadFontTsk>();
            // The default font file lives beside downloaded fonts under
            // Storage.Download/Fonts/Online.
            defaultFontPath = Path.Combine(Storage.Download, fontsPath, "思源黑体.ttf");
            if (!File.Exists(defaultFontPath))
            {
                // The download runs as a coroutine and is not awaited; the TMP default below is
                // built from ResMgr's font straight away.
                CoroutineProcessor.Begin(DownloadDefaultFont(), "下载默认字体");
            }
            createDefaultFont();
            createDefaultFontPreset();
        }

        private IEnumerator DownloadDefaultFont()
        {
            string defaultFontSource = NetworkMgr.At("http://files.fontcdn.example/material/2023/5/15/c59bc8c955317c4f9e740e68c285771d.ttf");
            using (UnityWebRequest request = new UnityWebRequest(defaultFontSource))
            {
                request.downloadHandler = new DownloadHandlerBuffer();
                yield return request.SendWebRequest();
                // On an HTTP or network error nothing is written, so the next construction tries
                // the download again.
                if (request.isHttpError || request.isNetworkError)
                {
                    EvravelDebug.LogError("下载默认字体失败，错误信息如下：\n"+request.error);
                }
                else
                {
                    try
                    {
                        Storage.EnsureFolderByFile(defaultFontPath);
                        File.WriteAllBytes(defaultFontPath, request.downloadHandler.data);
                    }
                    catch (Exception e)
                    {
                        EvravelDebug.LogError("写入默认字体数据异常，异常信息如下：\n"+e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// 创建唯一id,存储,用于区分阿字体，传入的文件路径，应当是字体文件，而不是大字体包文件
        /// </summary>
        public long CreateUID(string file, string salt)
        {
            // A missing file gives 0 and is not cached, so a call made after the file appears
            // computes a real id.
            if (!File.Exists(file))
            {
                return 0; //不存在字体文件，当然为0
            }

            // The cache is keyed by path alone, so the salt only matters on the first call for a
            // given path.
            if (!file2uid.ContainsKey(file))
            {
                byte[] strBytes = System.Text.Encoding.UTF8.GetBytes(salt);
                byte[] fileBytes = File.ReadAllBytes(file);
                byte[] combinedBytes = new byte[fileBytes.Length + strBytes.Length];
                System.Buffer.BlockCopy(fileBytes, 0, combinedBytes, 0, fileBytes.Length);
                System.Buffer.BlockCopy(strBytes, 0, combinedBytes, fileBytes.Length, strBytes.Length);
                byte[] hashBytes;

                using (SHA256 sha256 = SHA256.Create())
                {
                    hashBytes = sha256.ComputeHash(combinedBytes);
                }

                // The id is the first 8 bytes of the SHA-256 digest of the file bytes followed by
                // the UTF-8 salt bytes, read as an Int64 in machine byte order.
                file2uid.Add(file, BitConverter.ToInt64(hashBytes, 0));
            }

            return file2uid[file];
        }

        public TMP_FontAsset GetDefaultFontAsset()
        {
            return defaultFont;
        }

        public UnityFontInfo GetFontInfo(Evravel.AnimizRest.AnimizAssetInfo asset, bool cn)
        {
            UnityFontInfo font = new UnityFontInfo();
            font.CN_Support = cn;
            font.SourceFile = GetSaveNameForFontAsset(asset);
            font.DisplayName = asset.name;
            return font;
        }

        public AnimizAssetState TestAssetState(Evravel.AnimizRest.AnimizAssetInfo fontAsset)
        {
            // Checks run in order: null gives Unknow, an in-flight download wins over any partial
            // file on disk, then the file's presence decides between Ready and Notdownload.
            if (fontAsset == null)
            {
                return AnimizAssetState.Unknow;
            }
            var name = fontAsset.name;

            if (downloadingTsk.ContainsKey(name))
            {
                return AnimizAssetState.Downloading;
            }
            else
            {
                var hasFile = File.Exists(GetSaveNameForFontAsset(fontAsset));
                if (!hasFile)
                {
                    return AnimizAssetState.Notdownload;
                }
                return AnimizAssetState.Ready;
            }
        }

        internal void BeginDownload(PeldaRel.UI.FontSelectorPopupItem item)
        {
            var fullname = GetSaveNameForFontAsset(item.Data);
            string uid = item.name;
            // A file already on disk completes at once without a request.
            if (File.Exists(fullname))
            {
                item.OnDownloadFinished(item.Data);
            }
            else
            {
                // A second request under the same key while one is running is ignored, and only
                // the first item is notified.
                if (!downloadingTsk.ContainsKey(uid))
                {
                    Storage.EnsureFolder(Path.GetDirectoryName(fullname));
                    var url = item.Data.url;
                    var data = item.Data;
                    var request = new UnityWebRequest(url);
                    // DownloadHandlerFile writes the response straight to the final path, so a
                    // partial file can exist while the download runs.
                    request.downloadHandler = new DownloadHandlerFile(fullname);
                    var tsk = new DownloadFontTsk()
                    {
                        Data = data,
                        Item = item,
                        Request = request,
                    };
                    downloadingTsk.Add(uid, tsk);
                    var req = request.SendWebRequest();
                    // completed also fires on network or HTTP errors. A failed download has its
                    // partial file removed before the item is told the download ended.
                    req.completed += (ope) =>
                     {
                         if (request.isHttpError || request.isNetworkError)
                         {
                             EvravelDebug.LogError("下载字体失败，错误信息如下：\n" + request.error);
                             try
                             {
                                 request.downloadHandler.Dispose();
                                 if (File.Exists(fullname))
                                 {
                                     File.Delete(fullname);
                                 }
                             }
                             catch (Exception e)
                             {
                                 EvravelDebug.LogError("删除字体数据异常，异常信息如下：\n" + e.Message);
                             }
                         }
                         CompleteTask(tsk);
                     };
                }
            }
        }

        public TMP_FontAsset GetTMPFont(UnityEngine.Font source, string displayName, long id)
        {
            // The first call for an id wins; later calls return the cached asset and ignore source
            // and displayName.
            if (!loadedFonts.ContainsKey(id))
            {
                var unity = CreateFont(source);
                unity.name = displayName;
                loadedFonts.Add(id, unity);
                id2unityfont.AddOrCover(id, source);
            }
            return loadedFonts[id];
        }

        private static TMP_FontAsset CreateFont(UnityEngine.Font ufont)
        {
            // Uses sampling size 68, padding 10, SDF anti-aliased rendering, a 1024x1024 atlas and
            // dynamic population, so glyphs are added to the atlas as text needs them.
            TMP_FontAsset tmpFont = TMP_FontAsset.CreateFontAsset(ufont, 68, 10, UnityEngine.TextCore.LowLevel.GlyphRenderMode.SDFAA, 1024, 1024, AtlasPopulationMode.Dynamic);
            tmpFont.name = ufont.name;
            return tmpFont;
        }

        private void createDefaultFontPreset()
        {
            fontPresets.Add("标准-简约", FontStyleData.Template_TMPro_SDF_Mobile());
            fontPresets.Add("标准", FontStyleData.Template_TMPro_SDF());
        }

        /// <summary>
        /// 创建字体资产
        /// </summary>
        private void createDefaultFont()
        {
            defUnityFont= ResMgr.DefaultFontUnity;
            defaultFont = GetTMPFont(defUnityFont, "默认字体", -1);
        }

        private void CompleteTask(DownloadFontTsk tsk)
        {
            var uid = tsk.Data.name;
            // Runs after both successful and failed downloads; removing the entry lets
            // TestAssetState report the file state again and allows a new BeginDownload.
            downloadingTsk.Remove(uid);
            tsk.Item.OnDownloadFinished(tsk.Data);
        }

        internal float QueryDownloadProgress(Evravel.AnimizRest.AnimizAssetInfo data)
        {
            var uid = data.name;
            if (downloadingTsk.ContainsKey(uid))
            {
                var tsk = downloadingTsk[uid];
                var rate = tsk.Request.downloadProgress;
                // When UnityWebRequest reports 0, progress falls back to downloaded bytes over a
                // total read once from a vendor content-length response header, e.g. 512000 of
                // 1024000 bytes gives 0.5.
                if (rate == 0)
                {
                    var request = tsk.Request;
                    if (tsk.total == 0)
                    {
                        var len = request.GetResponseHeader("X-Upyun-Content-Length");
                        if (!string.IsNullOrEmpty(len))
                        {
                            // A header that fails to parse leaves total at 0, so the next query
                            // reads it again.
                            double.TryParse(len, out var total);
                            tsk.total = total;
                        }
                    }

                    if (tsk.total != 0)
                    {
                        return (float)(request.downloadedBytes / tsk.total);
                    }
                }
                return rate;
            }
            // An unknown name logs an error and reports 0.
            EvravelDebug.LogError("没有找到对应的下载记录");
            return 0;
        }

        public void CreateSnapshotWithText(TMP_Text text)
        {
        }

        /// <summary>
        /// 下载文件保存的路径
        /// </summary>
        public static string GetSaveNameForFontAsset(Evravel.AnimizRest.AnimizAssetInfo fontAsset)
        {
            if (fontAsset == null)
            {
                return string.Empty;
            }
            // The saved file takes the font's name with the extension of its URL, inside
            // Storage.Download/Fonts/Online.
            var thumb_ext = Path.GetExtension(fontAsset.url);
            return Storage.EnsureExtension(Path.Combine(Path.Combine(Storage.Download, fontsPath), fontAsset.name), thumb_ext);
        }

        internal FontInfo CreateInfo(TMP_FontAsset font)
        {
            if (font == null) font = defaultFont;
            // FirstOrDefault yields a pair with a null Value when no asset matches, which leaves
            // the id at -1.
            var uid = loadedFonts.Where((kvp) => kvp.Value == font).FirstOrDefault();
            long resultid = -1;
            if (uid.Value != null)
            {
                resultid = uid.Key;
            }
            // The id is then matched back to a file registered by CreateUID; without a match,
            // FontInfo.Default is returned.
            string key = file2uid.Where((kvp) => kvp.Value == resultid).FirstOrDefault().Key;
            if (string.IsNullOrWhiteSpace(key))
            {
                return FontInfo.Default;
            }
            return new FontInfo()
            {
                DefaultSize = 20,
                DisplayName = font.name,
                FontFile = key, //文件名，字体名字由displayname组成
                FontName = font.name,
                thumbnail = "",
                uid = resultid,
            };
        }

        internal FontInfo CreateInfo(UnityEngine.Font font)
        {
            // Same lookup through id2unityfont, but with no fallback: an unmatched id leaves
            // FontFile null and uid -1 in the returned info.
            if (font == null) font = defUnityFont;
            var uid = id2unityfont.Where((kvp) => kvp.Value == font).FirstOrDefault();
            long resultid = -1;
            if (uid.Value != null)
            {
                resultid = uid.Key;
            }
            string key = file2uid.Where((kvp) => kvp.Value == resultid).FirstOrDefault().Key;
            return new FontInfo()
            {
                DefaultSize = 20,
                DisplayName = font.name,
                FontFile = key, //文件名，字体名字由displayname组成
                FontName = font.name,
                thumbnail = "",
                uid = resultid,
            };
        }

        internal Texture2D GetTexture(string texID)
        {
            return null;
        }
    }
}
