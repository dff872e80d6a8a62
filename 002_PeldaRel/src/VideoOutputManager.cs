using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PeldaRel.Medias.Audio;
using UnityEngine;
using PeldaRel;

/// <summary>
/// One video export: plays the timeline from 0 at the export frame rate while the output module's
/// capture component records each frame with its cameras, then mixes the project's sound and
/// muxes it with the captured video into the chosen file. The progress box's cancel stops it.
/// </summary>
public class VideoOutputManager
{
    public class Result
    {
        public string captureFile;
    }

    public static bool isRenderingVideo;

    public static bool isAddingAudio;

    public Action OnRenderFinished;

    private readonly VideoOutputConfig config;
    private readonly Result result = new Result();

    internal const string FFMPEG = "Managed/ffmpeg.exe";
    internal const string MIXED_AUDIO = "Temp\\mxaudio.wav";

    public VideoOutputManager(VideoOutputConfig config)
    {
        this.config = config;
    }

    public Result GetResult()
    {
        return result;
    }

    internal IEnumerator Render()
    {
        var editor = PeldaRelEditor.Editor;
        var box = editor.Output.OutputMessageBox;
        var capture = editor.Output.Capture;
        string output = config.outputDir;
        bool cancelled = false;
        box.onCancelClick = () => cancelled = true;

        capture._renderSize = new Vector2(config.Width, config.Height);
        capture._frameRate = config.frameRate;
        editor.CameraModule.OnBeginRenderOutput();
        Time.captureFramerate = (int)config.frameRate;
        Player.Replay();
        bool started = capture.StartCapture();
        // The frame in which the player reaches the end is still captured, at the end of that
        // frame; the capture stops on the next one.
        bool ended = false;
        while (started && !cancelled && !ended)
        {
            ended = config.endPointChecker();
            yield return null;
        }
        if (cancelled)
        {
            capture.CancelCapture();
            Player.Stop();
        }
        else
        {
            capture.StopCapture();
        }
        Time.captureFramerate = 0;
        editor.CameraModule.OnEndRenderOutput();
        isRenderingVideo = false;
        string video = capture.LastFilePath;
        if (cancelled || !started || !File.Exists(video))
        {
            Stop();
            if (!cancelled)
            {
                box.PrintResult(false, "视频渲染失败", editor.Output.CancelAndCloseMessageBox, editor.Output.RetryInSecounds);
            }
            yield break;
        }

        string audio = null;
        if (isAddingAudio)
        {
            var mix = new AudioMixer();
            yield return VideoOutputUtil.CollectAudio(mix);
            if (mix.Count > 0)
            {
                yield return VideoOutputUtil.MixAudio(mix);
                audio = MIXED_AUDIO;
            }
            isAddingAudio = false;
        }

        // The file keeps the project's length, whether its sound ends sooner or later; a file that
        // can't be finished (a full disk) fails the muxer (-xerror).
        VideoOutputUtil.UpdateProgress(0.9f, false);
        VideoOutputUtil.UpdateText("正在合成视频文件...");
        string audioArgs = audio == null
            ? "-c:v copy"
            : $"-i \"{Path.GetFullPath(audio)}\" -c:v copy -c:a {(config.audioType == audioType.mp3 ? "libmp3lame" : "aac")} -t {Player.CaptureMaxLength}";
        var muxer = Process.Start(new ProcessStartInfo(new FileInfo(FFMPEG).FullName)
        {
            Arguments = $"-y -xerror -i \"{video}\" {audioArgs} \"{Path.GetFullPath(output)}\"",
            UseShellExecute = false,
            CreateNoWindow = true
        });
        while (!muxer.HasExited)
        {
            yield return null;
        }
        File.Delete(video);
        if (muxer.ExitCode != 0)
        {
            Stop();
            box.PrintResult(false, "视频文件无法写入:\n" + output, editor.Output.CancelAndCloseMessageBox, editor.Output.RetryInSecounds);
            yield break;
        }
        VideoOutputUtil.UpdateProgress(1f, false);

        result.captureFile = Path.GetFullPath(output);
        OnRenderFinished?.Invoke();
    }

    /// <summary>
    /// Ends an export that did not finish: the flags are cleared and the views go back to editing.
    /// </summary>
    private static void Stop()
    {
        VideoOutputUtil.isVideoRendering = false;
        isRenderingVideo = false;
        isAddingAudio = false;
        PeldaRelEditor.Editor.Output.afterVideoRendering.Invoke();
    }
}
