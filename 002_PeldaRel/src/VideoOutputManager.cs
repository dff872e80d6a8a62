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
/// One video export: plays the timeline from 0 at the export frame rate, renders each frame
/// with the render cameras (the capture component's cameras, in its order) and pipes it to
/// ffmpeg, then mixes the project's sound and muxes it into the file.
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
        int width = config.Width;
        int height = config.Height;
        int fps = (int)config.frameRate;
        string output = config.outputDir;
        string videoOnly = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(output)), Path.GetFileNameWithoutExtension(output) + ".video" + Path.GetExtension(output));

        var cameras = new[] { PeldaRelEditor.Editor.CameraModule.RenderCamera, PeldaRelEditor.Editor.CameraModule.Camera2DRnd };
        var target = RenderTexture.GetTemporary(width, height, 24);
        var frame = new Texture2D(width, height, TextureFormat.RGBA32, false);

        var encoder = Process.Start(new ProcessStartInfo(new FileInfo(FFMPEG).FullName)
        {
            Arguments = $"-y -f rawvideo -pix_fmt rgba -s {width}x{height} -r {fps} -i - -vf vflip -pix_fmt yuv420p \"{videoOnly}\"",
            UseShellExecute = false,
            RedirectStandardInput = true,
            CreateNoWindow = true
        });
        var frames = encoder.StandardInput.BaseStream;

        PeldaRelEditor.Editor.CameraModule.OnBeginRenderOutput();
        Time.captureFramerate = fps;
        Player.Replay();
        try
        {
            while (true)
            {
                yield return new WaitForEndOfFrame();
                RenderFrame(cameras, target, frame);
                var bytes = frame.GetRawTextureData();
                frames.Write(bytes, 0, bytes.Length);
                if (config.endPointChecker())
                {
                    break;
                }
            }
        }
        finally
        {
            Time.captureFramerate = 0;
            PeldaRelEditor.Editor.CameraModule.OnEndRenderOutput();
            RenderTexture.ReleaseTemporary(target);
            frames.Close();
        }
        while (!encoder.HasExited)
        {
            yield return null;
        }
        isRenderingVideo = false;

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

        VideoOutputUtil.UpdateProgress(0.9f, false);
        VideoOutputUtil.UpdateText("正在合成视频文件...");
        string audioArgs = audio == null
            ? "-c:v copy"
            : $"-i \"{Path.GetFullPath(audio)}\" -c:v copy -c:a {(config.audioType == audioType.mp3 ? "libmp3lame" : "aac")} -shortest";
        var muxer = Process.Start(new ProcessStartInfo(new FileInfo(FFMPEG).FullName)
        {
            Arguments = $"-y -i \"{videoOnly}\" {audioArgs} \"{Path.GetFullPath(output)}\"",
            UseShellExecute = false,
            CreateNoWindow = true
        });
        while (!muxer.HasExited)
        {
            yield return null;
        }
        File.Delete(videoOnly);
        VideoOutputUtil.UpdateProgress(1f, false);

        result.captureFile = Path.GetFullPath(output);
        OnRenderFinished?.Invoke();
    }

    /// <summary>
    /// Draws the cameras in order into the target, a camera that does not clear to the skybox
    /// drawing over the one before it, and reads the target into the frame.
    /// </summary>
    private static void RenderFrame(Camera[] cameras, RenderTexture target, Texture2D frame)
    {
        foreach (var camera in cameras)
        {
            var cachedTarget = camera.targetTexture;
            var cachedFlags = camera.clearFlags;
            if (camera.clearFlags != CameraClearFlags.Skybox)
            {
                camera.clearFlags = CameraClearFlags.Nothing;
            }
            camera.targetTexture = target;
            camera.Render();
            camera.targetTexture = cachedTarget;
            camera.clearFlags = cachedFlags;
        }
        var active = RenderTexture.active;
        RenderTexture.active = target;
        frame.ReadPixels(new Rect(0, 0, target.width, target.height), 0, 0);
        frame.Apply();
        RenderTexture.active = active;
    }
}
