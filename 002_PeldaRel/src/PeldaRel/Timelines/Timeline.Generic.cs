/*
 * Keeps one timeline row's clips in step with a data source supplied by a subclass.
 * TryUpdateViewVirtual compares ListSource with the items already shown. It removes clips whose
 * items left and creates clips through CreateFrom for new items, keeping three structures aligned:
 * mapping (item to clip uid), updateVirtualView (uid to clip) and the m_TimelineClips list. Each
 * rebuild bumps version, which feeds StateCode, then reloads every clip and refreshes the magnetic
 * pins. ComputeNeedToDrawItem returns only clips overlapping the visible time range, and Delete
 * removes the source item and then rebuilds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QualaDex;

namespace PeldaRel.Timelines
{
	/// <summary>
	/// 针对时间轴每一行内容的操作宿主.
	/// </summary>
	public abstract class Timeline<T> : Timeline where T : StateCodeObject
	{
		Dictionary<T, long> mapping = new();

		/// <summary>
		/// protect from reentrant;
		/// </summary>
		protected int version = 1;

		public Timeline()
		{
			updateVirtualView = new();
			m_TimelineClips = new();
		}

		/// <summary>
		/// 删除数据源
		/// </summary>
		/// <param name="data">传入时间轴关联的数据</param>
		protected abstract void DeleteSource(T data);

		/// <summary>
		/// 列出全部的数据源
		/// </summary>
		/// <returns>数据源列表</returns>
		protected abstract List<T> ListSource();

		/// <summary>
		/// 从数据源中创建时间轴元素.
		/// </summary>
		/// <param name="item">数据源的单个元素</param>
		/// <returns>从该元素中创建出来的时间.</returns>
		protected abstract TimelineClip<T> CreateFrom(T item);

		Dictionary<long, TimelineClip<T>> updateVirtualView;

		/// <summary>
		/// Mixes in version, so every rebuild yields a new state code while UID stays the same.
		/// </summary>
		public override long StateCode => MixHashUtil.MixHash(UID, version);

		List<TimelineClip> m_TimelineClips;

		public override List<TimelineClip> TimelineClips => m_TimelineClips;

		public override List<TimelineClip> ComputeNeedToDrawItem()
		{
			if (updateVirtualView.Count == 0)
			{
				// An empty view while the source still has items is logged as an error; an empty
				// list is returned either way.
				if (ListSource()?.Count > 0)
				{
					EvravelDebug.LogError("VirtualView没有正确的创建. 这是严重不正确的.因为数据源是非空的.");
				}

				return new();
			}
			return new(updateVirtualView.Values.ToList().Where(displayConditionRiched));
		}

		protected virtual bool displayConditionRiched(TimelineClip<T> arg)
		{
			var editor = PeldaRelEditor.Editor;
			var tls = editor.TimelineSystem;

			var repStart = tls.RepresentStart;
			var repEnd = tls.RepresentEnd;

			// Overlap test with inclusive edges: with a visible range of 10 to 20 s, a clip from 5
			// to 10 is drawn, while one ending at 9.9 is not.
			if (arg.EndTime < repStart)
			{
				return false;
			}

			if (arg.StartTime > repEnd)
			{

				return false;
			}

			return true;
		}

		protected List<T> GetMappingKeys()
		{
			return mapping.Keys.ToList();
		}

		protected long GetMappingID(T asset)
		{
			// Throws KeyNotFoundException for an item that is not in the mapping.
			return mapping[asset];
		}

		protected TimelineClip<T> GetTimelineClipByUID(long uid)
		{
			return updateVirtualView[uid];
		}

		protected virtual void TryUpdateViewVirtual()
		{
			version++;

			var source = ListSource();
			var display = mapping.Keys.ToList();

			if (source == null)
			{
				EvravelDebug.LogError("未能获取到数据源;这是一个不正确的操作;" + Name);
				source = new();
			}

			if (display == null)
			{
				EvravelDebug.LogError("无法获取到已经显示了的内容");
				display = new();
			}

			// The code treats result[0] as displayed items to drop and result[1] as source items
			// to add.
			var result = ListCompareUtil.CompareListsForDuplicatesAndNew(source, display);
			var deletes = result[0];
			var needtocreates = result[1];
			////扔掉那些不再需要显示的数据。
			foreach (var del in deletes)
			{
				long id = mapping[del];
				m_TimelineClips.Remove(updateVirtualView[id]);
				updateVirtualView.Remove(id);
				mapping.Remove(del);
			}

			////创建那些新的数据.
			foreach (var news in needtocreates)
			{
				// Skips an item already mapped, for example one listed twice among the additions,
				// which would otherwise make Dictionary.Add throw.
				if (mapping.ContainsKey(news))
				{
					continue;
				}

				var virtualItem = CreateFrom(news);
				var id = virtualItem.uid;
				mapping.Add(news, id);
				m_TimelineClips.Add(virtualItem);
				updateVirtualView.Add(id, virtualItem);
			}

			//更新数据
			foreach(var kv in updateVirtualView)
			{
				// Every clip, old or newly created, reloads its data on each rebuild.
				kv.Value.ReloadData();
			}

			UpdateMagneticPins();
		}

		protected Magnetic.MagneticSnapPins[] pins;

		/// <summary>
		/// 这个方法中，需要自行处理磁吸选项的初始化操作.
		/// </summary>
		protected virtual void UpdateMagneticPins()
		{
			//Yeah: just empty;
		}

		public override void Delete(TimelineClip clip)
		{
			if (clip is TimelineClip<T> T_item)
			{
				DeleteClip(T_item);
			}
			else
			{
				EvravelDebug.LogError("删除失败, 不是该类型的,");
			}

			// The view is rebuilt even when the clip was of another type and nothing was deleted.
			TryUpdateViewVirtual();
		}

		protected virtual void DeleteClip(TimelineClip<T> aclip)
		{
			var data = aclip.value;

			if (data != null)
			{
				Program.SafeRun(DeleteSource, data, "时间轴删除原始数据的时候发生了错误");
			}
			else
			{
				EvravelDebug.LogError("删除失败, 该时间轴片段没有原始数据");
			}
		}

		public override void Select(TimelineClip clip)
		{
			PeldaRelEditor.Editor.Selection.Select(clip, SelectionMode.Replace);
		}

		public void UpdateVirtualView()
		{
			TryUpdateViewVirtual();
		}
	}
}
