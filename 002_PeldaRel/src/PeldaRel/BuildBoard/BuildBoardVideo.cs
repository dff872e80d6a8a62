/*
 * Forwards play, pause and seek from BuildBoardController to whichever stage player it is given.
 * Each Play or Stop call first stores that controller, so isPlayerReady and player describe the
 * last one passed. By player state, Seek pauses and Playing resumes before RunTimeSync aligns the
 * time, Rendering takes frames from the frame cache, and other states do nothing.
 */
using UnityEngine;
using UnityEngine.Video;
using PeldaRel.UI;

namespace PeldaRel.BuildBoard
{
	internal class BuildBoardVideo
	{
		private BuildBoardControllerVideo videoController;

		public bool isPlayerReady
		{
			get
			{
				if (videoController != null)
				{
					return videoController.Available;
				}
				return false;
			}
		}

		private VideoPlayer player => videoController?.Player;

		public void Stop(BuildBoardControllerVideo videoController)
		{
			this.videoController = videoController;
			Pause();
		}

		internal void Play(BuildBoardControllerVideo videoController, float time, PlayerState state)
		{
			this.videoController = videoController;
			// The controller is stored before this check, so a later Pause acts on it even when
			// this call returns early.
			if (videoController == null || !videoController.Available)
			{
				GlobalCanvas.Message("控制器任然未准备好, 请稍后...", MessageType.Warning);
				return;
			}
			switch (state)
			{
			case PlayerState.Seek:
				onSeekEditor(playing: false, time);
				break;
			case PlayerState.Playing:
				onSeekEditor(playing: true, time);
				break;
			case PlayerState.Rendering:
				this.videoController.RenderSeek(time);
				break;
			}
		}

		private void onSeekEditor(bool playing, float relativetime)
		{
			if (!isPlayerReady)
			{
				EvravelDebug.LogError("Seek while player is not ready");
				return;
			}
			videoController.EnsureEditorTexture();
			if (!playing)
			{
				onCallStop();
			}
			else
			{
				onCallResume();
			}
			videoController.RunTimeSync(relativetime);
		}

		internal void Pause()
		{
			onCallStop();
		}

		private void onCallStop()
		{
			if (!isPlayerReady)
			{
				EvravelDebug.LogError("onCallStop , But not ready");
			}
			else if (player.isPlaying)
			{
				player.Pause();
			}
		}

		private void onCallResume()
		{
			if (!isPlayerReady)
			{
				EvravelDebug.LogError("onCallResume , But not ready");
			}
			else if (!player.isPlaying)
			{
				player.Play();
			}
		}
	}
}
