/*
 * Debug menu entries that run the PowerPoint conversion flow by hand and report every step with
 * Tips. test_full_workflow drives a LoadPPTTask through its callbacks, and test_resolved_zip calls
 * ResolvedOnEditor on a fixed task address. demo uses the lower-level calls on a background thread
 * in this order: GET_INIT, then a policy request, then either an upload or reuse of an existing
 * task id, then OnTaskID polls the task status once a second until it reaches an end state, and
 * OnCompleted shows the result URL.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using UnityEngine;
using LitJson;
using Evravel.Plugins.PPT;
using Evravel.UpLoad;
using PeldaRel.Module;

namespace PeldaRel.PowerPoint
{
    class PowerPointDemos
    {
        static bool is_static_debug = false;

        [DebugMenu("PowerPoint Demos")]
        static void demo()
        {
            // ppt to image direct update to object storage service
            start_test_upload_thread();
        }

        [DebugMenu("测试PPT全流程")]
        static void test_full_workflow()
        {
            var task = PowerPointResolved.CreateLoadingTask();
            task.Args.ppt_file = "E:\\Obsidian Valt\\工作笔记\\工作计划\\2024年2月22\\Untitled\\3d小组演示报告.pptx";
            // Every callback is assigned before Start, so none of them is replaced by Start's
            // empty defaults. Progress values are printed as they arrive, followed by a percent
            // sign.
            task.OnLog = (s) =>
            {
                Tips(s);
            };
            task.OnUploadProgress = (p) =>
            {
                Tips("UPLOADING... " + p + "%");
            };
            task.OnDownloadProgress = (p) =>
            {
                Tips("DOWNLOADING... " + p + "%");
            };
            task.OnConvertProgress = (p) =>
            {
                Tips("CONVERTING... " + p + "%");
            };
            task.OnComplete = () =>
            {
                Tips("CONVERT SUCCESS");
            };
            task.OnError = (msg) =>
            {
                Tips("CONVERT FAILED");
            };
            task.OnCancelled = () =>
            {
                Tips("CONVERT CANCELLED");
            };
            task.OnTimeout = () =>
            {
                Tips("CONVERT TIMEOUT");
            };
            
            // Start hands this task to PowerPointResolved.StartUp, which reports back through the
            // handlers above.
            task.Start();
        }

        [DebugMenu("DOWNLOAD PPTX")]
        static void test_resolved_zip()
        {
            // The callback's two values are printed together on one status line.
            PowerPointResolved.ResolvedOnEditor("http://task-storage.example/task/dist/1ef877fa-873e-6ae2-a38a-a33a42017601/", (b, s) => {
                Tips("Status:" + b + " , ON: " + s);
            });
            Tips("0");
        }

        static void start_test_upload_thread()
        {
            Tips("转换开始..");
            // The whole sequence runs on a new thread, so the blocking requests and the one-second
            // sleeps in OnTaskID do not block the thread that chose the menu entry.
            new Thread(() =>
            {
                string f = "E:\\Obsidian Valt\\工作笔记\\工作计划\\2024年2月22\\Untitled\\3d小组演示报告.pptx";

                string ts; string sid; string qu_id;
                // GET_INIT returns ts, sid and qu_id through out parameters. Only ts and sid are
                // passed to the later calls.
                PPT2IMG.GET_INIT("2094",out ts, out sid, out qu_id);
                Tips("TOKEN: <hidden>");
                Tips("TIME_SPAN:" + ts);
                GetPolicyResponse response = PPT2IMG.GET_POLICY_RESPONSE(f, ts, sid);
                // The code is compared in lowercase, so "OK" and "ok" both pass. Any other code
                // prints msg and ends the thread.
                if (!response.code.ToLower().Equals("ok"))
                {
                    Tips("策略错误:" + response.msg);
                    return;
                }
                // Null-conditional access turns a missing data object into a null status, which
                // the blank check below treats as a server error.
                string status = response?.data?.status;
                if (string.IsNullOrWhiteSpace(status))
                {
                    Tips("blank policy status ( Server may be error. ), skip upload");
                    return;
                }
                string task_id = "";
                // The policy status decides how a task id is found. "upload" posts the file and
                // reads TaskId from the JSON reply. "completed" reuses data.taskId without
                // uploading. Because the status is lowercased first, "Completed" from the server
                // takes the reuse path.
                switch (status.ToLower())
                {
                    case "upload":
                        {
                            string upload_response = PPT2IMG.POST_FILE(f, response);
                            JsonData result = JsonMapper.ToObject(upload_response);
                            // The upload reply's Status is lowercased before the comparison. On
                            // any other value task_id stays empty and the raw reply is printed.
                            string upload_st = ((string)result["Status"]).ToLower();
                            if (upload_st == "ok")
                            {
                                task_id = (string)result["TaskId"];
                            }
                            else
                            {
                                Tips("策略返回错误:" + upload_response);
                            }
                        }
                        break;
                    case "completed":
                        task_id = response.data.taskId;
                        Tips("Task Already Exist, Continue.");
                        break;
                    default:
                        Tips("Unknown status (" + status + "), skip upload");
                        break;
                }
                // Only a non-blank task id moves on to polling. A failed upload or an unknown
                // status leaves the empty string, so the thread ends here.
                if (!string.IsNullOrWhiteSpace(task_id))
                {
                    OnTaskID(ts, sid, task_id);
                    return;
                }
                Tips("TaskID is null, skip upload");
                return;
            }).Start();
        }

        /// <summary>
        /// The caller passes ts as timeSpan and sid as token. The loop has no attempt limit: it
        /// ends only on Failed, Deleted or Completed, or when an exception leaves it. Status names
        /// are matched exactly and case-sensitively, so any other spelling falls to the default
        /// branch and keeps polling every second.
        /// </summary>
        static void OnTaskID(string timeSpan, string token, string taskID)
        {
            bool finish = false;
            do
            {
                string status_response = Upload.GET_STATUS(taskID, timeSpan, token);
                // An exception from parsing the reply, or from a missing data object, is rethrown.
                // This ends the loop and the thread's work.
                try
                {
                    OSSUploadResponse response = JsonMapper.ToObject<OSSUploadResponse>(status_response);
                    string uploadStatus = response.data.status;
                    Console.WriteLine("STATUS:" + uploadStatus);
                    switch (uploadStatus)
                    {
                        case "Running":
                            Tips("UPLOADING... " + response.data.progress + "%");
                            Thread.Sleep(1000);
                            break;
                        case "Failed":
                            Tips("UPLOAD FAILED");
                            finish = true;
                            break;
                        case "Created":
                            Tips("UPLOADING... " + response.data.progress + "%");
                            Thread.Sleep(1000);
                            break;
                        case "Assinged":
                            Tips("UPLOADING... " + response.data.progress + "%");
                            Thread.Sleep(1000);
                            break;
                        case "Deleted":
                            Tips("TASK WAS DELETED, UPLOAD FAILED");
                            finish = true;
                            break;
                        case "Completed":
                            Tips("UPLOAD SUCCESS");
                            finish = true;
                            Console.WriteLine(status_response);
                            // Only the Completed branch reaches OnCompleted, after finish is set,
                            // so the URL is shown once.
                            OnCompleted(response);
                            break;
                        default:
                            Tips("UPLOADING... " + response.data.progress+ "%");
                            Thread.Sleep(1000);
                            break;
                    }
                }catch(Exception e)
                {
                    throw e;
                }
            }
            while (!finish);
        }

        static void OnCompleted(OSSUploadResponse response)
        {
            string url = response.data.url;
            Tips("UPLOAD SUCCESS, URL:" + url);
        }

        /// <summary>
        /// Every demo message goes through this method to EvravelDebug.Tips with the fixed colour
        /// "#F66". It is internal so other classes in the assembly can use the same output.
        /// </summary>
        internal static void Tips(string msg)
        {
            EvravelDebug.Tips(msg, "#F66");
        }
    }
}
