/*
 * Prepares a video stage before it is added to a board. The PrepareVideoStageBeforeAddit coroutine
 * checks the streams, creates the player controller and picks a target size clamped to the board.
 * It then reuses a cached downscaled file or runs an FFmpeg downscale, driving the progress bar
 * from FFmpeg log lines. In both cases a CoroutineProcessor.Wait continuation then points
 * video.md5 at the output file and reconfigures the controller. process_point and process_max are
 * shared by both log handlers and are reset before each run.
 */
using FFmpegWrapper;
using UnityEngine;
using System.IO;
using PeldaRel.Module.Core;
using System.Collections.Generic;
using System.Collections;
using PeldaRel.BuildBoard;
using PeldaRel.Datas;
using System;
using PeldaRel.Common;
using PeldaRel.UI;
using static PeldaRelEditor;

namespace PeldaRel
{
    public class MediaCenter : EditorModule
    {
        internal Texture GetTextureByID(string tid)
        {
            return null;
        }

        public void DownScleVideo(int width, int height)
        {

        }

        /// <summary>
        /// process_point is the encoded time last read from the FFmpeg log, and process_max is the
        /// total duration, read once per run.
        /// </summary>
        float process_max = 0, process_point = 0;

        /// <summary>
        /// Passing true to Obsolete makes any call to this method a compile error.
        /// </summary>
        [System.Obsolete("不在手动去优化视频", true)]
        internal bool PrepareBoardVideo(BoardVideo video, BuildBoardControllerVideo controller)
        {
            var streams = video.meta.Streams;
            if (streams == null || streams.Count == 0)
            {
                GlobalCanvas.Message("未能找到视频流入口", MessageType.Error);
                return false;
            }
            //last stream is main stream
            var stream = video.meta.MainVideoStream;

            if (stream == null)
            {
                GlobalCanvas.Message("视频无图像内容", MessageType.Error);
                return false;
            }
            int width = stream.Width.Value;
            int height = stream.Height.Value;
            var boardsize = controller.BoardSize;
            // The size is clamped only when both dimensions exceed the board, and then both are
            // set to the board size. For example, 1920x1080 on a 1280x720 board becomes 1280x720,
            // but 1920x600 stays as it is.
            if (width > boardsize.x && height > boardsize.y)
            {
                //validate real size
                width = (int)boardsize.x;
                height = (int)boardsize.y;

                var bitRate = stream.Bitrate;

                string name = string.Format("{0}_{1}_{2}_{3}_xFPS.mp4", video.StageUID, UidGenerator.GetRamString(), width, height);

                var docRoot = Editor.cache.Root.Path;
                var saveName = Path.Combine(docRoot, name);
                FileInfo dir = new FileInfo(saveName);
                if (!dir.Directory.Exists)
                {
                    dir.Directory.Create();
                }
                saveName = dir.FullName;
                {
                    bool taskDown = false;
                    // The callback passed to DownResolution sets taskDown, and Wait runs the
                    // continuation once that predicate turns true.
                    Action cb = () => { taskDown = true; };
                    CoroutineProcessor.Wait(() => taskDown, () =>
                    {
                        //上传资源， 不然保留这个oringin，实在是浪费
                        AssetDatabase.CurrentScene.tryGetResource(saveName, out video.md5, out var _);
                        controller.ReconfigVideoAssets();
                        EvravelDebug.Tips("download scale video finished, result is " + saveName);
                    });
                    // Resolves the source file from the current md5 before the continuation
                    // replaces it with the output's md5.
                    AssetDatabase.CurrentScene.tryGetResource(video.md5, out var _, out var location);
                    var args = new Args()
                    {
                        Width = width,
                        Height = height,
                        Hwaccels = FFMPEG_Util.TryReadFFmpegHardwareFeatures(),
                        InputFilePath = location,
                        OutputFilePath = saveName,
                    };
                    if (stream.FrameRate.HasValue)
                    {
                        args.Fps = (float)stream.FrameRate.Value;
                    }

                    process_point = process_max = 0;
                    FFMPEG_Util.DownResolution(args,
                        DownscaleVideoLog, cb, true);
                }

                return true;
            }
            return false;
        }



