/*
 * Opens the project whose path another scene put in the static markAsToLoad field, then moves on
 * to the editor scene. If the path is empty or the file is missing, it shows a message and returns
 * to the home scene after 3 seconds. Otherwise a coroutine checks the file on a worker thread to
 * see whether it is a zip archive, then has VisionSceneHelper decompress and load it. If the file
 * is not a zip, or loading reports a fault, the code logs the path, shows a topmost message box
 * and returns home.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.Common;

namespace PeldaRel.Decomposing
{
    public class ProjectExtra : MonoBehaviour
    {
        /// <summary>
        /// One-shot switch: when true, the next successful load does not record the opened file as
        /// the save file name, and the load then resets it to false.
        /// </summary>
        public static bool ClearOnNextLoad = false;

        /// <summary>
        /// Full path of the project file the next Start should open; empty means nothing was
        /// requested.
        /// </summary>
        public static string markAsToLoad = string.Empty;

        [SerializeField]
        private Text title;
        [SerializeField]
        private UguiTextLogger loger;

        private void Start()
        {
            if (string.IsNullOrEmpty(markAsToLoad) || !File.Exists(markAsToLoad))
            {
                title.text = "未找到项目";
                loger.LogError("未找到项目文件或者文件不正确");
                // The delay lets the error text stay on screen for 3 seconds before the home scene
                // loads.
                CoroutineProcessor.Begin(() => SceneMgr.LoadHome(), 3f, "");
            }
            else
            {
                CoroutineProcessor.Begin(AsyncDecompressAndLoadScene(), true, "Decompress VScene File");
            }
        }

        private System.Collections.IEnumerator AsyncDecompressAndLoadScene()
        {
            this.title.text = ("请稍候, 项目加载中");
            this.loger.Log("请稍候>...");
            var zipFile = markAsToLoad;
            // Cleared right away so that a later entry into this scene without a new path shows
            // not-found instead of reopening the same file.
            markAsToLoad = string.Empty;// clear existed value
            var isZip = false;
            var finished = false;
            // Any exception from IsZipFile is swallowed and leaves isZip false, so an unreadable
            // file takes the unsupported-file path below instead of failing the coroutine.
            _ = System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    isZip = Ionic.Zip.ZipFile.IsZipFile(zipFile);
                }
                catch
                {
                }

                finished = true;
            });

            this.loger.Log("文件校验中,请稍后");
            // Polls once per frame so the UI keeps drawing while the worker thread reads the file
            // header.
            while (!finished)
            {
                yield return new WaitForEndOfFrame();
            }
            if (isZip)
            {
                this.loger.Log("校验文件完毕,准备加载内容");
                bool extraContentFault = false;
                // The fault callback only sets a flag, and the flag is read after the nested
                // coroutine has finished.
                yield return VisionSceneHelper.AsyncDecompressAndLoadScene(zipFile, log => this.loger.Log(log),
                        () => extraContentFault = true);
                if (!extraContentFault)
                {
                    // The flag is reset on every successful load, whether or not the name was
                    // recorded, so it covers a single load.
                    if (!ClearOnNextLoad)
                    {
                        SLModule.SetSaveFileName(zipFile);
                    }
                    ClearOnNextLoad = false;
                    SceneMgr.LoadEditorWithCache();
                    yield break;
                }
            }

            // 不支持的文件类型 或 加载出错
            var msg = "您正在尝试打开不支持的文件";
            // Reached both for non-zip files and for zip files whose content failed to load, so
            // both get the same unsupported-file message.
            EvravelDebug.Exception(new Ionic.Zip.BadCrcException(msg));
            EvravelDebug.LogError(zipFile);
            HinxCor.Win32.MessageBox.ShowTopMost(msg);
            SceneMgr.LoadHome();
        }
    }
}
