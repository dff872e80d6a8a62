/*
 * Launches PowerPoint import jobs. StartUp refuses to run until the editor reports ready. It then
 * builds a fresh job of six labelled asynchronous steps and runs that job's ProcessingAsync over
 * the given task as a coroutine. Each call gets its own job instance.
 */
using PeldaRel.PowerPoint;
using System;
using UnityEngine;
using UnityEngine.Networking;
using RestSharp;

using PeldaRel.Module;
using PeldaRel.BuildBoard;
using PeldaRel.Common;
using static PeldaRelEditor;
using LitJson;

namespace PeldaRel.Module
{
    /// <summary>
    /// Groups the paths and identifiers of one PowerPoint resolution; InsertPowerPoint fills in
    /// only ppt_file.
    /// </summary>
    public class PowerPointResolvedArgs
    {
        public string ppt_file;
        public string displayName;
        public string md5;
        public string zip_package;
        public string zip_validate;

        public string target_folder;
    }

    public class PowerPointResolved
    {


        #region Framework

        /// <summary>
        /// 初始化并且执行一个PPT解决方法
        /// </summary>
        internal static void StartUp(PowerPoint.LoadPPTTask task)
        {
            if (!IsWorkable)
            {
                EvravelDebug.LogError("编辑器未能就绪, 无法启动PowerPointResolved");
                return;
            }
            CoroutineProcessor.Begin(CreateTTPLoadJob().ProcessingAsync(task));
        }

        #endregion
        internal static PPTLoadWhilteBoardJob CreateTTPLoadJob()
        {
            var job = new PPTLoadWhilteBoardJob();
            // Steps are added in pipeline order: service check, policy, upload, server conversion,
            // download, then extraction, each paired with a label for its stage.
            job.Add(new AsyncProcessingPPTTask(PowerPoint.PowerPointResolvFlow.ValidateLogin), "验证服务可用");
            job.Add(new AsyncProcessingPPTTask(PowerPoint.PowerPointResolvFlow.ProcessingPolicy), "准备策略");
            job.Add(new AsyncProcessingPPTTask(PowerPoint.PowerPointResolvFlow.ProcessingUploading), "上传PPT文档");
            job.Add(new AsyncProcessingPPTTask(PowerPoint.PowerPointResolvFlow.ProcessingConverting), "等待服务器转换文档");
            job.Add(new AsyncProcessingPPTTask(PowerPoint.PowerPointResolvFlow.ProcessingDownloading), "下载转换后的文档");
            job.Add(new AsyncProcessingPPTTask(PowerPoint.PowerPointResolvFlow.ProcessingExtracting), "解压内容");
            return job;
        }


        /// <summary>
        /// 创建一个PPT加载任务
        /// </summary>
        /// <returns></returns>
        public static PowerPoint.LoadPPTTask CreateLoadingTask()
        {
            return new PeldaRel.PowerPoint.LoadPPTTask();
        }
        /// <summary>
        /// Evaluates to the editor's readiness flag, which is false until the editor is ready.
        /// </summary>
        public static bool IsWorkable => PeldaRelEditor.isEditorReady ? PeldaRelEditor.isEditorReady : false;

        public static void InsertPowerPoint(string file, BuildBoardController ctrl)
        {

            var args = new PowerPointResolvedArgs()
            {
                ppt_file = file
            };
        }

        public static void ResolvedOnEditor(string bucket, Action<bool, string> callback)
        {
            EvravelDebug.Tips("下载并且使用PPT资源");
        }


    }

}
