/*
 * A capture component that renders a list of cameras into one temporary RenderTexture and hands
 * its native pointer to the AVPro native encoder. PrepareCapture rejects Direct3D 9 and
 * non-emulated OpenGL. It allocates or reuses the target at _renderSize, using the first camera's
 * anti-aliasing, then calls the base. UpdateFrame calls Capture either at once or from an
 * end-of-frame coroutine. Capture fills the target, by rendering the cameras or blitting the
 * motion-blur result, then triggers the native frame capture and encodes pending audio.
 * UnprepareCapture clears the native pointer, and OnDestroy releases the texture.
 */
using UnityEngine;

using Rendering = RenderHeads.Media.AVProMovieCapture.NativePlugin;

[AddComponentMenu("Vision/Vision Video Capture Pro", 1)]
public class VisionVideoCapturePro : RenderHeads.Media.AVProMovieCapture.CaptureBase
{
    /// <summary>
    /// Rendered in array order into the same target; index 0 also sets anti-aliasing and motion
    /// blur.
    /// </summary>
    [SerializeField] RendererCamera[] _cameras;

	private RenderTexture _target;
	/// <summary>
	/// Native handle of _target, fetched again each frame only when _supportTextureRecreate is set.
	/// </summary>
	private System.IntPtr _targetNativePointer = System.IntPtr.Zero;

    public void SetCameras(params RendererCamera[] cams)
    {
        _cameras = cams;
    }

    /// <summary>
    /// Returns true when no capture is running; state is then empty, otherwise a message.
    /// </summary>
    public bool CheckCaptureState(out string state)
    {
        CheckState(out bool answer, out state);
        return answer;
	}

	public void CheckState(out bool isfree, out string state)
	{
		isfree = !IsCapturing();
		state  = isfree ? "" : "渲染任务未完成";
	}

    public override void Start()
    {
        base.Start();
    }

	public override void UpdateFrame()
	{
		if (_useWaitForEndOfFrame)
		{
			// Start coroutine to wait until end of frame to capture frame
			if (_capturing && !_paused)
			{
				// Starts one coroutine per frame while capturing and not paused.
				StartCoroutine(FinalRenderCapture());
			}
            base.UpdateFrame();
			return;
		}
        base.UpdateFrame();
        this.Capture();
	}

	private System.Collections.IEnumerator FinalRenderCapture()
	{
		yield return _waitForEndOfFrame;

        Capture();
    }

	void Capture()
	{
		TickFrameTimer();
		if (_capturing && !_paused)
		{
			bool canCapture = true;
			if (IsUsingMotionBlur())
			{
				// With motion blur, a frame is written only once accumulation has finished it.
				canCapture = _motionBlur.IsFrameAccumulated;
			}

			// A negative _handle means no encoder session is open.
			if (canCapture && _handle >= 0 && CanOutputFrame())
			{
				if (!IsUsingMotionBlur())
				{
					UpdateTexture();
				}
				else
				{
					_target.DiscardContents();
					Graphics.Blit(_motionBlur.FinalTexture, _target);
				}

				if (_supportTextureRecreate)
				{
					// Refetched because the texture's native object may have been recreated.
					_targetNativePointer = _target.GetNativeTexturePtr();
				}

				// The pointer must be set before the render-thread event so the native side reads
				// the current texture.
				Rendering.SetTexturePointer(_handle, _targetNativePointer);
				RenderThreadEvent(Rendering.PluginEvent.CaptureFrameBuffer);

				// Record audio
				if (IsRecordingUnityAudio())
				{
					int audioDataLength;
					System.IntPtr ptr = _audioCapture.ReadData(out audioDataLength);
					// Skips encoding when no new audio samples were read.
					if (audioDataLength > 0)
					{
						Rendering.EncodeAudio(_handle, ptr, (uint)audioDataLength);
					}
				}

				UpdateFPS();
			}
		}

        base.UpdateFrame();
		RenormTimer();
	}

