/*
 * Serves video frames for a time position by extracting every frame of the surrounding whole
 * second with FFmpeg into a per-video folder, then loading the matching image through the editor's
 * shared texture pool. Seek stores the callback. On the first request for a second it extracts
 * that second, blocking until the extraction process exits. touch then maps the time to a frame
 * file and hands it to the pool.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using FFmpegWrapper;
using QualaDex;
using UnityEngine;

namespace PeldaRel.TextureCaches
{
	/// <summary>
	/// 按秒抽取视频帧并共享纹理缓存的视频缓存块.
	/// </summary>
	internal class SharedVideoFrameCacheBlock : VideoCache
	{
		const string frame_prefix = "_cache_frame_";

		/// <summary>
		/// Keyed by whole second, (int)time; a second already present here is never extracted
		/// again.
		/// </summary>
		Dictionary<int, ExtraTask> tasks;

		Action<Texture2D> callback;

		protected VideoTexturePool caches_shared => PeldaRelEditor.Editor.BuildBoard.TextureCachePool;

		public SharedVideoFrameCacheBlock(string file, string md5) : base(file)
		{
			var root = PeldaRelEditor.Editor.cache.Root.Path;
			// Frames go under the cache root in extracted_frames and then the md5, so each md5
			// gets its own folder.
			CacheLocation = Path.Combine(root, "extracted_frames", md5);
			tasks = new();
		}

		public override void Seek(float time, Action<Texture2D> callback)
		{
			// Only the most recent callback is kept, and touch delivers to that one.
			this.callback = callback;
			int sec = (int)time;
			if (!tasks.ContainsKey(sec))
			{
				GetReadyExtra(sec);
			}
			touch(time);
		}

		void GetReadyExtra(int sec)
		{
			EvravelDebug.Tips("Going to get ready No." + sec, "#F03");
			var task = new ExtraTask();
			task.sec = sec;
			task.state = ExtraState.begin;
			tasks.Add(sec, task);

			Action onExit = () =>
			{
				EvravelDebug.Tips(string.Format("Extra :{0} finished.", task.sec), "#F03");
				task.state = ExtraState.finished;
			};

			// Set before the extraction starts, as its exit callback may run before the call returns.
			task.state = ExtraState.running;
			ExtraOneSecondVideoFrames(m_File, sec, CacheLocation, "%04d", ExtraFramesLogProcess, onExit, ".jpg",
				string.Format("{0}_{1}_", frame_prefix, sec), fps);

			// Blocks the calling thread, polling every 200 ms, until onExit marks the task
			// finished.
			while (task.state != ExtraState.finished)
			{
				Thread.Sleep(200);
			}
		}

		void ExtraFramesLogProcess(string log)
		{
		}

		/// <summary>
		/// 抽取视频中指定一秒内的全部帧.
		/// </summary>
		public static void ExtraOneSecondVideoFrames(string videofile, int sec, string outputlocation, string pattern,
			Action<string> processLog, Action onProcessExit, string format = ".jpg", string prefix = "", float? fps = null)
		{
			float? start = sec;
			float? end = sec + 1;
			FFMPEG_Util.ExtractFrames(videofile, outputlocation, processLog, start, end, true, onProcessExit, true, fps, prefix, pattern, format);
		}

		void touch(float time)
		{
			int sec = (int)time;
			// When the second is not finished the callback receives null; when the frame file is
			// missing the error is logged and the callback is not invoked at all.
			if (tasks[sec].state == ExtraState.finished)
			{
				var framefile = time2framefile(time);
				if (File.Exists(framefile))
				{
					caches_shared.LoadAsync(framefile, callback);
					return;
				}
				Debug.LogError("File Missing: " + framefile);
				return;
			}
			callback.Invoke(null);
		}

		string time2framefile(float time)
		{
			int sec = (int)time;
			float fraction = time % 1f;
			// Frame numbers start at 1: time 3.5 with fps 30 gives fraction 0.5, then 15 + 1 = 16
			// and the file _cache_frame__3_0016.jpg. fps must have a value here, or .Value throws.
			int frame = (int)(fraction * fps).Value + 1;
			var name = string.Format("{0}_{1}_{2:D4}.jpg", frame_prefix, sec, frame);
			return new FileInfo(Path.Combine(CacheLocation, name)).FullName;
		}
	}
}
