/*
 * Defines a configurable look for generic timeline clips as a Unity asset: icon, color, size
 * overrides and text. A profile asset stores such configs and looks them up by asset name.
 */
using System.Linq;
using FFmpegWrapper;
using QualaDex.Serializable;
using UnityEngine;
using PeldaRel.UI;

namespace PeldaRel.Timelines
{
	[System.Serializable]
	public class GenericTimelineClipConfig : ScriptableObject
	{
		/// <summary>
		/// 图标资源
		/// </summary>
		public Sprite Icon;

		/// <summary>
		/// 主要颜色
		/// </summary>
		public Color MainColor = Color.white;

		/// <summary>
		/// 高度设置，这是一个只读设置。一般无需改动, 小于等于0就使用默认高度
		/// </summary>
		public float UIHeight = -1;

		/// <summary>
		/// 固定宽度，这是一个只读设置。一般无需改动, 小于等于0就按照时间长度渲染
		/// </summary>
		public float ConstWidth = -1;

		/// <summary>
		/// 显示的文字
		/// </summary>
		public string Text = "时间轴内容";
	}

	[CreateAssetMenu(menuName = "Evravel/时间轴片段预设")]
	public class GenericTimelineClipConfigProfile : assetCollection<GenericTimelineClipConfig>
	{
		/// <summary>
		/// 获取目标对象
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		protected override GenericTimelineClipConfig getObjectPrivate(string key)
		{
			// A null or blank key, or no stored list, yields null; otherwise the result is the
			// first config whose name equals the key exactly.
			if (string.IsNullOrWhiteSpace(key))
			{
				return null;
			}

			if (objects != null)
			{
				return objects.Where(c => string.Equals(key, c.name)).FirstOrDefault();
			}

			return null;
		}

		protected override void setObject(string key, GenericTimelineClipConfig value)
		{
			if (objects == null)
			{
				objects = new();
			}

			// Entries named like the key are removed first, so the new value replaces them instead
			// of sitting beside them.
			objects.RemoveAll(clip => string.Equals(clip.name, key));

			objects.Add(value);
		}
	}
}
