/*
 * Imports a PowerPoint file through a remote conversion service as a chain of Unity coroutines:
 * login check, session and upload policy, upload, polling the conversion, downloading the result
 * zip, extracting it, then inserting slide images into the current board. Steps pass data through
 * the shared LoadPPTTask, in its secssion and Args fields, so each expects the previous one to
 * have stored its result. Blocking network and zip work runs on a background Thread while the
 * coroutine polls flags shared with it. A failing step logs, calls OnError and OnCancelled, and
 * sets Status to Cancelled or Error.
 */
using System.Collections;
using System.IO;
using System.Threading;
using LitJson;
using Evravel;
using Evravel.Plugins.PPT;
using UnityEngine;
using PeldaRel;
using PeldaRel.Common;

namespace PeldaRel.PowerPoint
{
    public static class PowerPointResolvFlow
    {
        /// <summary>
        /// Latest upload progress from the upload callback; one static value shared by every task
        /// and read by ProcessingUploading on each poll.
        /// </summary>
        private static float _uploadProgress;
        /// <summary>
        /// A static constructor runs before the class is first used, so the progress hook is in
        /// place before any upload starts; the assignment replaces whatever handler was set before.
        /// </summary>
        static PowerPointResolvFlow()
        {
            Evravel.UpLoad.AliPostSharp.onUploadProgress = onAliyunUtilProgressed;
        }
        private static void onAliyunUtilProgressed(float value) => _uploadProgress = value;

