/*
 * Wraps one VideoPlayer for a single video stage. GetReady sets it to play a URL into a render
 * texture, hooks its events, starts preparation and parks it at time 0. When preparation
 * completes, a temporary render texture sized from the board or the video is attached and the
 * controller reports Available. In editor playback RunTimeSync keeps the player near the timeline,
 * while RenderSeek takes frames from a frame cache and EnsureEditorTexture switches back. GetReady
 * sets player and video, which the other methods use.
 */
using UnityEngine;
using UnityEngine.Video;
using PeldaRel.Common;
using PeldaRel.Datas;
using PeldaRel.TextureCaches;
using PeldaRel.UI;

namespace PeldaRel.BuildBoard
{
	public class BuildBoardControllerVideo : MonoBehaviour
	{
		public const float MAX_SYNC_MISTAKE = 0.5f;

		/// <summary>
		/// When wider than 100, this size replaces the video's own size for the render texture.
		/// </summary>
		internal Vector2 BoardSize;

		private VideoCache cache;

		private BoardStage relativeStage;

		private BoardVideo video;

		private VideoPlayer player;

		private RenderTexture renderTexture;

		private bool readyToPlay;

		private bool seekComplete;

		public VideoPlayer Player => player;

		public bool SeekComplete => seekComplete;

		public bool Available => readyToPlay;

		private void Player_prepareCompleted(VideoPlayer source)
		{
			int width = (int)player.width;
			int height = (int)player.height;
			if (BoardSize.x > 100f)
			{
				width = (int)BoardSize.x;
				height = (int)BoardSize.y;
			}
			// Clamped to 128..4608 by 64..2304, so an 8000x100 source gives 4608x100.
			width = Mathf.Clamp(width, 128, 4608);
			height = Mathf.Clamp(height, 64, 2304);
			// An existing texture is reused only at the same size; otherwise it is released before
			// a new one is taken.
			if (renderTexture != null && (width != renderTexture.width || height != renderTexture.height))
			{
				RenderTexture.ReleaseTemporary(renderTexture);
				renderTexture = null;
			}
			if (renderTexture == null)
			{
				renderTexture = RenderTexture.GetTemporary(width, height);
			}
			// The same texture is both the player's target and the media's current texture.
			video.currentTexture = (player.targetTexture = renderTexture);
			readyToPlay = true;
			seekComplete = true;
			EvravelDebug.Tips($"Craete RT:{width}:{height}");
		}

		public void Seek(float time)
		{
			seekComplete = false;
			player.time = time;
		}

		public void RunTimeSync(float time)
		{
			if (player.isPlaying)
			{
				// gap is timeline time minus player time. Below -0.1 or above 1 the player jumps;
				// above 0.5 up to 1 it speeds up by gap squared over two, so 0.8 gives 1.32;
				// otherwise speed returns to 1.
				float gap = time - (float)player.time;
				if (gap < -0.1f || gap > 1f)
				{
					player.time = time;
				}
				else if (gap > 0.5f)
				{
					float speed = 1f + Mathf.Clamp(gap * gap * 0.5f, 0f, 2f);
					player.playbackSpeed = speed;
					EvravelDebug.Tips("Flush Speed: " + speed + " , Miss  " + gap);
				}
				else if (player.playbackSpeed != 1f)
				{
					player.playbackSpeed = 1f;
				}
			}
			else
			{
				// A stopped player is moved to time and left paused.
				player.Play();
				player.time = time;
				player.Pause();
			}
		}

		public void GetReady(BoardStage stage)
		{
			relativeStage = stage;
			video = stage.Media as BoardVideo;
			player = EvravelHelper.RawComponent<VideoPlayer>(base.gameObject);
			player.renderMode = VideoRenderMode.RenderTexture;
			player.timeReference = VideoTimeReference.InternalTime;
			player.source = VideoSource.Url;
			player.playOnAwake = false;
			player.prepareCompleted += Player_prepareCompleted;
			player.frameReady += GetReadyFrame;
			player.clockResyncOccurred += Player_clockResyncOccurred;
			player.seekCompleted += Player_seekCompleted;
			player.frameDropped += Player_frameDropped;
			player.errorReceived += Player_errorReceived;
			player.started += Player_started;
			player.loopPointReached += Player_loopPointReached;
			// ReconfigVideoAssets needs video, which is set above, and OnCreateNew then rewinds to
			// 0.
			ReconfigVideoAssets();
			OnCreateNew();
		}

		private void Player_loopPointReached(VideoPlayer source)
		{
			EvravelDebug.TipsError("Player_loopPointReached");
		}

		private void Player_started(VideoPlayer source)
		{
		}

		private void Player_errorReceived(VideoPlayer source, string message)
		{
			EvravelDebug.TipsError("Player_errorReceived:" + message);
		}

		private void Player_frameDropped(VideoPlayer source)
		{
			EvravelDebug.TipsError("Player_frameDropped");
		}

		private void Player_seekCompleted(VideoPlayer source)
		{
			seekComplete = true;
		}

		private void Player_clockResyncOccurred(VideoPlayer source, double seconds)
		{
			EvravelDebug.TipsError("Player_clockResyncOccurred");
		}

		private void GetReadyFrame(VideoPlayer source, long frameIdx)
		{
			EvravelDebug.TipsError("GetReadyFrame");
		}

		public void ReconfigVideoAssets()
		{
			// The second out value of tryGetResource is the path for the frame cache. It then goes
			// through Storage.EnsureVideoFile to become the player URL, and Prepare starts the
			// loading that ends in prepareCompleted.
			AssetDatabase.CurrentScene.tryGetResource(video.md5, out var _, out var bundleMD);
			cache = new SharedVideoFrameCacheBlock(bundleMD, video.md5);
			bundleMD = Storage.EnsureVideoFile(bundleMD);
			player.url = bundleMD;
			player.Prepare();
		}

		public void Prepare()
		{
			if (player.isPrepared)
			{
				player.Pause();
			}
			else
			{
				GlobalCanvas.Message("视频然未准备好, 请稍后...", MessageType.Warning);
			}
		}

		internal void RenderSeek(float time)
		{
			// In rendering, the frame comes from the cache's callback rather than the player.
			cache.Seek(time, delegate(Texture2D tex)
			{
				video.currentTexture = tex;
			});
		}

		public void OnCreateNew()
		{
			player.Play();
			player.time = 0.0;
			player.Pause();
		}

		internal void EnsureEditorTexture()
		{
			// Puts the render texture back after RenderSeek may have replaced it with a cached
			// frame.
			video.currentTexture = renderTexture;
		}
	}
}
