/*
 * Binds a timeline clip to a data value: assigning the value calls onSetNewValue, and after an
 * edit a ClipRange value takes the clip's new start and end times.
 */
using QualaDex;
using UnityEngine;
using PeldaRel;
using PeldaRel.UI;

namespace PeldaRel.Timelines
{
	/// <summary>
	/// 关联了数据源的时间轴片段.
	/// </summary>
	public abstract class TimelineClip<T> : TimelineClip where T : StateCodeObject
	{
		T m_value;

		/// <summary>
		/// 设置了新的数据源之后调用.
		/// </summary>
		protected abstract void onSetNewValue();

		/// <summary>
		/// 从数据源重新加载数据.
		/// </summary>
		public abstract void ReloadData();

		public T value
		{
			get => m_value;
			set
			{
				m_value = value;
				onSetNewValue();
			}
		}

		public override void OnAfterEdit()
		{
			if (value is ClipRange range)
			{
				CharacterMotivateHelper.UpdateNewTime(range, StartTime, EndTime);
				// The base OnAfterEdit runs only for values that are not a ClipRange.
				return;
			}

			base.OnAfterEdit();
		}

		protected TimelineClip()
		{
		}
	}
}
