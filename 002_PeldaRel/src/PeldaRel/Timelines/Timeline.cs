using System;
using System.Collections.Generic;
using System.Linq;
using QualaDex;
using UnityEngine;
using PeldaRel.EditorUI;
using Action = System.Action;

namespace PeldaRel.Timelines
{
	/// <summary>
	/// 时间轴每一行
	/// </summary>
	public abstract class Timeline
	{
		/// <summary>
		/// 获取每一行的唯一标识符.
		/// </summary>
		public readonly long UID;

		/// <summary>
		/// 每一行时间轴的类型.
		/// </summary>
		public abstract string ContentType { get; }

		/// <summary>
		/// 当前模块的名称, 由模块的管理器负责.
		/// </summary>
		public string Name { get; set; } = "timeline";

		/// <summary>
		/// 获取全部的时间轴内容
		/// </summary>
		public abstract List<TimelineClip> TimelineClips { get; }

		/// <summary>
		/// 给当前的模块重新塑造UI效果
		/// 根据具体的Feature类型不同不同(比如切换吸附类型), 由编辑器的UI配置方法调用;，实例化完毕 TimelineEditorUI之后调用该方法
		/// </summary>
		/// <param name="features"></param>
		public virtual void Renew(KnownTimelineFeatures[] features)
		{

		}

		/// <summary>
		/// 筛选出来需要显示的时间轴.
		/// </summary>
		/// <returns>默认的筛选器逻辑上一直存在</returns>
		public abstract List<TimelineClip> ComputeNeedToDrawItem();

		/// <summary>
		/// 获取每一行使用的UI预制
		/// </summary>
		/// <returns></returns>
		public abstract TimelineClipUI GetPrefab();

		/// <summary>
		/// 删除时间轴; 并且对应地删除数据源
		/// </summary>
		/// <param name="clip">被删除的时间轴</param>
		public abstract void Delete(TimelineClip clip);

		/// <summary>
		/// 通用时间轴内容
		/// </summary>
		public const string GenericContentType = "Generic";

		/// <summary>
		/// 是否使用高亮颜色渲染
		/// <para>该功能在未来或被移除</para>
		/// </summary>
		public virtual bool UseSelectableColor => false;

		/// <summary>
		/// Starts at the minimum; the setter clamps every later value to at least 24.
		/// </summary>
		private float m_Height = MinimalTimelineHeight;

		/// <summary>
		/// 该行时间轴的高度
		/// </summary>
		public virtual float Height { get => m_Height; set => m_Height = Math.Max(value, MinimalTimelineHeight); }

		/// <summary>
		/// 时间轴显示的最小高度.
		/// </summary>
		public const int MinimalTimelineHeight = 24;

		/// <summary>
		/// 获取每一行时间轴的状态码
		/// </summary>
		public virtual long StateCode => MixHashUtil.MixHash(UID, m_Height);

		/// <summary>
		/// Y 轴位置
		/// </summary>
		public float PositionY { get; set; }

		/// <summary>
		/// 选中状态
		/// </summary>
		public virtual bool IsSelected { get; set; }

		public readonly Color normalColor = new(0.15294118f, 0.15294118f, 0.16470589f);

		public readonly Color activeColor = new(0.18823529f, 0.18823529f, 0.21176471f);

		static System.Random random;

		/// <summary>
		/// The UID mixes the current tick count with a random double from one shared Random, so
		/// rows created in the same tick still differ.
		/// </summary>
		public Timeline()
		{
			if (random == null)
			{
				random = new();
			}

			var time = DateTime.Now.Ticks;
			UID = ViewHashUtil.ComputeHash(time, random.NextDouble());
		}

		/// <summary>
		/// Height, Name and PositionY are mixed in so TimelineSnap changes when a row is resized,
		/// renamed or moved, while Equals compares only UID.
		/// </summary>
		public override int GetHashCode()
		{
			return MixHashUtil.MixHash(
				MixHashUtil.MixHash(
					MixHashUtil.MixHash(
						UID, Height), Name)
				, PositionY
				).GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (this == obj)
			{
				return true;
			}

			// Equality depends only on UID.
			return obj is Timeline && (obj as Timeline).UID == UID;
		}

		public abstract void Select(TimelineClip clip);
	}
}
