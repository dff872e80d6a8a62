/*
 * Drives video export for the editor. Start creates a capture component under the 3D scene root
 * and lets the camera module configure its renderer. BeginVideoOuput raises the rendering flags,
 * opens the progress box, fires beforeVideoRendering and starts rendering. While the flag is set,
 * each module update refreshes progress and time estimates. The finish callback clears the flag,
 * fires afterVideoRendering and offers to show the output file in Explorer.
 */
using HinxCor.Win32;
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Events;

namespace PeldaRel
{
    public class VideoOutputModule : Module.Core.EditorModule
    {
        /// <summary>
        /// Elapsed and remaining times are measured from this, and only PrepareRendering sets it.
        /// </summary>
        private DateTime StartTime;

        private VideoOutputManager renderMgr;

        VisionVideoCapturePro capture;

        internal VisionVideoCapturePro Capture => capture;

        public UnityEvent
            beforeVideoRendering = new UnityEvent(),
            afterVideoRendering = new UnityEvent();

        public HalfStateProgressBoxUI OutputMessageBox { get => UI.GlobalCanvas.Singleton.OutputProgressBox.Box; }

        public VideoOutputModule()
        {

        }
        public override void Start()
        {
            GameObject cameraOfCapture = new GameObject("[Video Capture Pro]");
            cameraOfCapture.transform.SetParent(Editor.SceneRoot.Root3D);
            capture = cameraOfCapture.AddComponent<VisionVideoCapturePro>();

           Editor.CameraModule.SetupRenderer(capture);
          

            capture._renderAntiAliasing = 8;
        }

        public override void UpdateModule()
        {
            if (VideoOutputUtil.isVideoRendering)
            {
                UpdateValue();
            }
        }

 
      

        internal void PrepareRendering()
        {
            StartTime = System.DateTime.Now;

        }

        internal VideoOutputConfig CreateConfig()
        {
            VideoOutputConfig conf = Editor.UI.ExportPanel.GetVideoConfig();

            // The config is logged as YAML through SafeRun, so a serialisation failure is reported
            // there instead of stopping export.
            Program.SafeRun(
                () => EvravelDebug.Tips(VisionHelper.ToYaml(conf), "#447"),
                "安全运行的时候发生了错误"
                );

            // Rendering is considered finished once the player has stopped playing.
            conf.endPointChecker = checkRendererFinished;
            return conf;
        }

        internal void CancelAndCloseMessageBox()
        {
            OutputMessageBox.Deactive();
        }

        internal void RetryInSecounds()
        {
            CoroutineProcessor.Begin(WaitAndRebeginRenderVideo(), "准备重新开始渲染视频");
        }

        /// <summary>
        /// Progress is player time over capture length, shown at 80% scale on the bar. Remaining
        /// time extrapolates linearly. Example: 30 of 120 s gives proc 0.25 and a bar at 0.2; after
        /// 60 s elapsed, the remaining time is 60/0.25 − 60 = 180 s, shown as 3分0秒.
        /// </summary>
        private void UpdateValue()
        {
            if (VideoOutputManager.isRenderingVideo)
            {
                float now = Player.Time.time;
                float max = Player.CaptureMaxLength;
                float proc = now / max;

                OutputMessageBox.UpdateProgress(proc * .8f);

                var ts = DateTime.Now - StartTime;
                OutputMessageBox.UpdateText("视频渲染中, 请稍候 (" + (proc * 100).ToString("0.0") + "%) 耗时" + GetTimeString(ts) + ",预计剩余:<color=red>" + GetTimeString((Int32)(ts.TotalSeconds / proc - ts.TotalSeconds)) + "</color>");
            }
        }
        /// <summary>
        /// Only 0 to 7200 seconds are formatted: 185 gives 3分5秒, 45 gives 45秒. Anything else shows
        /// --:--.
        /// </summary>
        private string GetTimeString(Int32 sec)
        {
            if ((sec >= 0) && (sec <= 7200))
            {
                Int32 mm = sec / 60;
                sec %= 60;
                if (mm > 0) return String.Format("{0}分{1}秒", mm, sec);
                else return String.Format("{0}秒", sec);
            }
            return "--:--";
        }
        private string GetTimeString(TimeSpan ts)
        {
            int sec = (int)ts.TotalSeconds;
            return GetTimeString(sec);
        }
        private bool checkRendererFinished()
        {
            return !Player.isPlaying;
        }


        /// <summary>
        /// Resets the box, waits one second of scaled game time, then starts rendering again.
        /// </summary>
        System.Collections.IEnumerator WaitAndRebeginRenderVideo()
        {
            OutputMessageBox.Progress(0, "请稍后");
            yield return new WaitForSeconds(1f);
            BeginVideoOuput();
        }
        internal void BeginVideoOuput()
        {
            OutputMessageBox.UpdateCloseButtonFunction(isExportFinish: false);
            // 开启界面.
            OutputMessageBox.Active();

            // Both flags are set before RenderVideo so UpdateModule and the output manager see
            // rendering as active from the first frame.
            VideoOutputUtil.isVideoRendering = true;
            VideoOutputManager.isRenderingVideo = true; // 表示正在进行视频渲染.
            VideoOutputManager.isAddingAudio = true; // 添加音频编辑

            OutputMessageBox.Progress(0, "准备开始");

            beforeVideoRendering.Invoke();
            renderMgr = VideoOutputUtil.RenderVideo();

            // Only a returned manager gets the finish callback attached.
            if (renderMgr != null)
            {
                renderMgr.OnRenderFinished = onFinishedRenderer;
            }
        }

        void onFinishedRenderer()
        {
            VideoOutputUtil.isVideoRendering = false;
            afterVideoRendering.Invoke();

            OutputMessageBox.UpdateCloseButtonFunction(true);
            var result = renderMgr.GetResult();
            OutputMessageBox.PrintResult(true, "恭喜, 输出完成 !", () =>
            {
                try
                {
                    // Explorer's /select argument opens the folder with the output file
                    // highlighted. If this fails, the path is shown in a message box instead.
                    Process.Start(new ProcessStartInfo("explorer.exe") { Arguments = "/select, \"" + result.captureFile + "\"" });
                }
                catch
                {
                    MessageBox.ShowTopMost($"由于(未知)原因, 无法打开桌面. \n输出完成, 视频在\n {result?.captureFile}");
                }
            }, () =>
            {
                // The second action opens the file itself through Explorer.
                Process.Start(new ProcessStartInfo("explorer.exe") { Arguments = "\"" + result.captureFile + "\"" });
            });
        }

    }
}