        /// <summary>
        /// Resolves both paths and tests the prefix; the trailing separator keeps a sibling such as
        /// C:\ppt2 from matching the root C:\ppt. Example: base C:\ppt with ..\x.png resolves to
        /// C:\x.png, which is outside, so false. An empty relativePath resolves to the folder
        /// itself without the separator, so it also returns false.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string relativePath)
        {
            string root = Path.GetFullPath(baseFolder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(Path.Combine(baseFolder, relativePath));
            return full.StartsWith(root, System.StringComparison.OrdinalIgnoreCase);
        }
        
        /// <summary>
        /// First step: resets Status to None, waits one frame, then sets Logined or cancels the
        /// task when no user is signed in.
        /// </summary>
        public static IEnumerator ValidateLogin(LoadPPTTask task)
        {
            task.Status = LoadStatus.None;
            yield return null;
            
            if(!AccountCenter.IsLogin)
            {
                task.Status = LoadStatus.Cancelled;
                Program.SafeRun(task.OnLog, $"用户未登录");
                task.OnError("用户未登录，请先登录后再重新导入PPT。");
                task.OnCancelled();
                yield break;
            }
            task.Status = LoadStatus.Logined;
        }

        public static IEnumerator ProcessingPolicy(LoadPPTTask task)
        {
            yield return null;
            string uid = AccountCenter.User.ID.ToString();
            try
            {
                // Fills the session's ts, token and sid through out parameters; later requests
                // reuse ts and token.
                PPT2IMG.GET_INIT(uid, out task.secssion.ts, out task.secssion.token, out task.secssion.sid);
            }
            catch (System.Exception ex)
            {
                task.OnLog(ex.Message);
                task.OnError("身份验证失败，请稍后重试。");
                task.OnCancelled();
                task.Status = LoadStatus.Cancelled;
                yield break;
            }

            task.Status = LoadStatus.Policy;
            yield return null;

            Program.SafeRun(task.OnLog, $"正在获取策略...");
            yield return new WaitForEndOfFrame();
            
            Evravel.UpLoad.GetPolicyResponse policy = null;
            string step_error = "";
            bool is_policy_valid = false, is_policy_complete = false;
            // The policy request blocks, so it runs on a worker thread; the captured policy,
            // step_error and the two flags are the only channel back to the coroutine.
            new Thread(() =>
            {
                try
                {
                    policy = PPT2IMG.GET_POLICY_RESPONSE(task.Args.ppt_file, task.secssion.ts, task.secssion.token);
                    if (!string.Equals(policy.code.ToLower(), "ok"))
                    {
                        step_error = $"策略错误:" + policy.msg;
                    }
                    else
                    {
                        step_error = "获取策略完成";
                        is_policy_valid = true;
                    }
                }
                catch (System.Exception ex)
                {
                    step_error = ex.Message;
                }
                is_policy_complete = true;

            }).Start();

            // loged holds the last message written, so each step_error text is logged once rather
            // than on every 0.2 s poll.
            string loged = "";
            while (!is_policy_complete)
            {
                yield return new WaitForSeconds(0.2f);

                // This check runs after each wait and before the loop condition, so a message set
                // just before the thread finishes is still logged.
                if (!string.Equals(loged, step_error))
                {
                    loged = step_error;
                    Program.SafeRun(task.OnLog, loged);
                }
            }

            if (!is_policy_valid)
            {
                Program.SafeRun(task.OnLog, $"策略无效");

                task.OnError("获取PPT导入策略失败，请检查网络后重试。");
                task.OnCancelled();
                task.Status = LoadStatus.Cancelled;
                yield break;
            }
            
            // Stored for ProcessingUploading, which reads data.status and data.taskId from it; on
            // the failure path above it stays unset.
            task.secssion.policy = policy;
        }

        public static IEnumerator ProcessingUploading(LoadPPTTask task)
        {
            yield return null;
            task.Status = LoadStatus.Uploading;
            var policy = task.secssion.policy;

            // The status picks the upload path below; it is lowercased so the switch cases match
            // whatever case the service sends.
            var status = policy?.data?.status;
            status = status.ToLower();
            string task_id = "";
            bool is_upload_complete = false;
            
            Program.SafeRun(task.OnLog, $"正在上传文件..." + policy.data.ToJson());

            string upload_log = "";
            // Posting the file blocks, so it runs on a worker thread; task_id and upload_log are
            // written there and read by the polling loop.
            new Thread(() =>
            {
                try
                {
                    switch (status)
                    {
                        // Posts the file and takes TaskId from the JSON reply only when its
                        // Status, compared in lower case, is ok.
                        case "upload":
                            var strPolicyResult = PPT2IMG.POST_FILE(task.Args.ppt_file, policy);
                            var r = JsonMapper.ToObject(strPolicyResult);
                            string str = ((string)r["Status"]).ToLower();
                            if (str == "ok")
                            {
                                task_id = (string)r["TaskId"];
                            }
                            else
                            {
                                upload_log = $"策略返回错误:" + strPolicyResult;
                            }
                            break;

                        // An existing task for this file reuses its taskId and no upload happens.
                        case "completed":
                        case "created":
                            task_id = policy.data.taskId;
                            upload_log = $"Task Already Exist, Continue.";
                            break;
                        // Any other status leaves task_id empty, which cancels the task after the
                        // loop.
                        default:
                            upload_log = $"Unknown status (" + status + "), skip upload";
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    upload_log = ex.Message;
                }
                is_upload_complete = true;

            }).Start();

            string post_log = "";
            // Every 0.2 s forwards the shared upload progress to the task and logs upload_log when
            // it has changed.
            while (!is_upload_complete)
            {
                var progress = _uploadProgress;
                EvravelDebug.Log($"上传进度：{progress}%");
                task.OnUploadProgress(progress);
                if (!string.Equals(post_log, upload_log))
                {
                    post_log = upload_log;
                    Program.SafeRun(task.OnLog, post_log);
                }
                    
                yield return new WaitForSeconds(0.2f);
            }

            // A non-empty task_id is the only success signal; Status stays Uploading and the id
            // goes to ProcessingConverting.
            if (!string.IsNullOrWhiteSpace(task_id))
            {
                task.Status = LoadStatus.Uploading;
                task.secssion.task_id = task_id;
            }
            else
            {
                Program.SafeRun(task.OnLog, $"TaskID is null, skip upload");
                task.OnError("PPT上传失败，请检查网络后重试。");
                task.OnCancelled();
                task.Status = LoadStatus.Cancelled;
                yield break;
            }
        }

        /// <summary>
        /// Polls the conversion status on the main thread every 0.5 s for at most 30 s of
        /// Time.time, which follows Unity's time scale.
        /// </summary>
        public static IEnumerator ProcessingConverting(LoadPPTTask task)
        {
            yield return null;
            task.Status = LoadStatus.WaitingForConvert;
            string task_id = task.secssion.task_id;
            Program.SafeRun(task.OnLog, "等待服务器返回结果");

            float timeout = Time.time + 30f;
            Evravel.UpLoad.OSSUploadResponse exited = null;
            Program.SafeRun(task.OnLog, $"Server In query.");
            bool is_server_finished = false;
            while (!is_server_finished && timeout > Time.time)
            {
                yield return new WaitForSeconds(0.5f);
                // GET_STATUS is called directly here, so each request blocks the frame it runs in.
                string res = Evravel.UpLoad.Upload.GET_STATUS(task_id, task.secssion.ts, task.secssion.token);
                Program.SafeRun(task.OnLog, res);
                // A reply that is not JSON is only logged, and polling goes on until the deadline.
                if (VisionHelper.IsJson(res))
                {
                    exited = res.ToObject<Evravel.UpLoad.OSSUploadResponse>();
                    var status = exited.data.status;
                    /**
                    创建：Created，创建成功后即为该状态，即排队中的状态。
                    执行中：Running，进入执行中状态后，progress含义为执行中的任务进度。
                    失败：Failed，可见reason。
                    成功：Completed，进度100%，结果地址在url上。
                    已取消：Cancelled，任务被取消，通常为处于排队中的时候，被发起删除。
                    已删除：Deleted，已确认删除后的状态。
                    **/
                    switch (status)
                    {
                        case "Running":
                        case "Created":
                        case "Assinged":
                            Program.SafeRun(task.OnLog, $"{status} ...{exited.data.progress}%");
                            task.OnConvertProgress(exited.data.progress);
                            break;
                        // Failed and Deleted end polling; whether the task succeeded is then
                        // judged only by whether a url came back.
                        case "Failed":
                        case "Deleted":
                            Program.SafeRun(task.OnLog, "TASK WAS " + status);
                            is_server_finished = true;
                            break;
                        case "Completed":
                            Program.SafeRun(task.OnLog, "UPLOAD SUCCESS");
                            is_server_finished = true;
                            break;
                        default:
                            Program.SafeRun(task.OnLog, $"{status}... {exited.data.progress}%");
                            task.OnConvertProgress(exited.data.progress);
                            break;
                    }
                }
                else
                {
                    Program.SafeRun(task.OnLog, res);
                }
            }
            
            Program.SafeRun(task.OnLog, "Result received");

            // The deadline is checked first; otherwise a missing response or an empty data.url
            // counts as failure, so a Failed or Deleted task ends here as an error.
            if (timeout <= Time.time)
            {
                Program.SafeRun(task.OnLog, "转换超时, 任务结束");
                task.OnError("PPT转换超时，请检查网络后重试。");
                task.Status = LoadStatus.Error;
                task.OnTimeout();
                task.OnCancelled();
                yield break;
            }
            else if (exited == null || string.IsNullOrWhiteSpace(exited.data.url))
            {
                Program.SafeRun(task.OnLog, "转换失败, 任务结束, 但是没有获取到云转换结果");
                task.OnError("PPT转换失败，请检查网络后重试。");
                task.Status = LoadStatus.Error;
                task.OnCancelled();
                yield break;
            }
            
            task.secssion.exit_response = exited;
        }

        public static IEnumerator ProcessingDownloading(LoadPPTTask task)
        {
            yield return null;
            task.Status = LoadStatus.Downloading;
            string downloadUrl = task.secssion.exit_response.data.url;
            Program.SafeRun(task.OnLog, "转换完成, 开始下载内容:" + downloadUrl);
            string pptServerExportFolderRrl = downloadUrl;
            // The url is taken to end with a separator: dropping its last character and taking the
            // last segment gives the folder name. Example: a url ending in /exports/job42/ gives
            // job42, the zip is fetched from that url plus info.zip and saved as job42.zip under
            // Storage.Download/PowerPoint.
            string folderName = Path.GetFileName(pptServerExportFolderRrl.Substring(0, pptServerExportFolderRrl.Length - 1));
            string download_url = pptServerExportFolderRrl + "info.zip";
            string saveLocation = Path.Combine(Storage.Download, "PowerPoint");
            bool download_su = false;
            string download_result = "";
            bool download_callback = false;

            var msgs = new System.Collections.Generic.Queue<string>();
            // Download callback; download_callback is the flag the wait loop below watches, and
            // filePathOrURL becomes zip_package on success or is logged on failure.
            void cb(bool success, string filePathOrURL)
            {
                download_callback = true;
                download_su = success;
                download_result = filePathOrURL;
            }
            void progress(string msg, float p)
            {
                task.OnDownloadProgress(p);
                msgs.Enqueue(msg);
            }

            string fileName = folderName + ".zip";
            var test_path = Path.Combine(saveLocation, fileName);
            // A zip already saved under that name is reused and the download skipped;
            // target_folder is set the same way as after a fresh download.
            if(File.Exists(test_path))
            {
                task.Args.zip_package = test_path;
                task.Args.target_folder = saveLocation + "/"+ folderName;
                yield break;
            }
            
            DownloadMgr.DownloadTo(download_url, saveLocation, cb, progress, fileName);

            do
            {
                yield return new WaitForEndOfFrame();
            }
            while (!download_callback);

            // On failure zip_package is left unset and the task ends with Status Error.
            if (download_su)
            {
                task.Args.zip_package = download_result;
                task.Args.target_folder = saveLocation + "/" + folderName;
            }
            else
            {
                Program.SafeRun(task.OnLog, download_result);
                task.OnError("PPT下载失败，请检查网络后重试。");
                task.Status = LoadStatus.Error;
                task.OnCancelled();
            }
        }

        public static IEnumerator ProcessingExtracting(LoadPPTTask task)
        {
            yield return null;
            string folder = task.Args.target_folder;
            string file = task.Args.zip_package;
            
            // An existing target folder is taken as an earlier extraction, so the task completes
            // without opening the zip.
            if(Directory.Exists(folder))
            {
                task.Status = LoadStatus.Complete;
                task.OnComplete();
                yield break;
            }
            
            Program.SafeRun(task.OnLog, $"开始解压...");
            task.Status = LoadStatus.Extraction;
            
            bool extra_thread_exit = false;
            System.Exception extra_exception = null;

            Storage.SafeClearFolder(folder);
            // 解压文件会卡很久，因此使用线程异步
            new Thread(() => {
                try
                {
                    // Every entry path is checked before ExtractAll, so one entry that would land
                    // outside the folder aborts the whole archive before any file is written.
                    using (var zip = new Ionic.Zip.ZipFile(file))
                    {
                        foreach (Ionic.Zip.ZipEntry entry in zip)
                        {
                            if (!IsInsideFolder(folder, entry.FileName))
                            {
                                throw new IOException("Invalid entry path in archive: " + entry.FileName);
                            }
                        }
                        zip.ExtractAll(folder);
                    }
                }
                catch (System.Exception ex)
                {
                    extra_exception = ex;
                }
                extra_thread_exit = true;
            }).Start();

            // Polls the worker's exit flag every 0.2 s; any exception comes back through
            // extra_exception.
            while(!extra_thread_exit)
            {
                yield return new WaitForSeconds(0.2f);
            }

            if (extra_exception != null)
            {
                Program.HandleException(extra_exception);
                Program.SafeRun(task.OnLog, $"解压失败");
                task.OnError("PPT转换结果解压缩失败，请重试。");
                task.Status = LoadStatus.Error;
                task.OnCancelled();
                yield break;
            }
            
            Program.SafeRun(task.OnLog, $"解压完成");
            // Success reports Complete and calls OnComplete, the same as the early return for an
            // existing folder.
            task.Status = LoadStatus.Complete;
            task.OnComplete();
            yield break;
        }

        /// <summary>
        /// Final step on the extracted folder: reads ppt-info.json and inserts each slide image in
        /// the order of its slides array.
        /// </summary>
        public static IEnumerator ProcessAfterComplete(LoadPPTTask task)
        {
            yield return null;
            EvravelDebug.Tips($"准备加载资源到白板... ( 选中白板或者取消插入... )");
            string targetFolder = task.Args.target_folder;

            // ppt-info.json
            string jsonPath = targetFolder;
            // ReadAllText throws if ppt-info.json is missing, and then nothing is inserted.
            JsonData jsonInfo = File.ReadAllText(jsonPath + "/ppt-info.json").ToObject();
            foreach (JsonData element in jsonInfo["slides"])
            {
                string name = (string)element["name"];
                JsonData data = element["data"];
                string mediaMobPath = (string)data["highPath"];
                // Slides with an empty highPath, or one that resolves outside the target folder,
                // are skipped with a tip; the rest are inserted one by one.
                if (string.IsNullOrEmpty(mediaMobPath) || !IsInsideFolder(targetFolder, mediaMobPath))
                {
                    EvravelDebug.Tips($"Skip {mediaMobPath}");
                    continue;
                }
                string mediaFilePath = targetFolder + "/" +mediaMobPath;
                PeldaRelEditor.Editor.BuildBoardEditor.InsertMediaFileToCurrent(mediaFilePath);
                EvravelDebug.Tips($"Insert {mediaFilePath}");
            }
        }
    }
}
