/*
 * Renders the clips of one timeline row by pooling TimelineClipUI blocks and keying the drawn ones
 * by clip uid. UpdateView binds the timeline and its TimelineUI, attaches the add-button
 * component, and resolves a pool from the TimelineUI's prefab or, failing that, the timeline's.
 * Update calls RedisplayItemsMapRes while the row is flagged dirty. It also sets that flag
 * whenever the timeline's StateCode changes, so both data edits and UpdateOffset calls lead to a
 * redraw on a later frame. The helpers move blocks between the pool and drawnMap.
 */
using System.Collections.Generic;
using QualaDex.Serializable;
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.Timelines;

namespace PeldaRel.EditorUI
{
    public partial class TimelineClipViewUI : RectMonoBehaviour
    {
        public RectMask2D Mask;
        TimelineClipViewAddableComponent AddFeatures;
        bool isDirty;
        float offset;
        ObjectPool<TimelineClipUI> pool;
        Timeline timeline;
        TimelineUI timelineUI;
        long updateid;


        void Update()
        {
            // A redraw needs timelineUI for coordinate conversion. The StateCode check runs after
            // it, so a change found here is drawn on the next frame.
            if (timelineUI && isDirty) RedisplayItemsMapRes();

            if (timeline != null)
                if (isNewID())
                    isDirty = true;
        }

        /// <summary>
        ///     指定偏移量
        /// </summary>
        /// <param name="offset"></param>
        internal void UpdateOffset(float offset)
        {
            // An offset of zero always marks the row dirty, even when it has not changed; any
            // other unchanged value is ignored.
            if (this.offset == 0f && offset == 0f)
            {
                isDirty = true;
                return;
            }

            if (this.offset != offset)
            {
                this.offset = offset;
                isDirty = true;
            }
        }

        /// <summary>
        /// Returns true once per distinct StateCode and remembers it; updateid starts at 0.
        /// </summary>
        bool isNewID()
        {
            var idx = timeline.StateCode;

            if (idx == updateid) return false;

            updateid = idx;
            return true;
        }


        /// <param name="timeline">数据上下文</param>
        /// <param name="timelineUI">作用全局定位 坐标系转换</param>
        internal void UpdateView(Timeline timeline, TimelineUI timelineUI)
        {
            if (!AddFeatures)
            {
                AddFeatures = EvravelHelper.RawComponent<TimelineClipViewAddableComponent>(gameObject);
            }
            
            if (AddFeatures)
                AddFeatures.React(timeline as AddableBehaviour);
            this.timeline = timeline;
            this.timelineUI = timelineUI;
            ensureObjectPool(timeline, timelineUI);
            if (!timelineUI)
                EvravelDebug.LogError("这是不正确的,需要通过控件去计算需要显示的内容");
            isDirty = true;
        }

        TimelineClipUI ensureObjectPool(Timeline timeline, TimelineUI timelineUI)
        {
            // The TimelineUI's prefab takes precedence. Pools are obtained from the timeline
            // system by prefab and prefab type name.
            var prefab = timelineUI.GetPrefab();
            if (!prefab) prefab = timeline.GetPrefab();

            if (prefab)
            {
                pool = PeldaRelEditor.Editor.TimelineSystem.ResolvedPool(prefab, prefab.GetType().Name);
            }
            else
            {
                pool = null;
                EvravelDebug.LogError("预设为空, 不能创建显示方案, 这可能是错误的: " + timelineUI?.name);
            }

            return prefab;
        }

        #region 重要

        /// <summary>
        /// Maps clip uid to the block currently drawing that clip.
        /// </summary>
        Dictionary<long, TimelineClipUI> drawnMap = new Dictionary<long, TimelineClipUI>();


        #endregion

        #region 更新反映

        /// <summary>
        /// Every id must be present in drawnMap; its block goes back to the pool and the entry is
        /// removed.
        /// </summary>
        void clearNeedsToRemoveItems(List<long> old_ids)
        {
            foreach (var old_id in old_ids)
            {
                var needsToBeRemoved = drawnMap[old_id];
                pool.Push(needsToBeRemoved);
                drawnMap.Remove(old_id);
            }
        }

        /// <summary>
        /// Reapplies the current scroll offset to every drawn block and lets each subclass refresh
        /// its own content.
        /// </summary>
        void updateAlreadyDisplyedItems()
        {
            foreach (var item in drawnMap)
            {
                var clipUI = item.Value;
                clipUI.SetOffset(offset);
                clipUI.UpdateDisplayWhileTimelineRefresh();
            }
        }

        void appendItems(List<TimelineClip> needsToDisplay)
        {
            foreach (var clipData in needsToDisplay)
            {
                var item = pool.Pop();
                item.transform.SetParent(transform);

                item.SetTimelineClip(clipData);

                // If the uid already maps to this same block, the entry is kept. If it maps to a
                // different block, that old block is returned to the pool and replaced, so each
                // uid keeps one block.
                if (drawnMap.ContainsKey(clipData.uid))
                {
                    if (drawnMap[clipData.uid] == item)
                        EvravelDebug.LogError("太糟糕了");
                    else
                    {
                        EvravelDebug.LogError("这也不是啥好玩意");

                        pool.Push(drawnMap[clipData.uid]);
                        drawnMap[clipData.uid] = item;
                    }
                }
                else
                {
                    drawnMap.Add(clipData.uid, item);
                }
            }
        }

        /// <summary>
        /// Each block is deactivated with Recycle before being pushed back to the pool, and then
        /// the map is emptied.
        /// </summary>
        internal void Clear()
        {
            if (drawnMap == null)
                return;

            foreach (var item in drawnMap)
            {
                item.Value.Recycle();
                pool.Push(item.Value);
            }

            drawnMap.Clear();
        }

        #endregion
    }
}
