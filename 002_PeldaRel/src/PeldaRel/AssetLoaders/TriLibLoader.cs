/*
 * Queues 3D model files and loads them one at a time through TriLib, driven by a single coroutine.
 * The Push overloads wrap a file and its source info into a task, normalise it and enqueue it,
 * then start the coroutine if none is running. The coroutine reads each file into memory and hands
 * it to the zip or fbx loader. The progress callback finishes a task at progress 1: it caches the
 * loader context by file path and instantiates a clone of its root. isLoading and currentLoading
 * are shared between the coroutine and the callbacks, so only one task is in flight at a time.
 */
using Ionic.Zip;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using TriLibCore;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace PeldaRel.AssetLoaders
{
    public class trilibloader
    {
        public bool IsLoading => isLoading;

        /// <summary>
        /// Set true just before a task starts. It is cleared by _onDone when a clone is created, or
        /// by _onFailure. The coroutine waits on it before dequeuing the next task.
        /// </summary>
        private bool isLoading;
        private Queue<trilibLoadingTsk> tsks;
        /// <summary>
        /// TriLib callbacks get no task argument, so every callback reports to this field. It is
        /// assigned before each load starts and must not change while a load runs.
        /// </summary>
        private trilibLoadingTsk currentLoading;
        /// <summary>
        /// Maps a file path to its loader context, filled by onProgress. A later task for the same
        /// path skips loading and clones the cached, inactive root.
        /// </summary>
        private Dictionary<string, AssetLoaderContext> loadedobjects;
        private GameObject trilibRoot;

        /// <summary>
        /// 一些会异步加载的对象
        /// </summary>
        public trilibloader()
        {
            trilibRoot = new GameObject("[Loaded Objects]");
            tsks = new Queue<trilibLoadingTsk>();
            loadedobjects = new Dictionary<string, AssetLoaderContext>();
        }

        /// <summary>
        /// 推送一个异步加载任务, 目前适用于场景中添加模型使用.
        /// </summary>
        /// <param name="file"></param>
        /// <param name="formats"></param>
        /// <param name="source"></param>
        /// <param name="data"></param>
        public void Push(string file, string formats, VisionStaticObjectInfo source, TransformData data)
        {
            // onFinished is set here, so on success _onDone passes the clone to it instead of
            // deploying it through SceneRoot. On failure it receives null, and the `if (go)` guard
            // skips the transform write.
            Push(new trilibLoadingTskVisionStaticObjectInfo()
            {
                file = file,
                formats = formats,
                source = source,
                name = source.Name,
                onFinished = (go) => { if (go) data.WriteToTransform(go.transform); }
            });
        }

        /// <summary>
        /// Without onFinished, a successful load is deployed through SceneRoot.Deploy.
        /// </summary>
        public void Push(string file, string formats, VisionStaticObjectInfo source)
        {
            Push(new trilibLoadingTskVisionStaticObjectInfo()
            {
                file = file,
                formats = formats,
                source = source,
                name = source.Name
            });
        }

        /// <summary>
        /// Same as the VisionStaticObjectInfo overload, but the name comes from source.name.
        /// </summary>
        public void Push(string file, string formats, Evravel.AnimizRest.AnimizAssetInfo source, TransformData data)
        {
            Push(new trilibLoadingTskAnimizAssetInfo()
            {
                file = file,
                formats = formats,
                source = source,
                name = source.name,
                onFinished = (go) => { if (go) data.WriteToTransform(go.transform); }
            });
        }

        public void Push(string file, string formats, Evravel.AnimizRest.AnimizAssetInfo source)
        {
            Push(new trilibLoadingTskAnimizAssetInfo()
            {
                file = file,
                formats = formats,
                source = source,
                name = source.name
            });
        }

        /// <summary>
        /// ensureTask may rewrite the name and formats before the task is queued. The coroutine
        /// starts only when `loading` is null. It nulls `loading` again when the queue drains, so a
        /// later Push starts a fresh run, while a Push during a run only enqueues.
        /// </summary>
        public void Push(trilibLoadingTsk tsk)
        {
            ensureTask(tsk);
            tsks.Enqueue(tsk);
            if (loading == null)
            {
                loading = LoadQueuedLoadingTskAsync();
                CoroutineProcessor.Begin(loading, "加载文件中");
            }
        }

        /// <summary>
        /// Normalises a task in place. A name with path separators is cut to its file name, so
        /// "models/chair.fbx" becomes "chair.fbx". Empty formats are sniffed from the file. When
        /// the file is missing, the method logs and returns before either check.
        /// </summary>
        private void ensureTask(trilibLoadingTsk tsk)
        {
            if (!File.Exists(tsk.file))
            {
                EvravelDebug.LogError("不存在的文件, 无法加载:" + tsk.file + " , name = " + tsk.name);
                return;
            }

            if (tsk.name.Contains("/") || tsk.name.Contains("\\"))
            {
                EvravelDebug.LogWarning("处理的对象名称中包含了路径, 这是不正确的.");
                tsk.name = Path.GetFileName(tsk.name);
            }

            if (string.IsNullOrEmpty(tsk.formats))
            {
                EvravelDebug.LogError("处理对象的格式信息不能为空");
                tsk.formats = GetFileFormats(tsk.file);
            }
        }

        private IEnumerator loading;

        private IEnumerator LoadQueuedLoadingTskAsync()
        {
            // The progress bar is opened once per run and cleared after the queue is empty.
            PeldaRelEditor.Editor.Utility.DisplayProgressBar("文件加载中", "准备中", 0);

            while (tsks.Count > 0)
            {
                while (isLoading) yield return new WaitForEndOfFrame();

                // Dequeued only after the previous load cleared isLoading, so currentLoading is
                // not swapped under running callbacks.
                var tsk = tsks.Dequeue();
                currentLoading = tsk;

                // Cache hit: DoneWith(true) clones the cached root again without calling TriLib,
                // and the loop moves on.
                if (loadedobjects.ContainsKey(tsk.file))
                {
                    DoneWith(true, tsk.file);
                    if (tsk.Complete != null) Program.SafeRun(tsk.Complete, "完成");
                    continue;
                }

                try
                {
                    // Set before loading starts, so failures inside beginProcessingTsk go through
                    // onError, which resets the flag via _onFailure.
                    isLoading = true;
                    //开始处理
                    beginProcessingTsk(tsk);
                        
                }
                catch (Exception e)
                {
                    // Exceptions from reading the file or starting the loader are routed to
                    // onError. That fails the current task, and the task's Complete still runs.
                    Program.SafeRun<Exception>(onError, e, "安全运行的时候发生了错误");
                    EvravelDebug.LogError("加载内容失败啦." + tsk?.file);
                    Program.HandleException(e);
                    if (tsk.Complete != null) Program.SafeRun(tsk.Complete, "完成");
                    continue;
                }


                while (!tsk.assetLoaderContext.Completed) yield return new WaitForEndOfFrame();

                // Complete runs once TriLib marks the context completed. The following wait keeps
                // the next task from starting until progress reaches about 1 or the task ended.
                if (tsk.Complete != null) Program.SafeRun(tsk.Complete, "完成");

                while (currentLoading.progress < 0.99999f && isLoading) yield return new WaitForEndOfFrame();

                yield return new WaitForSeconds(0.125f);
            }


            // Clearing this lets the next Push start a new coroutine.
            loading = null;
            PeldaRelEditor.Editor.Utility.DisplayProgressBar("文件加载中", "结束", 1);
            PeldaRelEditor.Editor.Utility.ClearProgressBar();

        }

        /// <summary>
        /// The whole file is copied into a MemoryStream, and the FileStream is closed by the using
        /// block before TriLib reads. Formats are lowercased, so "FBX" matches the "fbx" case.
        /// </summary>
        private void beginProcessingTsk(trilibLoadingTsk tsk)
        {
            var overkey = tsk.formats?.ToLower();
            AssetLoaderOptions config = null;
            MemoryStream ms = new MemoryStream();
            using (FileStream fs = File.OpenRead(tsk.file))
            {
                fs.CopyTo(ms);
            }
            ms.Position = 0;

            switch (overkey)
            {
                case "zip":
                    {
                        tsk.assetLoaderContext = AssetLoaderZip.LoadModelFromZipStream(
                            ms, onObjectLoaded, onMaterialLoaded, onProgress, onError, null, config, null, "zip", false, tsk.name, null);
                        break;
                    }
                case "fbx":
                    {
                        // The source file's directory is passed to the loader along with the
                        // stream.
                        var dir = Path.GetDirectoryName(tsk.file);
                        tsk.assetLoaderContext =
                            AssetLoader.LoadModelFromStream(ms, tsk.name, overkey,
                            onObjectLoaded, onMaterialLoaded, onProgress, onError,
                            null, config, null, false, null, false, dir);
                        break;
                    }
                default:
                    // Formats other than zip and fbx are only logged here.
                    EvravelDebug.LogError("无法加载的3D模型格式:[" + overkey + "]");
                    break;
            }


            onObjectLoaded(tsk.assetLoaderContext);



        }

        /// <summary>
        /// The file argument is used only on success; failure callers pass "".
        /// </summary>
        private void DoneWith(bool su, string file)
        {
            if (su) _onDone(file);
            else _onFailure();
        }

        /// <summary>
        /// Forces progress to 1 so the coroutine's progress wait ends. The "title"/"unknow"
        /// defaults stay if reading the name throws. When onFinished exists it gets null, and the
        /// method returns before clearing the progress bar.
        /// </summary>
        private void _onFailure()
        {
            isLoading = false;
            currentLoading.progress = 1;
            string title = "title";
            string format = "unknow";
            try
            {
                title = Path.GetFileName(currentLoading.file);
                format = currentLoading?.formats;
            }
            catch { }
            var info = "模型导入失败..." + title + ",格式是" + format;
            currentLoading?.onError?.Invoke(info);
            if (currentLoading.onFinished != null) //正确报告异常状态
            {
                currentLoading.onFinished(null);
                return;
            }
            PeldaRelEditor.Editor.Utility.ClearProgressBar();
        }

        /// <summary>
        /// The cache entry for the file must exist; onProgress or an earlier load added it. A clone
        /// is used so the cached root stays inactive and reusable. ContextSyncBehaviour ties the
        /// clone to its context and task.
        /// </summary>
        private void _onDone(string file)
        {
            var so = loadedobjects[file];
            var original = so.RootGameObject;
            if (original != null)
            {
                GameObject go = GameObject.Instantiate(original);
                go.gameObject.SetActive(true);
                var syncHandle = go.RawComponent<ContextSyncBehaviour>();
                syncHandle.context = so;
                syncHandle.Source = currentLoading;
                EvravelDebug.TODO("测试材质之类的内容;记录该对象的源头");
                go.name = currentLoading.name;
                //完成事件 处理方式
                if (currentLoading.onFinished != null)
                    currentLoading.onFinished(go);
                else
                    PeldaRelEditor.Editor.SceneRoot.Deploy(go, currentLoading);

                //下一个
                isLoading = false;
            }
            else _onFailure();
        }

        private void onObjectLoaded(AssetLoaderContext obj)
        {
        }

        /// <summary>
        /// Unwraps the TriLib error to its inner exception and uses the Exception overload.
        /// </summary>
        private void onError(IContextualizedError obj)
        {
            onError(obj?.GetInnerException());
        }

        /// <summary>
        /// Fails the current task first, then passes a non-null exception to the task's
        /// onException.
        /// </summary>
        private void onError(Exception e)
        {
            DoneWith(false, "");
            if (e != null)
                currentLoading.onException?.Invoke(e);
        }

        /// <summary>
        /// Reports progress to the task's callback, or to a global bar. At exactly 1 the task
        /// finishes. A null root fails it. Otherwise the context is cached, replacing any earlier
        /// one for the same path. The original root is hidden, so only clones appear, and
        /// DoneWith(true) clones it.
        /// </summary>
        private void onProgress(AssetLoaderContext context, float progress)
        {
            if (currentLoading.onProgressed != null)
                currentLoading.onProgressed("导入" + currentLoading.name + "中", progress);
            else
                PeldaRelEditor.Editor.Utility.DisplayProgressBar("导入模型中...", currentLoading.name, progress);

            currentLoading.progress = progress;

            if (progress == 1)
            {
                if (context.RootGameObject == null)
                {
                    EvravelDebug.LogError("3D对象加载完成, 但是空对象, " + currentLoading?.file + "#");
                    DoneWith(false, "");
                    return;
                }

                loadedobjects.AddOrCover(currentLoading.file, context);
                context.RootGameObject.SetActive(false);

                DoneWith(true, currentLoading.file);
            }
        }

        private void onMaterialLoaded(AssetLoaderContext obj)
        {
        }

        public override string ToString()
        {
            return "";
        }


        /// <summary>
        /// The FBX header test runs before the zip test. If neither matches, the error is logged
        /// and "zip" is returned as the default.
        /// </summary>
        public static string GetFileFormats(string file)
        {
            string format = "zip";
            if (headerContainsFbx(file)) format = "fbx";
            else if (ZipFile.IsZipFile(file)) format = "zip";
            else EvravelDebug.LogError("UNKNOW FORMAT");
            return format;
        }

        /// <summary>
        /// 打开文件, 如果存在"fbx"或者"FBX"
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private static bool headerContainsFbx(string file)
        {
            // Reads up to the first 23 bytes as lowercase ASCII and looks for "fbx". A missing
            // file or any read error gives false.
            if (!File.Exists(file)) return false;
            try
            {
                using (var stream = File.OpenRead(file))
                {
                    byte[] data = new byte[23];
                    stream.Read(data, 0, data.Length);
                    var str = Encoding.ASCII.GetString(data).ToLower();
                    return str.Contains("fbx");
                }
            }
            catch
            {
            }
            return false;
        }
    }
}
