// Stand-in for the native encoder of RenderHeads AVPro Movie Capture: a recorder is an ffmpeg
// process (Debian's, from PATH) that reads raw RGBA frames of the capture's size on its standard
// input at the capture's frame rate and writes the file the capture names, its format chosen by
// the file's extension. Each frame sent is the capture target's pixels; the renderer is a
// stand-in whose render targets hold none, so every frame is blank. Audio samples (interleaved
// floats) go to a side file and are muxed into the video when the recorder stops.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace RenderHeads.Media.AVProMovieCapture
{
    public static partial class NativePlugin
    {
        /// <summary>The sample rate and channel count the audio samples are read with.</summary>
        internal const int AudioSampleRate = 48000, AudioChannels = 2;

        class Recorder
        {
            public Process ffmpeg;
            public readonly StringBuilder log = new StringBuilder();
            public string path, audioPath;
            public byte[] frame;
            public FileStream audio;
        }

        static readonly Dictionary<int, Recorder> s_Recorders = new Dictionary<int, Recorder>();
        static int s_NextHandle;

        /// <summary>Starts ffmpeg for a file of the given size and frame rate; the handle, or -1 when ffmpeg can't start.</summary>
        internal static int CreateRecorder(string path, int width, int height, int frameRate)
        {
            var recorder = new Recorder { path = path, frame = new byte[width * height * 4], audioPath = path + ".pcm" };
            try
            {
                recorder.ffmpeg = StartFFmpeg($"-y -loglevel error -f rawvideo -pix_fmt rgba -s {width}x{height} -r {frameRate} -i - -pix_fmt yuv420p \"{path}\"", recorder.log, true);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("[AVProMovieCapture] the encoder could not start: " + e.Message);
                return -1;
            }
            s_Recorders[++s_NextHandle] = recorder;
            return s_NextHandle;
        }

        static Process StartFFmpeg(string arguments, StringBuilder log, bool frames)
        {
            var process = Process.Start(new ProcessStartInfo("ffmpeg", arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = frames,
                RedirectStandardError = true,
                CreateNoWindow = true
            });
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (log) log.AppendLine(e.Data); };
            process.BeginErrorReadLine();
            return process;
        }

        /// <summary>Hands the encoder the texture to read; a null pointer marks the end of the capture.</summary>
        public static void SetTexturePointer(int handle, IntPtr texture) { }

        /// <summary>Writes one frame: the target's pixels, blank here, as the target holds none.</summary>
        internal static void EncodeFrame(int handle)
        {
            if (!s_Recorders.TryGetValue(handle, out var recorder) || recorder.ffmpeg.HasExited) return;
            try
            {
                recorder.ffmpeg.StandardInput.BaseStream.Write(recorder.frame, 0, recorder.frame.Length);
            }
            catch (IOException e)
            {
                UnityEngine.Debug.LogError("[AVProMovieCapture] the encoder stopped: " + e.Message);
            }
        }

        /// <summary>Adds interleaved float samples to the recording's sound.</summary>
        public static void EncodeAudio(int handle, IntPtr data, uint length)
        {
            if (!s_Recorders.TryGetValue(handle, out var recorder)) return;
            var samples = new float[length];
            Marshal.Copy(data, samples, 0, (int)length);
            var bytes = new byte[length * 4];
            Buffer.BlockCopy(samples, 0, bytes, 0, bytes.Length);
            if (recorder.audio == null) recorder.audio = File.Create(recorder.audioPath);
            recorder.audio.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Ends the recording: the last frames are written out and ffmpeg closes the file, then the
        /// sound, if any came, is muxed in. False (with ffmpeg's messages logged) when ffmpeg failed.
        /// </summary>
        internal static bool StopRecorder(int handle)
        {
            if (!s_Recorders.TryGetValue(handle, out var recorder)) return false;
            s_Recorders.Remove(handle);
            try { recorder.ffmpeg.StandardInput.Close(); } catch (IOException) { }
            recorder.ffmpeg.WaitForExit();
            bool ok = recorder.ffmpeg.ExitCode == 0;
            if (recorder.audio != null)
            {
                recorder.audio.Close();
                if (ok)
                {
                    string video = recorder.path + ".video" + Path.GetExtension(recorder.path);
                    File.Move(recorder.path, video);
                    var mux = StartFFmpeg($"-y -loglevel error -i \"{video}\" -f f32le -ar {AudioSampleRate} -ac {AudioChannels} -i \"{recorder.audioPath}\" -c:v copy -shortest \"{recorder.path}\"", recorder.log, false);
                    mux.WaitForExit();
                    ok = mux.ExitCode == 0;
                    File.Delete(video);
                }
                File.Delete(recorder.audioPath);
            }
            if (!ok) UnityEngine.Debug.LogError("[AVProMovieCapture] the encoder failed: " + recorder.log);
            return ok;
        }
    }
}
