using System.Collections;
using System.IO;
using System.Threading;
using PeldaRel.Medias.Audio;
using PeldaRel;
using PeldaRel.Common;
using PeldaRel.UI;

/// <summary>
/// Video and sound export of the project: starts a render, reports its progress in the output
/// box, and gathers and mixes the project's sound.
/// </summary>
public static class VideoOutputUtil
{
    public static bool isVideoRendering;

    private static float? pendingProgress;
    private static string pendingText;

    /// <summary>
    /// Starts rendering with the export page's settings; the manager reports the end.
    /// </summary>
    public static VideoOutputManager RenderVideo()
    {
        var module = PeldaRelEditor.Editor.Output;
        module.PrepareRendering();
        var manager = new VideoOutputManager(module.CreateConfig());
        CoroutineProcessor.Begin(manager.Render(), "渲染视频");
        return manager;
    }

    /// <summary>
    /// From a worker thread (queued), the value is shown on the next frame of the export.
    /// </summary>
    public static void UpdateProgress(float progress, bool queued)
    {
        if (queued)
        {
            pendingProgress = progress;
            return;
        }
        PeldaRelEditor.Editor.Output.OutputMessageBox.UpdateProgress(progress);
    }

    /// <summary>
    /// Shown on the next frame of the export, so workers may call it.
    /// </summary>
    public static void UpdateText(string text)
    {
        pendingText = text;
    }

    private static void FlushPending()
    {
        var box = PeldaRelEditor.Editor.Output.OutputMessageBox;
        if (pendingProgress.HasValue)
        {
            box.UpdateProgress(pendingProgress.Value);
            pendingProgress = null;
        }
        if (pendingText != null)
        {
            box.UpdateText(pendingText);
            pendingText = null;
        }
    }

    /// <summary>
    /// Mixes the project's sound and asks where to save it as a wav file.
    /// </summary>
    public static void ExportAudio()
    {
        CoroutineProcessor.Begin(ExportAudioAsync(), "导出项目音频");
    }

    private static IEnumerator ExportAudioAsync()
    {
        var mix = new AudioMixer();
        yield return CollectAudio(mix);
        if (mix.Count == 0)
        {
            GlobalCanvas.Message("项目中没有音频", MessageType.Warning);
            yield break;
        }
        yield return MixAudio(mix);
        FileBrowserUtil.SaveAudioFile(path => File.Copy(VideoOutputManager.MIXED_AUDIO, path, true));
    }

    /// <summary>
    /// One mix entry per sound, voice and whiteboard video track of the project; every file is
    /// copied into Temp, where the mixer reads it.
    /// </summary>
    internal static IEnumerator CollectAudio(AudioMixer mix)
    {
        var editor = PeldaRelEditor.Editor;
        var clips = new System.Collections.Generic.List<SoundClip>();
        foreach (var audio in editor.AudioModule.ListAudioBehaviour())
        {
            clips.Add(audio.GetClip());
        }
        foreach (var voice in editor.TTSModule.ListAudioBehaviour())
        {
            clips.Add(voice.GetClip());
        }
        Directory.CreateDirectory("Temp");
        foreach (var clip in clips)
        {
            if (clip == null)
            {
                continue;
            }
            string file = clip.ReferenceSoundFile;
            if (!string.IsNullOrWhiteSpace(clip.md5))
            {
                AssetDatabase.CurrentScene.tryGetResource(clip.md5, out _, out file);
            }
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                EvravelDebug.LogError("丢失音频:" + clip.AudioName);
                continue;
            }
            string name = Path.GetFileName(file);
            string copy = Path.Combine("Temp", name);
            if (!string.Equals(Path.GetFullPath(copy), Path.GetFullPath(file)))
            {
                File.Copy(file, copy, true);
            }
            mix.Add(new AudioMixOption(name, 0)
            {
                start = clip.start,
                end = clip.end,
                volume = clip.volume,
                loop = clip.loop
            });
        }
        yield return editor.BuildBoard.ListAudioBehaviour(mix);
    }

    /// <summary>
    /// Mixes on a worker thread into Temp\mxaudio.wav, showing its progress meanwhile.
    /// </summary>
    internal static IEnumerator MixAudio(AudioMixer mix)
    {
        bool done = false;
        new Thread(() =>
        {
            try
            {
                AudioMixNAudio.Process(mix);
            }
            catch (System.Exception e)
            {
                EvravelDebug.Exception(e);
            }
            done = true;
        }).Start();
        while (!done)
        {
            FlushPending();
            yield return null;
        }
        FlushPending();
    }
}
