/*
 * Loads audio files into Unity AudioClips through UnityWebRequest, converts audio between formats
 * by running a bundled ffmpeg executable, and plays clips for preview through two lazily created
 * singleton MonoBehaviours. The async loaders all funnel into LoadAudioAsyncFixed, which reports
 * results through callbacks rather than return values; LoadOrGetAudioAsync adds a static
 * path-keyed cache on top, which Clear empties. Conversion comes in three forms: a frame-polling
 * coroutine, a variant that blocks the thread, and a fire-and-forget variant that parses ffmpeg's
 * stderr on a worker task and hands the result back through CoroutineProcessor.
 * AudioClipUtilPreviewer fires an optional stop callback when playback ends, while
 * AudioClipSoloPreview reports completion per clip and can be aborted by a predicate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using HinxCor.Win32;
using LitJson;
using Evravel.AnimizRest;
using QualaDex;
using UnityEngine;
using UnityEngine.Networking;
using PeldaRel.EditorUI;
using Debug = UnityEngine.Debug;

namespace PeldaRel.Audio
{
    public class AudioClipUtil
    {
        /// <summary>
        /// Cache used only by LoadOrGetAudioAsync, keyed by the exact location string; entries stay
        /// until Clear is called.
        /// </summary>
        private static Dictionary<string, AudioClip> loadedAudioClip = new Dictionary<string, AudioClip>();

        /// <summary>
        /// Drops every cached reference and forces a collection; clips already handed to callers
        /// are not touched.
        /// </summary>
        public static void Clear () { loadedAudioClip.Clear(); System.GC.Collect(); }


        public static void LoadAudioClipAsync(string fileName, Action<string, AudioClip> callback)
        {
            // Adapts the two-callback loader to a single callback: success gives an empty message
            // with the clip, and failure gives a wrapped error message with a null clip.
            LoadAudioAsyncFixed(fileName, (clip) => { callback("", clip); }, (error) => { callback("加载音频错误:' " + error + " ' ", null); });
        }


        public static void LoadOrGetAudioAsync(string audioLocaltion, Action<AudioClip> callback)
        {
            // A cache hit invokes the callback synchronously before returning; a miss invokes it
            // later, once the request completes.
            if (loadedAudioClip.ContainsKey(audioLocaltion))
            {
                callback(loadedAudioClip[audioLocaltion]);
                return;
            }
            // On failure the error is only logged through debugErrorDef and the callback is never
            // called.
            LoadAudioAsyncFixed(audioLocaltion, (a) =>
            {
                // Two loads for the same uncached location can both be in flight; this check keeps
                // Add from throwing when the second one finishes, and that later result overwrites
                // the stored clip.
                if(!loadedAudioClip.ContainsKey(audioLocaltion))
                {
                    loadedAudioClip.Add(audioLocaltion, null);
                }
                loadedAudioClip[audioLocaltion] = a;
                callback(a);
            }, debugErrorDef);
        }

        static void debugErrorDef(string obj) => Debug.LogError(obj);


        public static void LoadAudioAsync(string audioLocaltion, Action<AudioClip> callback)
        {
            LoadAudioAsyncFixed(audioLocaltion,callback,debugErrorDef);
        }

        /// <summary>
        /// 是有条件的...
        /// </summary>
        public static void LoadAudioAsyncFixed(string audioLocaltion, Action<AudioClip> callback,Action<string> onerror)
        {
            // The type is computed from the caller's location before any temp-copy substitution
            // below.
            AudioType type = VisionHelper.ComputeAudioType(audioLocaltion);
            // A location containing '+' is copied to a fresh temp file, and the request is made
            // against that temp path with the type computed above.
            if (audioLocaltion.Contains("+"))
            {
                string fullPath = Path.GetTempFileName();
                Storage.Copy(audioLocaltion,fullPath,true);
                audioLocaltion = fullPath;
            }
            UnityWebRequest req = UnityWebRequestMultimedia.GetAudioClip(audioLocaltion, type);
            req.SendWebRequest().completed += (AsyncOperation sao) =>
            {
                // An HTTP failure, a network failure or a non-empty error string all count as
                // failure; onerror then receives req.error and the success callback is not called.
                if (req.isHttpError || req.isNetworkError || !string.IsNullOrEmpty(req.error))
                {
                    onerror(req.error);
                    return;
                }
                // The clip is extracted and passed to the callback inside the action given to
                // CoroutineProcessor.Begin, not directly in the completion handler.
                CoroutineProcessor.Begin(() => callback(DownloadHandlerAudioClip.GetContent(req)), 0.1f);
            };
        }
        /// <summary>
        /// Marked obsolete as an error, so any call to this overload fails to compile;
        /// LoadAudioAsyncFixed does the same work with a computed type.
        /// </summary>
        [Obsolete("AudioType可信度极低,请忽略此参数使用另一方法构建", true)]
        public static void LoadAudioAsync(string audioLocaltion, Action<AudioClip> callback, Action<string> onerror, AudioType type)
        {
            if (audioLocaltion.Contains("+"))
            {
                string fullPath = Path.GetTempFileName();
                Storage.Copy(audioLocaltion, fullPath, true);
                audioLocaltion = fullPath;
            }
            UnityWebRequest req = UnityWebRequestMultimedia.GetAudioClip(audioLocaltion, type);
            req.SendWebRequest().completed += (AsyncOperation sao) =>
                {
                    if(req.isHttpError || req.isNetworkError || !string.IsNullOrEmpty(req.error))
                {
                        onerror(req.error);
                        return;
                    }
                    CoroutineProcessor.Begin(() => callback(DownloadHandlerAudioClip.GetContent(req)), 0.1f);
                };
        }

        /// <summary>
        /// Coroutine that converts origin to the format for type with ffmpeg and updates the editor
        /// progress bar each frame from the progress ffmpeg writes to stderr. It waits at most 60
        /// seconds of frame time and then kills a process that is still running. onError is called
        /// for an UNKNOWN type, for a process still running and for a timeout, so a timeout can
        /// report two errors.
        /// </summary>
        internal static IEnumerator ConvertFileAsync(string origin, string to, AudioType type , Action<string> onError)
        {
            if (type == AudioType.UNKNOWN)
            {
                MessageBox.ShowTopMost("不能转换音频为未知格式");
                onError("不能转换音频为未知格式");
                yield break;
            }

            // ffmpeg is resolved relative to the current working directory; -f forces the output
            // format from the extension VisionHelper gives for the type, and both paths are quoted
            // so that spaces survive.
            ProcessStartInfo psi = new ProcessStartInfo(new FileInfo("Managed/ffmpeg.exe").FullName)
            {
                Arguments = "-i \"" + origin + "\" -f " + VisionHelper.GetExtension(type) + " \"" + to + "\"",
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardError = true,
            };
            Process _process = Process.Start(psi);
            ProcessWatch watcher = UnityWindowsHelper.WatchProgreeDebug(_process);
            // Placeholder total until ffmpeg reports the input duration, so early progress stays
            // near zero instead of dividing by zero.
            float total = 65535;
            float codec = 0; 
            // Because codec is an out argument, every stderr line overwrites it with whatever
            // tryReadCodecTime writes, even when that call returns false; only lines that are not
            // codec-time lines are tried as a duration.
            watcher.onReadErr = (string m,Process _proc) => {
                if (!FFmpegLogAnalyzer.tryReadCodecTime(m,out codec))
                {
                    if (FFmpegLogAnalyzer.tryReadDuration(m, out float v))
                    {
                        // A zero duration is logged and ignored, so total never becomes zero.
                        if (v != 0)
                        {
                            total = v;
                        }
                        else
                        {
                            EvravelDebug.LogError(m + " 读秒 0");
                        }
                    }
                }
            };
            watcher.onReadLog = (m,_proc) =>
            {
                EvravelDebug.Log(m);
            };
            // Seconds of frame time, counted down with Time.deltaTime rather than wall-clock time.
            float timeout = 60;
            //轮询转换完成
            while (!_process.HasExited && timeout >= 0)
            {
                timeout -= Time.deltaTime;
                // Example: a reported duration of 120 s and an encoded time of 30 s give p = 0.25,
                // shown as 25%.
                float p = codec / total;
                PeldaRelEditor.Editor.Utility.DisplayProgressBar("音频转码中", "文件编码进度 " + p.ToString("0.##%"), p);
                yield return new WaitForEndOfFrame();
            }
            if (!_process.HasExited)
            {
                onError("Process still running");
                _process.Kill();
            }

            // timeout below zero means the budget ran out, whether or not the process finished
            // during the last frame.
            if (timeout < 0)
            {
                MessageBox.ShowTopMost("转换音频超时");
                onError("ConvertFileAsync timeout");
            }
            // The progress bar is cleared on every path that reaches here, including timeout; the
            // UNKNOWN case leaves before the bar is ever shown.
            PeldaRelEditor.Editor.Utility.ClearProgressBar();
        }

        /// <summary>
        /// Blocking counterpart of ConvertFileAsync that polls the process every 500 ms on the
        /// calling thread and only logs stderr progress. It returns false for an UNKNOWN type or
        /// when the 20000 ms budget runs out, after killing a process that is still running; a
        /// process that exits within the budget counts as success.
        /// </summary>
        internal static bool ConverterFileTo(string origin, string to ,AudioType destinateType)
        {
            if (destinateType == AudioType.UNKNOWN)
            {
                MessageBox.ShowTopMost("不能转换音频为未知格式");
                return false;
            }

            ProcessStartInfo psi = new ProcessStartInfo(new FileInfo("Managed/ffmpeg.exe").FullName)
            {
                Arguments = "-i \"" + origin + "\" -f " + VisionHelper.GetExtension(destinateType) + " \"" + to + "\"",
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardError = true,
            };
            Process process = Process.Start(psi);
            ProcessWatch watcher = UnityWindowsHelper.WatchProgreeDebug(process);
            watcher.onReadErr = (m, p) =>
            {
                if(FFmpegLogAnalyzer.tryReadCodecTime(m,out var sec))
                {
                    EvravelDebug.Log("已传" + sec.ToString("0.## s"));
                }
                else if(FFmpegLogAnalyzer.tryReadDuration(m,out var totalSec))
                {
                    EvravelDebug.Log("总计 " + totalSec.ToString("0.## s"));
                }
            };
            watcher.onReadLog = (m, p) =>
            {
                EvravelDebug.Log(m);
            };

            // Counted down by 500 per loop; because the check is >= 0, the loop can sleep 41 times
            // (about 20.5 s) before timeout drops below zero.
            int timeout = 20000;
            //轮询转换完成
            while (!process.HasExited && timeout >= 0)
            {
                timeout -= 500;
                System.Threading.Thread.Sleep(500);
            }
            if (!process.HasExited)
            {
                process.Kill();
            }

            if (timeout < 0)
            {
                MessageBox.ShowTopMost("转换音频超时");
                return false;
            }
            return true;
        }

        internal static string CloneAudioFileToTempWithCustomFormat(string file, AudioType preffer)
        {
            // The target is Temp/<source name without extension>_<6 chars from
            // UidGenerator>.<extension for preffer>, relative to the working directory; the random
            // part keeps repeated conversions of the same file apart.
            string Standardtarget = "Temp/" + System.IO.Path.GetFileNameWithoutExtension(file) + "_" + UidGenerator.GetRamString(6) + "." + VisionHelper.GetExtension(preffer);
            System.IO.FileInfo f = new System.IO.FileInfo(Standardtarget);
            if (!f.Directory.Exists)
                f.Directory.Create();

            if (f.Exists)
                f.Delete();

            // The absolute path is what ffmpeg receives and what the caller gets back.
            Standardtarget = f.FullName;

            if(!ConverterFileTo(file,Standardtarget,preffer))
            {
                // An empty string signals failure, so callers must check it before using the
                // result as a path.
                return "";
            }
            return Standardtarget;
        }

        /// <summary>
        /// the error method is hidden inside and will bring you the Debug.LogError log
        /// </summary>
        public static IEnumerator LoadAudioYield (string uri, Action<AudioClip> callback, AudioType type)
        {
            // Passes debugErrorDef as the error handler, so failures are logged and the callback
            // is not called.
            return LoadAudioYield(uri, callback, debugErrorDef, type);
        }

        public static IEnumerator LoadAudioYield (string uri, Action<AudioClip> callback, Action<string> onerror, AudioType type)
        {
            // Takes the type from the caller and does none of the '+' temp-file handling that
            // LoadAudioAsyncFixed does.
            UnityWebRequest req = UnityWebRequestMultimedia.GetAudioClip(uri, type);

            var ao = req.SendWebRequest();
            yield return ao;
            // Only HTTP and network errors are checked here; the uri is logged before onerror
            // receives the message.
            if (req.isHttpError || req.isNetworkError)
            {
                Debug.LogError(uri);
                onerror(req.error);
            }
            else
                callback(DownloadHandlerAudioClip.GetContent(req));
        }

        /// <summary>
        /// Matching is exact and case-sensitive over the listed spellings: '.mp3' and '.MP3' give
        /// MPEG, while '.Mp3', '.MPEG' or any unlisted extension give UNKNOWN. The extension must
        /// include its leading dot, as Path.GetExtension returns it.
        /// </summary>
        internal static AudioType ExtensionToAudioType(string ext)
        {
            AudioType type = AudioType.UNKNOWN;
            switch (ext)
            {
                case ".MP3":
                case ".mp3":
                case ".mp2":
                case ".MP2":
                case ".MP4":
                case ".mp4":
                case ".mpeg":
                    type = AudioType.MPEG;
                    break;
                case ".ogg":
                case ".OGG":
                    type = AudioType.OGGVORBIS;
                    break;
                case ".wav":
                case ".WAV":
                    type = AudioType.WAV;
                    break;
                default:
                    type = AudioType.UNKNOWN;
                    break;
            }

            return type;
        }

        internal static void PreviewAudioPause()
        {
            _ = PeldaRelEditor.Editor.AudioModule;
            // Stops the shared preview player if it is playing; a pending stop callback then fires
            // from its next Update.
            AudioClipUtilPreviewer.GetAudioPreviewer()?.Stop();
        }


        internal static void PreviewAudio(AudioClip clip)
        {
            // Plays at full volume from the start, replacing whatever the shared preview player
            // was playing.
            AudioClipUtilPreviewer.GetAudioPreviewer()
                ?.Play(clip, 1f);
        }

        /// <summary>
        /// Runs ffmpeg with only an input and an output, so the output format follows ffmpeg's
        /// reading of the target's extension. It blocks the calling thread, polling every 10 ms
        /// with no time limit, and any exception, including a failed start, is swallowed with no
        /// report.
        /// </summary>
        public static void ConvertAudeo(string from,string to)
        {
            try
            {
                FileInfo exe = new FileInfo("Managed/ffmpeg.exe");
                ProcessStartInfo proc =new ProcessStartInfo(exe.FullName, string.Format("-i \"{0}\" \"{1}\"", from, to));
                proc.RedirectStandardError = true;
                proc.RedirectStandardOutput = true;
                proc.UseShellExecute = false;
                proc.CreateNoWindow = true;
                Process process = new Process();
                process.StartInfo = proc;
                process.Start();
                // Asynchronous reads keep both redirected pipes drained while the loop waits,
                // without handling their content.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                while (!process.HasExited)
                {
                    System.Threading.Thread.Sleep(10);
                }
            }
            catch { }
        }
        /// <summary>  
        /// 通过ffmpeg将WAV/inMP3格式音频文件转换为OGG格式  
        /// </summary>  
        /// <param name="fileName">文件全名</param>  
        public static void CreateAudio(string fileName,Action<VisionAudioClip> callBack,Func<string> altText = null)
        {
            // A missing input calls back with null synchronously; a successful conversion calls
            // back later from the load.
            if(!File.Exists(fileName))
            {
                callBack?.Invoke(null);
                return ;
            }
            try
            {
                FileInfo exe = new FileInfo("Managed/ffmpeg.exe");
                // The output folder is a fixed subfolder of the roaming application-data folder,
                // created if missing, and the file gets a 32-character random name with .ogg.
                string desktopFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string outputName = string.Format("{0}\\MovieDirector\\{1}.ogg", desktopFolder, GetRandonString(32));
                FileInfo fi = new FileInfo(outputName);
                if (!fi.Directory.Exists)
                {
                    fi.Directory.Create();
                }
                Debug.Log(outputName);
                ProcessStartInfo proc = new ProcessStartInfo(exe.FullName, string.Format("-i \"{0}\" -f ogg \"{1}\"",fileName, outputName));
                proc.RedirectStandardError = true;
                proc.RedirectStandardOutput = true;
                proc.UseShellExecute = false;
                proc.CreateNoWindow = true;
                Process process = new Process();
                process.StartInfo = proc;
                process.Start();
                // A worker task reads stderr until ffmpeg exits and logs progress; results go back
                // through CoroutineProcessor.Begin rather than being invoked on the worker.
                System.Threading.Tasks.Task.Run(() => {
                    try
                    {
                        float dura = 100000000;
                        // Set by the first Duration line; later Duration lines are ignored, and
                        // size= lines count only after it.
                        bool isStart = false;
                        while (!process.HasExited)
                        {
                            string str = process.StandardError.ReadLine();
                            if (!string.IsNullOrEmpty(str))
                            {
                                //  Duration: 00:00:08.12, start: 0.000000, bitrate: 705 kb/s
                                if (!isStart && str.StartsWith("  Duration:"))
                                {
                                    isStart = true;
                                    // Example: '  Duration: 00:00:08.12, start: ...' keeps the
                                    // text before the first comma, strips the label and trims it
                                    // to '00:00:08.12', which splits into hours 0, minutes 0,
                                    // seconds 8 and fraction 12.
                                    string da = Regex.Replace(str.Split(',')[0],"Duration:",string.Empty).Trim();
                                    print(da);
                                    string[] dd = da.Split(':');
                                    int hour = int.Parse(dd[0]);
                                    int minute = int.Parse(dd[1]);
                                    string[] ss = dd[2].Split('.');
                                    int second = int.Parse(ss[0]);
                                    int m = int.Parse(ss[1]);
                                    dura = (hour * 60 + minute) * 60 + second + m / 60f;
                                }
                                else if (isStart && str.StartsWith("size="))
                                {
                                    //  size=     128kB time=00:00:06.52 bitrate= 161.9kbits/s speed= 184x
                                    str = Regex.Split(str, "bitrate=")[0];
                                    // The time value is taken as the 11 characters ending just
                                    // before 'bitrate=' and split on ':' and '.'; a line with a
                                    // different layout makes a Parse throw, which ends the task
                                    // through the catch below with a null callback.
                                    string[] tt = str.Substring(str.Length - 11).Split(':');
                                    int hour = int.Parse(tt[0]);
                                    int minute = int.Parse(tt[1]);
                                    string[] ss = tt[2].Split('.');
                                    int second = int.Parse(ss[0]);
                                    int m = int.Parse(ss[1]);
                                    float time = (hour * 60 + minute) * 60 + second + m / 60f;
                                    Debug.Log("Process:" + (time / dura * 100f).ToString("F"));
                                }
                            }
                        }
                        if (process.ExitCode == 0)
                        {
                            CoroutineProcessor.Begin(() =>
                        {
                            string url = string.Format("file://{0}", outputName);
                            AudioClipUtil.LoadAudioAsync(url, (AudioClip clip) => {
                                // The clip takes the source file's name with its extension, not
                                // the generated .ogg name.
                                clip.name = Path.GetFileName(fileName);
                                callBack?.Invoke(new VisionAudioClip() { clip = clip });
                            });
                        },0);
                        }
                        else
                        {
                            Debug.Log("Unkow exception." + process.ExitCode);
                            CoroutineProcessor.Begin(() => callBack?.Invoke(null), 0);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("意料之外的错误");
                        Debug.LogError(e.ToString());
                        CoroutineProcessor.Begin(() => callBack?.Invoke(null), 0);
                    }
                });
            }
            catch
            {
                // Failures before the task starts, such as ffmpeg failing to start, report null
                // synchronously.
                callBack?.Invoke(null);
            }
        }

        static void print(object dura) => Debug.Log(dura.ToString());

        /// <summary>
        /// Builds v characters, each drawn from the 16 lowercase hex digits; upper only changes the
        /// letters a to f.
        /// </summary>
        static string GetRandonString(int v,bool upper = false)
        {
            string st = "abcdef0123456789";
            // Seeded from a new Guid, so calls within the same tick still get different strings.
            System.Random a = new System.Random(Guid.NewGuid().GetHashCode());
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < v; i++)
            {
                sb.Append(st[a.Next() % st.Length]);
            }
            return !upper ? sb.ToString() : sb.ToString().ToUpper();
        }
    }
	/// <summary>
	/// Singleton player that plays one clip at a time with PlayOneShot and reports completion per
	/// clip; its GameObject is deactivated between previews, which also stops Update.
	/// </summary>
	class AudioClipSoloPreview : MonoBehaviour
	{
        private static AudioClipSoloPreview activeInstance;
        private AudioSource player;

        AudioClip currentClip;
        Func<bool> abort;
        Action finished;

        void Update()
        {
            // abort is polled every frame while the object is active; returning true stops
            // playback, and the check below then finishes the preview in the same frame.
            if (abort != null && abort.Invoke())
            {
                player.Stop();
            }
            if (!player.isPlaying)
            {
                // finished runs through Program.SafeRun and is then cleared so it fires once; the
                // object stays inactive until the next preview reactivates it.
                this.gameObject.SetActive(false);
                Program.SafeRun(finished, "安全运行的时候发生了错误");
                finished = null;
            }
        }


        void preview(AudioClip clip,Func<bool> abort,Action onfinished)
        {
            currentClip = clip;
            this.abort = abort;
            this.gameObject.SetActive(true);
            // Replacing a preview that is still playing stops it and calls its finished callback
            // directly, before the new callback is stored.
            if (player.isPlaying)
            {
                player.Stop();
                finished?.Invoke();
            }
            finished = onfinished;
            player.PlayOneShot(clip);
        }

        public static void Preview(AudioClip clip,Action onfinished,Func<bool> abort = null)
        {
            GetOrCreateInstance().preview(clip, abort, onfinished);
        }

        static AudioClipSoloPreview GetOrCreateInstance ()
        {
            // Unity's overloaded bool test treats a destroyed instance as missing, so a fresh
            // player object is built after destruction.
            if (!activeInstance)
            {
                GameObject g = new GameObject("[audio preview player]");
                activeInstance = g.AddComponent<AudioClipSoloPreview>();
                activeInstance.player = activeInstance.RawComponent<AudioSource>();
                activeInstance.player.playOnAwake = false;
                activeInstance.player.loop = false;
            }
            return activeInstance;
        }
    }

    /// <summary>
    /// Shared single preview player; its static Preview forwards to AudioClipSoloPreview, which
    /// uses a separate player object.
    /// </summary>
    public class AudioClipUtilPreviewer : MonoBehaviour
    {
        public static void Preview(AudioClip clip,Action onFinished,Func<bool> abort)
        {
            AudioClipSoloPreview.Preview(clip, onFinished, abort);
        }

        static AudioClipUtilPreviewer activeInstance;
        AudioSource player;

        /// <summary>
        /// One-shot callback fired when the current playback stops, either from Update or when Play
        /// interrupts it.
        /// </summary>
        Action onStopNextCall = null;
        /// <summary>
        /// 静态预览, 访问这个方法的时候会创建一个预览类, 这种做法很低效
        /// </summary>
        public static AudioClipUtilPreviewer GetAudioPreviewer () => GetOrCreateInstance ();

        void OnDestroy()
        {
            // Clears the static reference so the next GetOrCreateInstance builds a new player.
            activeInstance = null;
        }

        void Update ()
        {
            // Fires as soon as nothing is playing, so a callback set while idle runs on the next
            // frame unless Play starts first.
            if (onStopNextCall != null && !player.isPlaying)
            {
                callbackAndClear();
            }
        }

        void callbackAndClear()
        {
            onStopNextCall();
            this.onStopNextCall = null;
        }

        public void Play (AudioClip clip, float volume)
        {
            // An interrupted clip's pending callback fires before the new clip starts, so it never
            // carries over to the new clip.
            if(player.isPlaying)
            {
                player.Stop();
                if (onStopNextCall != null)
                {
                    callbackAndClear();
                }
            }
            player.clip = clip;
            player.time = 0;
            player.volume = volume;
            player.Play();
        }

        static AudioClipUtilPreviewer GetOrCreateInstance ()
        {
            if (activeInstance)
            {
                return activeInstance;
            }
            GameObject g = new GameObject("[audio preview player]");
            AudioClipUtilPreviewer itr = g.AddComponent<AudioClipUtilPreviewer>();
            // Init stores activeInstance, which later lookups return instead of creating another
            // player.
            itr.Init();
            return itr;
        }

        void Init ()
        {
            activeInstance = this;
            player = this.RawComponent<AudioSource>();
            player.playOnAwake = false;
            player.loop = false;
        }

        internal void Pause ()
        {
            if (player.isPlaying)
                player.Pause();
        }
        internal void UnPause()
        {
            // UnPause is only called when nothing is playing, which includes a paused source.
            if (!player.isPlaying)
                player.UnPause();
        }

        internal void Stop()
        {
            if (player!=null && player.isPlaying)
                player.Stop();
        }

        public void SetPreviewCallback (Action onStop)
        {
            this.onStopNextCall = onStop;
        }
    }

}
