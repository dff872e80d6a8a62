/*
 * Drives the PPT import flow on top of PPTImportPanelUI. LoadPPTFile starts a
 * PowerPoint.LoadPPTTask and shows the panel, and the task's progress callbacks update the loading
 * text. When the task completes, the slide list from ppt-info.json in the task's target folder is
 * drawn for selection. The UI then calls ApplySelectedPPT, which inserts the chosen slides' HD
 * images into the current board and records an import history entry. All these steps share the
 * task field, so LoadPPTFile must run before any progress, cancel or apply path touches it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityGUIFramework.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using PeldaRel.BuildBoard.SpecialUI;
using PeldaRel.Module;
using PeldaRel.UI;
using PeldaRel.UI.Common;

namespace PeldaRel.Module.BuildBoard
{
    internal class PPTImportPanel : UGUILayout
    {
        private PPTImportPanelUI uiComp;
        private CanvasGroup canvasGroup;
        private PowerPoint.LoadPPTTask task;
        private string curPPTFolderPath;

        private BuildBoardEditor buildBoardEditor;
        private GlobalCanvas globalCanvas;

        internal string CurPPTFolderPath => curPPTFolderPath;

        public PPTImportPanel(string name, params UGUILayoutOption[] options) : base(name, options)
        {
            buildBoardEditor = PeldaRelEditor.Editor.BuildBoardEditor;
            globalCanvas = GlobalCanvas.Singleton;
        }

        protected override IEnumerator checkMe()
        {
            // Waits one frame before building, and builds the element only when none exists, so
            // repeated checks reuse the same UI.
            yield return null;
            if (Element == null)
            {
                Element = uiComp = UIMgr.Load<PPTImportPanelUI>(Parent.Rect);
                uiComp.name = name;
                uiComp.dataObject = this;

                // The CanvasGroup is added here at runtime, so SetInteraction only works after
                // this method has built the element.
                canvasGroup = uiComp.gameObject.AddComponent<CanvasGroup>();

                SetVisible(false);//默认隐藏
            }
        }

        public override void SetVisible(bool v)
        {
            // Showing or hiding the panel also toggles the shared grey background behind it.
            GlobalCanvas.SetGreyBackgroundActive(v);
            base.SetVisible(v);
        }

        internal void SetInteraction(bool value)
        {
            canvasGroup.interactable = value;
            // Alpha drops to 0 along with interactivity, so the panel vanishes while a
            // confirmation box or the insertion progress is shown.
            canvasGroup.alpha = value ? 1 : 0;
        }

        internal void LoadPPTFile(string path)
        {
            // Each call replaces the previous task; later callbacks, CancelImport and
            // ApplySelectedPPT act on this one.
            task = new PowerPoint.LoadPPTTask();
            task.Args.ppt_file = path;

            task.OnLog = (msg) =>
            {
                EvravelDebug.Log(msg);
            };

            // One handler serves all three stages; the label is chosen from task.Status at call
            // time, not from which callback fired.
            task.OnDownloadProgress = task.OnConvertProgress = task.OnUploadProgress = UpdateProgress;
            task.OnComplete = DisplayPPTThumbnails;

            task.OnError = (msg) =>
            {
                MessageBox.Show("PPT导入错误", msg);
            };

            task.OnCancelled = () => SetVisible(false);

            task.Start();
            SetVisible(true);
        }

        private void UpdateProgress(float progress)
        {
            // Rounded to two decimals for display, e.g. 42.3456 becomes 42.35.
            progress = (float)Math.Round(progress, 2);
            switch (task.Status)
            {
                case PowerPoint.LoadStatus.Uploading:
                    uiComp.UpdateLoadingFlag($"上传PPT中……{progress}%");
                    break;
                case PowerPoint.LoadStatus.WaitingForConvert:
                    uiComp.UpdateLoadingFlag($"转换PPT中……{progress}%");
                    break;
                case PowerPoint.LoadStatus.Downloading:
                    uiComp.UpdateLoadingFlag($"下载PPT中……{progress}%");
                    break;
                default:
                    uiComp.SetLoadingFlagActive(false);
                    break;
            }
        }

        private void DisplayPPTThumbnails()
        {
            uiComp.SetStepFlag(2);
            uiComp.SetLoadingFlagActive(false);
            uiComp.SetOperationTip("请选择需要添加到工程的PPT页面");
            // The task fills target_folder, and the ppt-info.json inside it lists the slides to
            // draw.
            curPPTFolderPath = task.Args.target_folder;

            PPTInfo info = VisionHelper.ToObject<PPTInfo>(System.IO.File.ReadAllText(curPPTFolderPath + "/ppt-info.json"));

            uiComp.DrawScrollView(info.slides);
        }

        internal void CancelImport()
        {
            SetInteraction(false);
            GlobalCanvas.MessageBoxYesNo("您确认要取消导入PPT吗？", ConfirmCancel, "取消导入");
        }

        private void ConfirmCancel(bool value)
        {
            SetInteraction(true);
            if (value) //表示确定
            {
                // Setting Status is how the running task is told to stop; the panel hides at once
                // instead of waiting for OnCancelled.
                task.Status = PowerPoint.LoadStatus.Cancelled;
                SetVisible(false);
            }
        }

        internal IEnumerator ApplySelectedPPT(List<SlideInfo> slideInfos)
        {
            uiComp.SetStepFlag(3);
            // Sorted so slides are inserted in page order rather than selection order.
            slideInfos.Sort(SortSlide);
            string folderPath = task.Args.target_folder;

            var count = slideInfos.Count;
            for (int i = 0; i < count; i++)
            {
                // Yields before every insert so the progress bar can redraw; with 4 slides it
                // shows 0, 0.25, 0.5 and 0.75.
                yield return new WaitForEndOfFrame();
                string hdFilePath = Path.Combine(folderPath, slideInfos[i].data.highPath);
                buildBoardEditor.InsertMediaFileToCurrent(hdFilePath);
                globalCanvas.ProgressBar.UpdateDetails("插入PPT", "正在往白板插入已选的PPT页中……", (float)i / count);
            }

            // After sorting, index 0 is the lowest-numbered slide, and its thumbnail represents
            // the whole import in the history.
            string thumbnailPath = Path.Combine(folderPath, slideInfos[0].data.thumbPath);
            buildBoardEditor.CreatePPTImportHistory(task.Args, thumbnailPath);

            globalCanvas.ProgressBar.onClear.Invoke();
            SetVisible(false);
        }

        private int SortSlide(SlideInfo x, SlideInfo y)
        {
            // Skips the first character of each name and compares the rest as integers, so x2
            // sorts before x10, unlike plain string order.
            int xNumber = int.Parse(x.name.Substring(1));
            int yNumber = int.Parse(y.name.Substring(1));
            return xNumber.CompareTo(yNumber);
        }
    }

    /// <summary>
    /// Mirrors ppt-info.json as read by DisplayPPTThumbnails; only slides is used here.
    /// </summary>
    public class PPTInfo
    {
        public int count;
        public float slideWidth;
        public float slideHeight;
        public List<SlideInfo> slides;
    }

    public class SlideInfo
    {
        public string name;
        public SnapShotData data;
    }

    public class SnapShotData
    {
        public string highPath; //HD
        public string normalPath;
        public string thumbPath;
        public object children;
    }
}