        /// <summary>
        /// Each non-empty line is first tried as an encoded-time line. If that fails, the duration
        /// is parsed only while process_max is still 0, and any other line is echoed as it is.
        /// Because process_point is an out argument, it is overwritten even by lines that are not
        /// time lines.
        /// </summary>
        private void DownscaleVideoLog(string msg)
        {
            if (!string.IsNullOrEmpty(msg))
            {
                if (!FFmpegLogAnalyzer.tryReadCodecTime(msg, out process_point))
                {
                    if (process_max != 0 || !FFmpegLogAnalyzer.tryReadDuration(msg, out process_max))
                    {
                        EvravelDebug.Tips(msg, "#57f");
                        return;
                    }
                }
                EvravelDebug.Tips(string.Format("处理中 {0} / {1}", process_point, process_max), "#5f7");
            }
        }



        //使其变成对应分辨率，保证阅读流畅度
        public IEnumerator PrepareVideoStageBeforeAddit(BuildBoardController ctrl, BoardStage videoStage, int index = 999)
        {
            // The bar steps through 0, 0.2, 0.3 and 0.35, then follows the conversion up to 1, and
            // clears after half a second. Media must be a BoardVideo.
            string title = $"准备视频内容中";
            GlobalCanvas.Singleton.ProgressBar.onProgress(title, "请稍后", 0);
            var video = videoStage.Media as BoardVideo;

            var streams = video.meta.Streams;
            if (streams == null || streams.Count == 0)
            {
                GlobalCanvas.Singleton.ProgressBar.Clear();
                GlobalCanvas.MessageBox("未能找到视频流入口,插入失败");
                EvravelDebug.LogError(VisionHelper.ToYaml(videoStage));
                yield break;
            }

            //last stream is main stream
            var stream = video.meta.MainVideoStream;

            if (stream == null)
            {
                GlobalCanvas.Singleton.ProgressBar.Clear();
                GlobalCanvas.MessageBox("视频无图像内容,或者未能找到其视频轨道,插入失败");
                EvravelDebug.LogError(VisionHelper.ToYaml(videoStage));
                yield break;
            }

            //Init view controller

            GlobalCanvas.Singleton.ProgressBar.onProgress(title, "视频转换完成, 正在创建入口", 0.2f);

            // The controller is created and handed to the board with the requested index (999 by
            // default) before any conversion. The continuation reconfigures it later.
            var controller = CreateVideoPlayController(ctrl, videoStage);

            ctrl.GetReadyVideoAssets(videoStage, controller, index);

            GlobalCanvas.Singleton.ProgressBar.onProgress(title, "创建完成, 等待检测视频", 0.3f);

            // A missing dimension becomes 65535, so it counts as exceeding the board. For example,
            // width null, height 1080 and a 1280x720 board give 1280x720.
            int width = stream.Width ?? 65535;
            int height = stream.Height ?? 65535;
            var boardsize = ctrl.OriginalSize;
            if (width > boardsize.x && height > boardsize.y)
            {
                //validate real size
                width = (int)boardsize.x;
                height = (int)boardsize.y;
            }

            GlobalCanvas.Singleton.ProgressBar.onProgress(title, "视频拷贝中", 0.35f);

            string md5 = video.md5;

            // The cache key is the source md5 plus the target size, so the same video at the same
            // size reuses <md5>_1280_720.mp4.
            string name = string.Format("{0}_{1}_{2}.mp4", md5, width, height);

            var docRoot = Path.Combine(Storage.DocumentRoot, "videoCache");
            var saveName = Path.Combine(docRoot, name);
            FileInfo dir = new FileInfo(saveName);
            if (!dir.Directory.Exists)
            {
                dir.Directory.Create();
            }
            saveName = dir.FullName;
            // A file of 1000 bytes or fewer is treated as missing and is encoded again.
            var isFromCache = dir.Exists && dir.Length > 1000;

            bool taskDown = false;
            Action cb = () => { taskDown = true; };
            // Registered before either branch, so a cache hit and a finished conversion end with
            // the same md5 update and controller reconfigure.
            CoroutineProcessor.Wait(() => taskDown, () =>
            {
                AssetDatabase.CurrentScene.tryGetResource(saveName, out video.md5, out var _);
                controller.ReconfigVideoAssets();
                EvravelDebug.Tips("download scale video finished, result is " + saveName);
            });
            AssetDatabase.CurrentScene.tryGetResource(video.md5, out var _, out var location);

            if (isFromCache)
            {
                GlobalCanvas.Singleton.ProgressBar.onProgress(title, "使用缓存的视频文件. ", 0.99f);
                // On a cache hit the callback fires at once, so the conversion loop below is
                // skipped.
                cb();
            }
            else
            {
                // Written by the log handler and read by the frame loop below to set the bar's
                // target.
                float videoConvertProgress = 0;
                Action<string> onDownScaleLog = (msg) =>
                {
                    if (!FFmpegLogAnalyzer.tryReadCodecTime(msg, out process_point))
                    {
                        if (process_max != 0 || !FFmpegLogAnalyzer.tryReadDuration(msg, out process_max))
                        {
                            EvravelDebug.Tips(msg, "#57f");
                            return;
                        }
                    }
                    EvravelDebug.Tips(string.Format("处理中 {0} / {1}", process_point, process_max), "#5f7");

                    // Guards the division until the duration line has been read.
                    if (process_max != 0)
                    {
                        videoConvertProgress = process_point / process_max;
                    }
                    else
                    {
                        videoConvertProgress = 0;
                    }

                    EvravelDebug.Tips(string.Format("updating: {0:P2}",videoConvertProgress));
                };

                var args = new Args()
                {
                    Width = width,
                    Height = height,
                    Hwaccels = FFMPEG_Util.TryReadFFmpegHardwareFeatures(),
                    InputFilePath = location,
                    OutputFilePath = saveName,
                };
                if (stream.FrameRate.HasValue)
                {
                    args.Fps = (float)stream.FrameRate.Value;
                }

                process_point = process_max = 0;
                FFMPEG_Util.DownResolution(args,
                    onDownScaleLog, cb, true);

                // Each frame the bar moves 22.5% of the remaining way toward 0.35 + 0.65 ×
                // fraction. At fraction 0.5 the target is 0.675, and from 0.35 the next value is
                // 0.35 + 0.325 × 0.225 ≈ 0.423.
                float progress = 0.35f;
                float to = progress;
                while (!taskDown)
                {
                    to = 0.35f + videoConvertProgress * 0.65f;
                    progress = Mathf.Lerp(progress, to, 0.225f);
                    GlobalCanvas.Singleton.ProgressBar.onProgress(title, $"视频拷贝中...{videoConvertProgress:P1}", progress);
                    yield return new WaitForEndOfFrame();
                }
            }

            GlobalCanvas.Singleton.ProgressBar.onProgress(title, "视频转换完成", 1);
            yield return new WaitForSeconds(0.5f);
            GlobalCanvas.Singleton.ProgressBar.Clear();
        }

        /// <summary>
        /// Creates a GameObject named after the stage UID under the board. BoardSize is set before
        /// GetReady so that the controller sees the board size when it prepares the stage.
        /// </summary>
        public static BuildBoardControllerVideo CreateVideoPlayController(BuildBoardController ctrl, BoardStage videoStage )
        {

            GameObject obj = new GameObject(videoStage.StageUID);
            obj.transform.SetParent(ctrl.transform);
            var front = EvravelHelper.RawComponent<BuildBoardControllerVideo>(obj);
            front.BoardSize = ctrl.OriginalSize;

            front.GetReady(videoStage);

            return front;
        }
    }
}
