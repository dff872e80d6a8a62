// Stand-in for Unity's video player (UnityEngine.VideoModule): it holds its source (url or clip),
// target and settings; Prepare completes at the next frame, and while playing its time runs with
// the wall clock to the clip's end (or loops). No frame is decoded; a local MP4 url's length is read
// from its movie header (mvhd) when prepared.
using System;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }
    public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }
    public enum VideoTimeReference { Freerun, InternalTime, ExternalTime }

    public sealed class VideoClip : Object
    {
        public double length { get; set; }
        public uint width { get; set; }
        public uint height { get; set; }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);
        public delegate void TimeEventHandler(VideoPlayer source, double seconds);

        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event EventHandler loopPointReached;
        public event EventHandler seekCompleted;
        /// <summary>Never raised: nothing is decoded, so no error, frame, drop or resync happens.</summary>
        public event ErrorEventHandler errorReceived;
        public event FrameReadyEventHandler frameReady;
        public event EventHandler frameDropped;
        public event TimeEventHandler clockResyncOccurred;

        double m_Time, m_UrlLength;
        float m_StartedAt;
        bool m_Playing;

        public VideoSource source { get; set; }
        string m_Url;
        /// <summary>A new url stops the player, to be prepared again.</summary>
        public string url { get => m_Url; set { if (m_Url != value) { m_Url = value; m_UrlLength = 0; Stop(); } } }
        public VideoClip clip { get; set; }
        public VideoRenderMode renderMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; }
        public VideoTimeReference timeReference { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public bool isPrepared { get; private set; }
        public bool isPlaying => m_Playing;
        public Texture texture => targetTexture;

        /// <summary>The length is the clip's, or a prepared local MP4 url's (else 0).</summary>
        public double length => source == VideoSource.VideoClip ? (clip != null ? clip.length : 0) : m_UrlLength;
        public uint width => clip != null ? clip.width : 0;
        public uint height => clip != null ? clip.height : 0;

        double Elapsed => m_Playing ? (Time.realtimeSinceStartup - m_StartedAt) * playbackSpeed : 0;
        public double time
        {
            get { var t = m_Time + Elapsed; return length > 0 ? Math.Min(t, length) : t; }
            set { m_Time = value; m_StartedAt = Time.realtimeSinceStartup; seekCompleted?.Invoke(this); }
        }
        /// <summary>The playback clock: the same as time, since no frame lags behind.</summary>
        public double clockTime => time;

        public void Prepare()
        {
            if (isPrepared) return;
            PlayerLoop.Post(() => { m_UrlLength = Mp4Length(url); isPrepared = true; prepareCompleted?.Invoke(this); });
        }

        /// <summary>The duration in the movie header of an MP4 file's moov box, in seconds; 0 for no such file.</summary>
        static double Mp4Length(string file)
        {
            if (!System.IO.File.Exists(file)) return 0;
            var b = System.IO.File.ReadAllBytes(file);
            long U(int at, int n) { long v = 0; for (var k = 0; k < n; k++) v = v << 8 | b[at + k]; return v; }
            for (var i = 0; i + 32 <= b.Length;)
            {
                var type = System.Text.Encoding.ASCII.GetString(b, i + 4, 4);
                if (type == "moov") { i += 8; continue; }
                if (type == "mvhd")
                    return b[i + 8] == 1 ? (double)U(i + 32, 8) / U(i + 28, 4) : (double)U(i + 24, 4) / U(i + 20, 4);
                if (U(i, 4) < 8) return 0;
                i += (int)U(i, 4);
            }
            return 0;
        }
        public void Play()
        {
            if (m_Playing) return;
            m_StartedAt = Time.realtimeSinceStartup;
            m_Playing = true;
            if (!isPrepared) Prepare();
            started?.Invoke(this);
        }
        public void Pause() { if (!m_Playing) return; m_Time = time; m_Playing = false; }
        public void Stop() { m_Playing = false; m_Time = 0; isPrepared = false; }

        /// <summary>At the end: loop back to the start, or stop there; either way loopPointReached is raised.</summary>
        void Update()
        {
            if (!m_Playing || length <= 0 || m_Time + Elapsed < length) return;
            if (isLooping) { m_Time = 0; m_StartedAt = Time.realtimeSinceStartup; }
            else { m_Time = length; m_Playing = false; }
            loopPointReached?.Invoke(this);
        }
    }
}
