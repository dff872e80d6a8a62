/*
 * Base model of one clip on a timeline row: a process-unique uid, start and end times with a
 * derived duration, display data and selection hooks. Identity rests on the uid alone, through
 * Equals and GetHashCode. Selecting a clip that also implements IPropertiesProvider shows it in
 * the properties drawer, and DoDelete hands deletion to its Parent row.
 */
using System;
using System.Collections.Generic;
using QualaDex;
using UnityEngine;

namespace PeldaRel.Timelines
{
	public class TimelineClip : ISelectableObject
	{
		/// <summary>
		/// 通用路径类的唯一id
		/// </summary>
		public readonly long uid;

		static int counter = 0;

		static int TimelineClipCounter => counter++;

		/// <summary>
		/// 用来避免冲突的guids
		/// </summary>
		static List<long> guids = new();

		public TimelineClip()
		{
			long thined = 0;
			// Retries until the mix of the next counter value and the current tick hash is not
			// among uids already issued, so uids are unique across all clips created in this
			// process.
			do
			{
				thined = MixHashUtil.MixHash(TimelineClipCounter, DateTime.Now.Ticks.GetHashCode());
			} while (guids.Contains(thined));

			uid = thined;
			guids.Add(uid);
		}

		public virtual string ClipName { get; set; }
		public virtual float PixelWidth { get; set; }
		public virtual float StartTime { get; set; }
		public virtual float EndTime { get; set; }
		public virtual float Duration
		{
			get => EndTime - StartTime;
			set
			{
				// StartTime stays fixed: with StartTime 2, setting Duration 3 sets EndTime 5, then
				// the onSetDuration hook runs, which by default only logs a warning.
				EndTime = StartTime + value;
				onSetDuration();
			}
		}

		protected virtual void onSetDuration()
		{
			EvravelDebug.TipsWarning("未实现错误; 当设置长度被调用(" + ClipName + ")" + this.GetType().Name);
		}

		/// <summary>
		/// Treats ranges as half-open, so clips that only touch do not cross: this clip from 0 to 5
		/// and a target from 5 to 8 give false.
		/// </summary>
		public bool isCrossed(TimelineClip target)
		{
			//left
			if (target.StartTime >= EndTime)
			{
				return false;
			}
			//right
			if (target.EndTime <= StartTime)
			{
				return false;
			}
			return true;
		}

		public Color GraphicColor { get; set; }
		public Timeline Parent { get; set; }
		public static IComparer<TimelineClip> Sort { get; } = new SortTimelineByStartTime();

		public virtual bool ResizeAble { get; set; } = true;

		public class SortTimelineByStartTime : IComparer<TimelineClip>
		{
			public int Compare(TimelineClip x, TimelineClip y)
			{
				return x.StartTime.CompareTo(y.StartTime);
			}
		}

		public override int GetHashCode()
		{
			// Swaps the two 32-bit halves of the uid and XORs in a constant before hashing the
			// resulting long.
			const uint low = 0x13AF3D5;
			return ((uid << 32 | uid >> 32) ^ low).GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			return obj is TimelineClip && (obj as TimelineClip).uid == uid;
		}

		public virtual bool IsSelected { get; set; }

		public virtual void OnSelected()
		{
			var properitProvider = this as Properties.Core.IPropertiesProvider;
			if (properitProvider != null)
			{
				PeldaRelEditor.Editor.PropertiesDrawer.Provider = properitProvider;
			}
			else
			{
				EvravelDebug.LogWarning("时间轴片段没有设置属性.");
			}
		}

		public virtual void OnDeselected()
		{

		}

		public void DoDelete()
		{
			// Parent must be set; the row then deletes the source data and rebuilds its clips.
			Parent.Delete(this);
		}

		public virtual void OnAfterEdit()
		{
			EvravelDebug.Tips("数据更改完毕:" + GetType().Name);
		}
	}
}
