// Stand-in for Unity's video player (UnityEngine.VideoModule): it holds its source (url or clip),
// target and settings; Prepare completes at the next frame, and while playing its time runs with
// the wall clock. No frame is decoded.
using System;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }
    public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }
    public enum VideoTimeReference { Freerun, InternalTime, ExternalTime }
    public enum VideoAspectRatio { NoScaling, FitVertically, FitHorizontally, FitInside, FitOutside, Stretch }

    public sealed class VideoClip : Object
    {
        public string originalPath { get; set; }
        public double length { get; set; }
        public ulong frameCount { get; set; }
        public double frameRate { get; set; }
        public uint width { get; set; }
        public uint height { get; set; }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);

        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event EventHandler loopPointReached;
        public event EventHandler seekCompleted;
        public delegate void TimeEventHandler(VideoPlayer source, double seconds);
        public event ErrorEventHandler errorReceived;
        public event FrameReadyEventHandler frameReady;
        /// <summary>Never raised: the stand-in drops no frame and needs no resync.</summary>
        public event EventHandler frameDropped;
        public event TimeEventHandler clockResyncOccurred;

        double m_Time;
        float m_StartedAt;
        bool m_Playing, m_Paused;

        public VideoSource source { get; set; }
        public string url { get; set; }
        public VideoClip clip { get; set; }
        public VideoRenderMode renderMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Camera targetCamera { get; set; }
        public Renderer targetMaterialRenderer { get; set; }
        public string targetMaterialProperty { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; }
        public VideoTimeReference timeReference { get; set; }
        public VideoAspectRatio aspectRatio { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool waitForFirstFrame { get; set; } = true;
        public bool skipOnDrop { get; set; } = true;
        public bool isLooping { get; set; }
        public bool sendFrameReadyEvents { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public bool isPrepared { get; private set; }
        public bool isPlaying => m_Playing && !m_Paused;
        public bool isPaused => m_Paused;
        public bool canSetTime => true;
        public Texture texture => targetTexture;
        public ushort controlledAudioTrackCount { get; set; }

        /// <summary>The length is the clip's; a url video's length is not known without decoding (0).</summary>
        public double length => clip != null ? clip.length : 0;
        public ulong frameCount => clip != null ? clip.frameCount : 0;
        public float frameRate => clip != null ? (float)clip.frameRate : 0f;
        public uint width => clip != null ? clip.width : 0;
        public uint height => clip != null ? clip.height : 0;

        public double time
        {
            get { var t = m_Time + (isPlaying ? (Time.realtimeSinceStartup - m_StartedAt) * playbackSpeed : 0); return length > 0 ? Math.Min(t, length) : t; }
            set { m_Time = value; m_StartedAt = Time.realtimeSinceStartup; seekCompleted?.Invoke(this); }
        }
        /// <summary>The playback clock: the same as time, since no frame lags behind.</summary>
        public double clockTime => time;
        public long frame
        {
            get => (long)(time * frameRate);
            set => time = frameRate > 0 ? value / (double)frameRate : 0;
        }

        public void Prepare()
        {
            if (isPrepared) return;
            PlayerLoop.Post(() => { isPrepared = true; prepareCompleted?.Invoke(this); });
        }
        public void Play()
        {
            if (m_Playing && !m_Paused) return;
            m_StartedAt = Time.realtimeSinceStartup;
            m_Playing = true; m_Paused = false;
            if (!isPrepared) Prepare();
            started?.Invoke(this);
        }
        public void Pause() { if (!isPlaying) { m_Paused = true; return; } m_Time = time; m_Paused = true; m_Playing = true; }
        public void Stop() { m_Playing = false; m_Paused = false; m_Time = 0; isPrepared = false; }
        public void StepForward() { if (frameRate > 0) m_Time += 1.0 / frameRate; }
        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { }
        public void SetDirectAudioMute(ushort trackIndex, bool mute) { }
        public void SetDirectAudioVolume(ushort trackIndex, float volume) { }
    }
}
