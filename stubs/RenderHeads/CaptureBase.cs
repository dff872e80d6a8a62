// Stand-in for RenderHeads AVPro Movie Capture (RenderHeads.Media.AVProMovieCapture): the capture
// component base that the program subclasses, its motion-blur and audio helpers, and the native
// encoder's entry points. The encoder is ffmpeg (Encoder.cs): a capture opens it when it starts,
// sends it a frame on each CaptureFrameBuffer event and closes the file when it stops.
using System;
using System.IO;
using UnityEngine;

namespace RenderHeads.Media.AVProMovieCapture
{
    public static partial class NativePlugin
    {
        public enum PluginEvent { CaptureFrameBuffer }

        public enum PixelFormat { RGBA32 }
    }

    /// <summary>Accumulates several rendered sub-frames into one motion-blurred frame.</summary>
    public partial class MotionBlur : MonoBehaviour
    {
        /// <summary>True once all sub-frames of the current frame are accumulated.</summary>
        public bool IsFrameAccumulated { get; internal set; }
    }

    /// <summary>Collects the audio the engine plays, for the encoder.</summary>
    public class UnityAudioCapture : MonoBehaviour
    {
        /// <summary>The samples collected since the last read; none are collected here.</summary>
        public IntPtr ReadData(out int length)
        {
            length = 0;
            return IntPtr.Zero;
        }
    }

    public abstract partial class CaptureBase : MonoBehaviour
    {
        public enum Resolution { Custom }

        public enum FrameRate
        {
            Fifteen = 15,
            TwentyFour = 24,
            TwentyFive = 25,
            Thirty = 30,
            Sixty = 60,
            Ninety = 90,
            OneTwenty = 120,
        }

        public FrameRate _frameRate = FrameRate.Thirty;
        public int _renderAntiAliasing = -1;
        public bool _useMotionBlur;
        public bool _supportTextureRecreate;
        public Vector2 _renderSize = new Vector2(1920, 1080);

        protected bool _capturing;
        protected bool _paused;
        protected int _handle = -1;
        protected bool _useWaitForEndOfFrame = true;
        protected WaitForEndOfFrame _waitForEndOfFrame = new WaitForEndOfFrame();
        protected MotionBlur _motionBlur;
        protected UnityAudioCapture _audioCapture;
        protected NativePlugin.PixelFormat _pixelFormat;
        protected bool _isTopDown = true;

        /// <summary>The width and height frames are recorded at.</summary>
        protected int _targetWidth, _targetHeight;
        protected string _filePath;

        float _timeSinceLastFrame;
        int _framesSinceFpsUpdate;
        float _fpsTimer;

        /// <summary>The encoding rate measured over the last second.</summary>
        public float FPS { get; private set; }

        public virtual void Start() { }

        void Update()
        {
            if (_capturing) UpdateFrame();
        }

        public virtual void UpdateFrame() { }

        public bool IsCapturing() => _capturing;

        /// <summary>The file of the last capture started.</summary>
        public string LastFilePath => _filePath;

        public bool IsUsingMotionBlur() => _useMotionBlur && _motionBlur != null;

        protected bool IsRecordingUnityAudio() => _audioCapture != null;

        /// <summary>Starts a capture when PrepareCapture agrees.</summary>
        public bool StartCapture()
        {
            if (_capturing || !PrepareCapture()) return false;
            _capturing = true;
            _paused = false;
            _timeSinceLastFrame = 0;
            return true;
        }

        public void StopCapture()
        {
            if (!_capturing) return;
            UnprepareCapture();
        }

        /// <summary>Stops the capture and deletes its file.</summary>
        public void CancelCapture()
        {
            if (!_capturing) return;
            UnprepareCapture();
            if (File.Exists(_filePath)) File.Delete(_filePath);
        }

        /// <summary>Opens the encoder for the file, size and frame rate set; true when the capture may begin.</summary>
        public virtual bool PrepareCapture()
        {
            _handle = NativePlugin.CreateRecorder(_filePath, _targetWidth, _targetHeight, (int)_frameRate);
            return _handle >= 0;
        }

        /// <summary>Closes the encoder, which finishes the file.</summary>
        public virtual void UnprepareCapture()
        {
            if (_handle >= 0) NativePlugin.StopRecorder(_handle);
            _capturing = false;
            _paused = false;
            _handle = -1;
        }

        public virtual Texture GetPreviewTexture() => null;

        public virtual void OnDestroy()
        {
            StopCapture();
        }

        /// <summary>Adds the time since the last frame to the frame timer.</summary>
        protected void TickFrameTimer()
        {
            _timeSinceLastFrame += Time.deltaTime;
        }

        /// <summary>True when enough time has passed for the next frame at the chosen frame rate.</summary>
        protected bool CanOutputFrame() => _timeSinceLastFrame >= 1f / (int)_frameRate;

        /// <summary>Takes one frame's time off the frame timer after a frame went out.</summary>
        protected void RenormTimer()
        {
            float frameTime = 1f / (int)_frameRate;
            if (_timeSinceLastFrame >= frameTime) _timeSinceLastFrame -= frameTime;
        }

        protected void UpdateFPS()
        {
            _framesSinceFpsUpdate++;
            _fpsTimer += Time.deltaTime;
            if (_fpsTimer >= 1f)
            {
                FPS = _framesSinceFpsUpdate / _fpsTimer;
                _framesSinceFpsUpdate = 0;
                _fpsTimer = 0;
            }
        }

        /// <summary>Runs the event in the encoder: CaptureFrameBuffer sends it the target's frame.</summary>
        protected void RenderThreadEvent(NativePlugin.PluginEvent renderEvent) => NativePlugin.EncodeFrame(_handle);

        protected void SelectRecordingResolution(int width, int height)
        {
            _targetWidth = width;
            _targetHeight = height;
        }

        /// <summary>A file name in the user's video folder made from the time and the frame size.</summary>
        protected void GenerateFilename()
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
            if (string.IsNullOrEmpty(folder)) folder = Path.GetTempPath();
            Directory.CreateDirectory(folder);
            _filePath = Path.Combine(folder, string.Format("MovieCapture_{0:yyyy-MM-dd_HH-mm-ss}_{1}x{2}.mp4", DateTime.Now, _targetWidth, _targetHeight));
        }
    }
}
