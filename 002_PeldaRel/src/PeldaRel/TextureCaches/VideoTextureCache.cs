/*
 * Serves video frames at arbitrary times by extracting them to JPEG files on demand and loading
 * them through a memory-bounded texture pool. VideoCache reads the file's metadata once to fix the
 * frame rate and length. SampleVideoCache works in whole seconds: the first Seek into a second
 * starts an asynchronous FFmpeg extraction of that second's frames. Until the exit callback marks
 * that second finished, each Seek there passes null to the callback. After that, the time is
 * mapped to a frame file name and the pool loads it, evicting its oldest textures when its
 * estimated byte budget is exceeded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.Experimental.Rendering;

/// <summary>
/// 基于动态加载缓存的视频载入器
/// </summary>
namespace PeldaRel.TextureCaches
{
    /// <summary>
    /// 视频载入器,提供视频任意时间点画面的加载
    /// </summary>
    public abstract class VideoCache
    {
        protected float duration;
        protected string m_File;
        protected FFmpegWrapper.VideoMetadata meta;
        /// <summary>
        /// The constructor always assigns this, so later nullable arithmetic on it has a value.
        /// </summary>
        protected float? fps;

        /// <summary>
        /// 跳转到指定时间点上,并且试图加载该该附近的内容
        /// </summary>
        /// <param name="time">时间点</param>
        /// <param name="callback">首帧试图加载时,当前帧所对应的回调 ,当首帧还没完成加载时参数为Null,完成加载后参数为该时间点的贴图</param>
        public abstract void Seek(float time, Action<Texture2D> callback);

        public string CacheLocation { get; set; }

        public float Length { get => duration; }

        public VideoCache(string file)
        {
            m_File = file;
            FFmpegWrapper.FFMPEG_Util.TryParseVideoMeta(file, out meta);
            var vmain = meta.MainVideoStream;
            // Falls back to 60 frames per second when the main video stream or its frame rate is
            // missing.
            if (vmain != null && vmain.FrameRate.HasValue)
            {
                fps = (float)vmain.FrameRate.Value;
            }
            else
            {
                fps = 60;
            }
            // Without a duration in the metadata, only an error is logged and duration stays 0, so
            // Length reports 0.
            if (meta.Duration != null)
            {
                duration = (float)meta.Duration.Value.TotalSeconds;
            }
            else
            {
                UnityEngine.Debug.LogError("meta missing duration. ");
            }
        }

        /// <summary>
        /// 为指定的视频文件创建一个简单的视频缓存
        /// </summary>
        /// <param name="videofile">视频文件</param>
        /// <returns>返回创建的视频缓存</returns>
        public static VideoCache MakeEasyCache(string videofile)
        {
            var cache = new SampleVideoCache(videofile);
            return cache;
        }
    }
    /// <summary>
    /// Tracks extraction for one whole second of video: state moves from begin to running when
    /// extraction is requested, and to finished when the process exits.
    /// </summary>
    class ExtraTask
    {
        public int sec;
        public ExtraState state;
    }

    class SampleVideoCache : VideoCache
    {
        protected VideoTexturePool caches;
        /// <summary>
        /// Only the most recent Seek's callback is kept, and touch uses it.
        /// </summary>
        Action<Texture2D> callback;
        /// <summary>
        /// One entry per whole second ever requested, keyed by that second; entries are never
        /// removed, so each second is extracted at most once per cache.
        /// </summary>
        Dictionary<int, ExtraTask> tasks;
        string frame_prefix = "_cache_frame_";
        internal SampleVideoCache(string file) : base(file)
        {

            caches = new VideoTexturePool();
            // Frames are written to a cache/frames folder under the user's application data
            // folder, which is created if absent.
            CacheLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "com.example.peldarel", "cache", "frames");
            Directory.CreateDirectory(CacheLocation);

            tasks = new Dictionary<int, ExtraTask>();
            // The usable length is capped at 10 seconds, and Length reports the capped value.
            if (duration > 10)
            {
                duration = 10;
            }
            UnityEngine.Debug.LogError("Total:" + duration);
        }

        public override void Seek(float time, Action<Texture2D> callback)
        {
            this.callback = callback;
            // Truncation picks the second: a time of 3.7 seeks into second 3.
            var sec = (int)time;
            if (!tasks.ContainsKey(sec))
            {
                GetReadyExtra(sec);
            }
            /* 
            设计：
            当Seek时如果没有缓存这个时间，则开始建立一个缓存时间
            否则则检查缓存是否完毕，如果已经OK了，则读取这个时间点上的SEC 1到SEC 1.9 9的时间点上的缓存
            */
            touch(time);
        }

        void touch(float time)
        {
            // tasks[sec] exists here because Seek registers the second before calling touch.
            var sec = (int)time;

            /* 如果已经完成抽取,则给出播放内容 */
            if (tasks[sec].state == ExtraState.finished)
            {
                var playbackFrame = time2framefile(time);
                // When the frame file is missing, only an error is logged and the callback is not
                // invoked for this seek.
                if (File.Exists(playbackFrame))
                    caches.LoadAsync(playbackFrame, callback);
                else{
                    UnityEngine.Debug.LogError("File Missing: "+playbackFrame);
                }
            }
            else
            {
                /* 还没有完成抽取,则先给出一个占位UV */
                callback(null);
            }
        }

        string time2framefile(float time)
        {
            var sec = (int)time;
            var msec = time % 1f;
            // Frames are numbered from 1 within each second: at 30 fps, time 3.5 gives sec 3,
            // fraction 0.5, frame 16 and the file _cache_frame__3_0016.jpg. The cast relies on fps
            // never being null.
            var frame = (int)(msec * fps) + 1;
            var fileName = string.Format("{0}_{1}_{2:D4}.jpg", frame_prefix, sec, frame);

            var fileToLoad = new FileInfo(Path.Combine(CacheLocation, fileName)).FullName;

            return fileToLoad;
        }
        void GetReadyExtra(int sec)
        {
            UnityEngine.Debug.LogWarning("Going to get ready no " + sec);
            var task = new ExtraTask();
            task.sec = sec;
            task.state = ExtraState.begin;
            tasks.Add(sec, task);
            Action onFinished = () =>
              {
                  UnityEngine.Debug.LogError(string.Format("Extra :{0} finished.", task.sec));
                  task.state = ExtraState.finished;
              };
            // Set before the extraction call starts, so the exit callback's finished is never
            // overwritten.
            task.state = ExtraState.running;
            // The prefix passed to FFmpeg matches the one time2framefile builds, and %04d gives
            // the four-digit frame numbers that method formats.
            ExtraOneSecondVideoFrames(
              videofile: m_File,
              sec: sec,
              outputlocation: CacheLocation,
              pattern: "%04d",
              processLog: ExtraFramesLogProcess,
              onProcessExit: onFinished,
              format: ".jpg",
              prefix: string.Format("{0}_{1}_", frame_prefix, sec),
              fps: fps
            );
        }

        void ExtraFramesLogProcess(string log)
        {
        }

        /*
        设计：
        ffmpeg -I xxx.mp4 -r fps -f image2 "Path/Seq_%6d.png" 
        */
        /// <summary>
        /// 从视频文件中提取指定秒s开始1秒（包括1秒）的帧，并且按序列输出到指定文件
        /// </summary>
        /// <param name="pattern">起始的格式化格式 ,例子: "%04d" </param>
        /// <param name="format">输出图片的格式 ,例子:".png" 或 ".jpg"</param>
        /// 
        /// <param name="prefix">文件的前缀</param>
        /// <remarks>
        /// SEC00_0000.png
        /// SEC00_0001.png
        /// SEC01_0001.png
        /// SEC01_0002.png
        /// SEC02_0001.png
        /// SEC02_0002.png
        /// 当传入的内容为: new SeqFramePattern("drama/SEC", "%04d",".png")时
        /// 期待的结果为:SEC00_0000.png  但这里将忽略这个格式化的时间精度
        /// </remarks>
        public static void ExtraOneSecondVideoFrames(string videofile, int sec, string outputlocation, string pattern, Action<string> processLog, Action onProcessExit, string format = ".jpg", string prefix = "", float? fps = null)
        {
            // Requests frames from sec to sec + 1 at the given fps with hardware decoding,
            // asynchronously; onProcessExit is how the caller learns that the process ended.
            FFmpegWrapper.FFMPEG_Util.ExtractFrames(
              videofile, outputlocation, processLog,
              start_sec: sec,//开始点
              end_sec: sec + 1,
              hw: true,
              onProcessExit,
              async: true,
              fps: fps,
              name_prefix: prefix,
              pattern: pattern,
              format: format
            );
        }
    }

    /// <summary>
    /// Cache entry holding the source file, its texture and the byte estimate counted against the
    /// pool budget.
    /// </summary>
    class texture_load_pair
    {


        public string file;
        public Texture2D tex;
        public int size;
    }
    public class VideoTexturePool
    {

        MemoryManager memoryManager;
        /// <summary>
        /// Share of queued textures evicted when the budget is exceeded.
        /// </summary>
        public float freeUsageRatio = .8f;

        Dictionary<string, texture_load_pair> textureCaches = new Dictionary<string, texture_load_pair>();
        /// <summary>
        /// Insertion order of cached files; eviction dequeues from here, so the oldest loads go
        /// first regardless of how recently they were used.
        /// </summary>
        Queue<string> textureQueue = new Queue<string>();

        public VideoTexturePool(int size = 512)
        {
            memoryManager = new MemoryManager();
            // size is in megabytes: the default of 512 gives a budget of 536,870,912 bytes.
            memoryManager.stress = 1048576 * size;
        }
        public void LoadAsync(string file, Action<Texture2D> onComplete)
        {

            // A cached file is returned as is; otherwise it is read and decoded synchronously on
            // the calling thread, so the callback runs before this method returns.
            if (!textureCaches.ContainsKey(file))
            {
                var bytes = File.ReadAllBytes(file);
                var t2d = new Texture2D(4, 4, GraphicsFormat.RGBA_DXT1_SRGB, TextureCreationFlags.None);
                t2d.LoadImage(bytes);

                // Estimated at 2 bytes per pixel: a 1920 by 1080 frame counts 4,147,200 bytes.
                var memoryUsed = t2d.width * t2d.height * 2;
                memoryManager.used += memoryUsed;
                var name = Path.GetFileNameWithoutExtension(file);
                t2d.name = "v_cached_" + name;
                textureCaches.Add(file, new texture_load_pair()
                {
                    file = file,
                    size = memoryUsed,
                    tex = t2d
                });
                textureQueue.Enqueue(file);
            }
            onComplete.Invoke(textureCaches[file].tex);
            TestMemoryStress();
        }


        public void TestMemoryStress()
        {
            if (memoryManager.isStrssOver)
            {
                stress_out();
            }
        }
        void stress_out()
        {

            // Evicts 80% of queued entries by default, with a minimum of 2: 10 queued entries
            // evict 8, while 1 queued entry is evicted and the loop stops once the queue is empty.
            var count = (int)(textureQueue.Count * freeUsageRatio);
            if (count < 2) count = 2;


            for (int i = 0; i < count; i++)
            {
                if (textureQueue.Count > 0)
                {
                    var f = textureQueue.Dequeue();
                    var tl = textureCaches[f];
                    textureCaches.Remove(f);
                    // Each evicted texture is destroyed and its estimate subtracted, keeping used
                    // in step with the dictionary contents.
                    GameObject.Destroy(tl.tex);
                    memoryManager.used -= tl.size;
                }
            }
            // Every eviction pass is followed by Unity's unused-asset unload and a full garbage
            // collection.
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }






    }


    public class MemoryManager
    {
        long stress_value;
        long used_value;
        public long stress
        {
            get { return stress_value; }
            set { stress_value = value; }
        }
        public long used
        {
            get { return used_value; }
            set { used_value = value; }
        }

        public bool isStrssOver
        {
            // Strictly greater, so usage exactly at the budget does not trigger eviction.
            get { return stress < used; }
        }

        public override string ToString()
        {
            // Float division, so a zero budget yields infinity or NaN rather than an exception.
            // For the megabyte figures, used and stress are first divided by 1024 as integers,
            // dropping leftover bytes below a kilobyte.
            var percent = used * 1f / stress;
            return string.Format("used:{0:F2} mb, current : {1:P2}  [{2:F2} mb]", used / 1024 / 1024f, percent, stress / 1024 / 1024f);
        }
    }
}
