/*
 * Converts between time and pixels for the editor's timeline panel and drives its scrolling, zoom,
 * row layout and clip UI pools. Zoom is stored as TimelineScale. SetTimelineScale derives it from
 * a slider value, the panel width and Player.Time.Max, so every change to the maximum time
 * reapplies it. RepresentStart is the time at the panel's left edge, and RepresentEnd follows from
 * the width. Each frame BeforeUpdateModule pages the view during playback and moves the play
 * marker, and AfterUpdateModule records a hash snapshot of the rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QualaDex;
using QualaDex.Serializable;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityGUIFramework.Essential;
using PeldaRel.EditorUI;
using PeldaRel.UI;

namespace PeldaRel.Timelines
{
	/// <summary>
	/// 这是编辑器的时间轴系统;
	/// </summary>
	public class TimelineSystem
	{
		/// <summary>
		/// Base pixels for one second; Time2Pixels multiplies it by TimelineScale, so 300 at a
		/// scale of 0.5 gives 150 pixels per second and Pixel2Time 1/150.
		/// </summary>
		public float PixelPerSecond = 300f;

		public float TimelineScale = 1;

		public int TimeStep = 1;

		/// <summary>
		/// 表示 1 像素等 Pixel2Time 秒
		/// </summary>
		/// <value></value>
		public float Pixel2Time => 1f / Time2Pixels;

		/// <summary>
		/// 秒数乘积
		/// 表示，1秒对应 Time2Pixels个像素
		/// </summary>
		/// <value></value>
		public float Time2Pixels => PixelPerSecond * TimelineScale;

		//最先展示的时间
		float offsetTime;
		/// <summary>
		/// Time at the panel's left edge; RepresentEnd adds the panel width in seconds, so a
		/// 1500-pixel panel at 150 pixels per second shows 10 s from here.
		/// </summary>
		public float RepresentStart
		{
			get => offsetTime; set => offsetTime = value;
		}
		//最后展示的时间
		public float RepresentEnd => PeldaRelEditor.Editor.TimelineRule.Rect.rect.width * Pixel2Time + RepresentStart;

		public float PixelsOffset => RepresentStart * Time2Pixels;


		float spacing = 2;
		public float TimelineSpacing => spacing;


		/// <summary>
		/// 获取当前指针显示的时间，这个时间是和时间轴面板里面
		/// 显示的时间有关系的，与时间轴实际的播放时间无关.
		/// </summary>
		public float Pointer2RepresentTime
		{
			get
			{
				var rect = PeldaRelEditor.Editor.TimelineRule.Element.transform;
				var screenPosition = (Vector2)Input.mousePosition;

				// Mouse x measured from the rule's origin, divided by the lossy scale to get local
				// pixels, then turned into seconds relative to RepresentStart, not to the playback
				// time.
				screenPosition = (Vector2)rect.position - screenPosition;
				var a = screenPosition.x;
				var s = rect.lossyScale.x;
				return -a * PeldaRelEditor.Editor.TimelineSystem.Pixel2Time / s;
			}
		}

		/// <summary>
		///  记录所有的时间轴内容
		/// </summary>
		List<Timeline> timelines = new();

		/// <summary>
		/// 当前，如果选中了某个数据源， 那么就会显示那个数据源独特的时间轴，
		/// 否则，统一使用基础的时间轴
		/// </summary>
		/// <value></value>
		public List<Timeline> Timelines => timelines;

		EditorUI.TimelineGUIManager TimelineCenter => PeldaRelEditor.Editor?.TimelineCenter?.Component;

		EditorUI.TimelineDividingRuleComponent TimelineRule => PeldaRelEditor.Editor?.TimelineRule?.Component;

		TimelineEditorUI TimelineEditorUI => PeldaRelEditor.Editor.TimelineEditorUI;

		#region 聚焦操作
		ITimelinePopup current;

		public List<Timeline> ListTimelines()
		{
			// An active popup's rows take priority, then the camera timeline alone while camera
			// editing, otherwise every row.
			if (current != null)
			{
				return current.ListTimelines();
			}
			else if (PeldaRelEditor.Editor.isRunningCameraEditor)
			{
				return new List<Timeline>() { PeldaRelEditor.Editor.CameraModule.Timeline };
			}

			return this.Timelines.FindAll(testTimelineAsCurrentFilter);
		}

		internal void Popup(ITimelinePopup actived)
		{
			this.current = actived;
			// Resetting the stored snapshot makes the next AfterUpdateModule record a fresh one.
			updateViewID = 0;
			PeldaRelEditor.Editor.TimelineGUI.SetDirty();

			EvravelDebug.Tips("pop up a new timeline stack.");
		}

		#endregion

		/// <summary>
		/// 调整时间长度
		/// </summary>
		public void AdjustDuration()
		{
			var current = Player.Time.Max;
			// Latest clip end plus one second, truncated: a last end of 12.4 gives 13, and with no
			// clips DefaultIfEmpty yields 0 and thus 1. The maximum only ever grows here.
			var maxstep =(int)(ListTimelines()
											.SelectMany(tl => tl.TimelineClips)
											.Select(clip=>clip.EndTime)
											.DefaultIfEmpty()
											.Max()+1);

			if (maxstep > current)
			{
				Player.Time.Max = maxstep;
				SetTimelineScale(scaleSliderValue);
				EvravelDebug.TODO("优化提示内容");
				GlobalCanvas.Message("时间适配已经调整", MessageType.Log);
			}
			else
			{
				GlobalCanvas.Message("时间适配已经调整", MessageType.Log);
			}
		}

		internal void Touch()
		{
			//记住, 并且重新缩放.
			SetTimelineScale(scaleSliderValue);
		}

		internal void AppendDuration()
		{
			// Changing Player.Time.Max changes the fit-to-width zoom, so the current slider value
			// is reapplied.
			Player.Time.Max += TimeStep;
			SetTimelineScale(scaleSliderValue);
		}

		internal void ReduceDuration()
		{
			Player.Time.Max -= TimeStep;
			SetTimelineScale(scaleSliderValue);
		}

		internal void SubmitNewDuration(float value)
		{
			Player.Time.Max = (int)value;
			SetTimelineScale(scaleSliderValue);
		}

		/// <summary>
		/// 缩放控制器
		/// </summary>
		float scaleSliderValue = 1f;

		internal void SetTimelineScale(float value)
		{
			scaleSliderValue = value;
			var rectWidth = PeldaRelEditor.Editor.TimelineRule.Rect.rect.width;
			var representrange = Player.Time.Max;
			// Example: width 1500 and Max 60 give wRepresent 25 and staticScale 12. Slider 1 keeps
			// scale 1, which is 300 pixels per second. Slider 0 gives TimelineScale 1/12, so 25
			// pixels per second fit all 60 s in the panel.
			var wRepresent = rectWidth / representrange;//将 1 秒转换为 representrange 秒, 所需要的转换系数.
			var staticScale = PixelPerSecond / wRepresent;    //默认的缩放.
			var scale = Mathf.Lerp(1, staticScale, 1 - value);
			TimelineScale = 1f / scale;

			// After zooming, RepresentStart is pulled back so the view does not run past
			// Player.CaptureMaxLength, but never below 0.
			if ((RepresentEnd >= Player.CaptureMaxLength))
			{
				//如果最后展示的时间大于了时间轴分页了的时候,进行偏移,防止右侧超几个格子
				var crossTime = RepresentEnd - Player.CaptureMaxLength;
				offsetTime -= crossTime;
				if (offsetTime < 0)
				{
					offsetTime = 0;
				}
			}
		}

		//定义一个数据对象池
		Dictionary<string, ObjectPool<TimelineClipUI>> poolMap
			=new();

		long updateViewID = 0;

		public void BeforeUpdateModule()
		{
			Program.SafeRun(() =>
			{
				if(Player.isPlaying)
				{
					// When playback reaches the right edge, the view advances by one visible span,
					// shortened so its end lands on CaptureMaxLength instead of passing it.
					if (Player.Time.time >= RepresentEnd)
					{
						var x = RepresentEnd - RepresentStart;

						var max = Player.CaptureMaxLength;

						if (RepresentStart + x >= max || RepresentEnd + x >= max)
						{
							x = max - RepresentEnd;
						}

						RepresentStart += x;

						PeldaRelEditor.Editor.TimelineCenter.Scroll(RepresentStart);
					}
				}

				// Marker x in panel pixels: play time 12 with RepresentStart 10 at 150 pixels per
				// second gives 300.
				var wantmark = Player.Time.time - offsetTime;

				TimelineEditorUI.UpdateMarker(wantmark * Time2Pixels);
			}, "安全运行的时候发生了错误");
		}

		public long TimelineSnap
		{
			get
			{
				// Mixes spacing, the row count and each row's hash, rotating the value by 32 bits
				// before each row, so row order matters to the result.
				long value = (long)spacing ^ 1001131L;

				if (this.Timelines != null)
				{
					value ^= this.Timelines.Count;

					foreach (var tl in this.Timelines)
					{
						value = (value >> 32 | value << 32) ^ tl.GetHashCode();
					}
				}

				return value;
			}
		}

		public void AfterUpdateModule()
		{
			Program.SafeRun(() =>
			{
				var snap = TimelineSnap;
				// updateViewID only records the latest snapshot; Popup resets it to 0.
				if (snap != updateViewID)
				{
					updateViewID = snap;
				}
			}, "安全运行的时候发生了错误");

		}

		public void UpdateOffset(float offset)
		{
			if (current != null)
			{
				var pos = offset;
				var tls = current.ListTimelines();
				// Rows stack downward from offset: with offset 0, heights 24 and 30 and spacing 2,
				// rows sit at 0 and -26. Popup rows and main rows each start from the same offset.
				for (int i = 0, n = tls.Count; i < n; i++)
				{
					var tl = tls[i];
					tl.PositionY = pos;
					pos -= tl.Height;
					pos -= spacing;
				}
			}

			{
				var pos = offset;

				for (int i = 0, n = Timelines.Count; i < n; i++)
				{
					var tl = Timelines[i];
					tl.PositionY = pos;
					pos -= tl.Height;
					pos -= spacing;
				}
			}
		}

		/// <summary>
		/// 当用户在 就按了鼠标右键的时候将会触发此功能
		/// </summary>
		/// <param name="timeline"></param>
		/// <param name="button"></param>
		internal void Click(TimelineUI timeline, PointerEventData.InputButton button)
		{
			switch (button)
			{
				case PointerEventData.InputButton.Left:
					// A left click on empty row space clears the selection.
					PeldaRelEditor.Editor.Selection.Select(null);
					break;
				case PointerEventData.InputButton.Right:
					PeldaRelEditor.Editor.UI.ShowRightClickMenu(timeline);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// 当用户在 时间轴片段上点击了鼠标右键的时候触发此功能.\
		/// 包括选择操作
		/// </summary>
		/// <param name="clip"></param>
		/// <param name="button"></param>
		internal void Click(TimelineClipUI clip, PointerEventData.InputButton button)
		{
			switch (button)
			{
				case PointerEventData.InputButton.Left:
					PeldaRelEditor.Editor.Selection.Select(clip, SelectionMode.Replace);
					break;
				case PointerEventData.InputButton.Right:
					PeldaRelEditor.Editor.UI.ShowRightClickMenu(clip);
					break;
				default:
					break;
			}
		}

		internal void MouseChange(TimelineClipUI clip, GraphicState state)
		{
			EvravelDebug.TipsWarning(string.Format("clip:{0} - {1}", clip.name, state.ToString()));
		}

		/// <summary>
		/// 根据标记线的时间，跳转到时间轴的对应时间点
		/// </summary>
		/// <param name="markedTime"></param>
		public void UpdateTimeCursor(float markedTime)
		{
			//吧相对时间转化为实际播放时间
			Player.Seek(markedTime + offsetTime);
		}

		bool testTimelineAsCurrentFilter(Timeline tl)
		{
			return true;
		}

		/// <summary>
		/// 获取到预制对应的缓冲池子
		/// </summary>
		/// <param name="prefab"></param>
		/// <returns></returns>
		public ObjectPool<TimelineClipUI> ResolvedPool(TimelineClipUI prefab, string content_type = "")
		{
			EvravelDebug.TODO("这个由于contentType创建对象池可能不可靠");
			if (prefab == null)
			{
				EvravelDebug.LogError("无法创建对象池,原目标为空");
				return null;
			}

			string typeName = prefab.ContentType;

			if (!string.IsNullOrWhiteSpace(content_type))
			{
				typeName = content_type;
			}
			// Pools are keyed by content_type when given, otherwise by the prefab's ContentType.
			// The first prefab seen for a key creates the pool, and later prefabs with that key
			// receive the same pool.
			if (!poolMap.ContainsKey(typeName))
			{
				//编辑器不需要考虑分组的问题
				var pool = ObjectPool<TimelineClipUI>.Create(prefab, prefab.transform.parent);
				poolMap.Add(typeName, pool);
			}

			//从当前的池子中取得
			return poolMap[typeName];
		}
	}
}