	private void UpdateTexture()
	{
		// Requires _cameras to be non-null; each entry is rendered into _target and its camera
		// settings are then put back.
		int count   = _cameras.Length;
		for (var i = 0; i < count; i++)
		{
			var camera = _cameras[i].camera;
			var rect   = camera.rect;

			// Ensure full viewport rendering for AVPro video capture
			// This covers situations like tablet devices with notches, where the rect
			// is changed to account for the different viewport size
			var fixRect = new Rect(0f, 0f, 1f, 1f);

			// Work around for this odd behaviour seen on URP
			// With stacked cameras, Unity changes the clear flags, removing the color
			// information of the first camera in the stack
			// In practise this change only needs to be temporary to draw all of the cameras

			var ignoreDebugRenderer = (camera.clearFlags != CameraClearFlags.Skybox);
			var cacheClearFlags     = camera.clearFlags;
			// Skybox cameras keep their clear; all others draw with Nothing so they layer over
			// what is already in _target, and the original flags are restored afterwards.
			if (ignoreDebugRenderer)
			{
				camera.clearFlags = CameraClearFlags.Nothing;
			}

			camera.rect = fixRect;
			// The camera's own target is restored after the manual render, so its normal rendering
			// is unaffected.
			var cached  = camera.targetTexture;

			camera.targetTexture = _target;
			camera.Render();

			camera.targetTexture = cached;
			camera.rect          = rect;
			camera.clearFlags    = cacheClearFlags;
		}
	}

	public override void UnprepareCapture()
	{
		// pass null pointer to native so it knows we're finalising
		Rendering.SetTexturePointer(_handle, System.IntPtr.Zero);
		
		// Keeps the texture for reuse by the next PrepareCapture; only its contents are dropped.
		if (_target != null)
		{
			_target.DiscardContents();
		}

		base.UnprepareCapture();
	}

	public override Texture GetPreviewTexture()
	{
		return _target;
	}

	public override bool PrepareCapture()
	{
		if (_capturing)
		{
			return false;
		}

		// Check for unsupported API's
		if (SystemInfo.graphicsDeviceVersion.StartsWith("Direct3D 9"))
		{
			Debug.LogError("[AVProMovieCapture] Direct3D9 not yet supported, please use Direct3D11 instead.");
			return false;
		}
		// Emulated OpenGL contexts are allowed through.
		if (SystemInfo.graphicsDeviceVersion.StartsWith("OpenGL") && !SystemInfo.graphicsDeviceVersion.Contains("emulated"))
		{
			Debug.LogError("[AVProMovieCapture] OpenGL not yet supported for CaptureFromCamera component, please use Direct3D11 instead. You may need to switch your build platform to Windows.");
			return false;
		}
		_pixelFormat = Rendering.PixelFormat.RGBA32;
		_isTopDown = true;

		int width = (int)_renderSize.x;
		int height = (int)_renderSize.y;
		int antiAliasLevel = GetCameraAntiAliasingLevel(GetMainCamera());

		if (_target != null)
		{
			_target.DiscardContents();
			// Reused only when size and anti-aliasing match; for example, 1920x1080 to 1280x720
			// releases it and allocates a new one.
			if (_target.width != width || _target.height != height || _target.antiAliasing != antiAliasLevel)
			{
				_targetNativePointer = System.IntPtr.Zero;
				RenderTexture.ReleaseTemporary(_target);
				_target = null;
			}
		}
		if (_target == null)
		{
			// Temporary texture with a 24-bit depth buffer; its native pointer is cached right
			// after Create.
			_target = RenderTexture.GetTemporary(width, height, 24, RenderTextureFormat.Default, RenderTextureReadWrite.Default, antiAliasLevel);
			_target.name = "[AVProMovieCapture] Camera Target";
			_target.Create();
			_targetNativePointer = _target.GetNativeTexturePtr();
		}


		if (_useMotionBlur)
		{
			// Motion blur accumulates from the first camera only.
			_motionBlurCameras = new Camera[1];
			_motionBlurCameras[0] = GetMainCamera();
		}

		SelectRecordingResolution(width, height);

		GenerateFilename();

		return base.PrepareCapture();
	}

    private Camera GetMainCamera()
    {
        // Returns null when no cameras are set.
        if (_cameras == null || _cameras.Length == 0)
        {
            return null;
        }
        return _cameras[0].camera;
    }

    public override void OnDestroy()
	{
		// Returns the temporary texture to Unity's pool before the base teardown.
		if (_target != null)
		{
			_targetNativePointer = System.IntPtr.Zero;
			RenderTexture.ReleaseTemporary(_target);
			_target = null;
		}

		base.OnDestroy();
	}
}
