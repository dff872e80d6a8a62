/*
 * Shows a scrolling grid of asset entries, but only creates live items for the rows near the
 * visible area. `currentView` holds the assets to show, and `virtualView` gives each one a
 * lightweight clip that stores its computed position, size and index. Only clips that fall inside
 * the view area borrow a pooled `ResourceContentBehaviour`. `SetDirty` makes the next `Update` run
 * `RefreshList`, which reconciles clips with `currentView` and recomputes content height and the
 * scrollbar. Mouse-wheel input and `onScrollPanel` set a target offset that the shown offset eases
 * toward each frame, and every layout pass repositions clips and swaps pooled items in or out. A
 * pool must be registered with `ResolvePool` under the name that `UpdateNewContent` selects,
 * because every pool lookup uses `prefabType`.
 */
using System.Collections.Generic;
using System.Linq;
using Evravel.AnimizRest;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using UnityGUIFramework.Animation;
using Essential = UnityGUIFramework.Essential;

namespace PeldaRel.UI.EditorUI
{
    class ResourcePanelListerBehaviour : Essential.Interactable
    {
        public List<AnimizAssetInfo> currentView = new List<AnimizAssetInfo>();
        /// <summary>
        /// After `RefreshList`, this holds exactly one clip for each asset in `currentView`; the
        /// layout pass looks assets up here and expects them to be present.
        /// </summary>
        private Dictionary<AnimizAssetInfo, ResourcePanelVirtualClip<AnimizAssetInfo>> virtualView = new Dictionary<AnimizAssetInfo, ResourcePanelVirtualClip<AnimizAssetInfo>>();
        /// <summary>
        /// Pools are keyed by prefab name, and `GetPool` reads the entry named by `prefabType`.
        /// </summary>
        private Dictionary<string, ObjectPool<ResourceContentBehaviour>> pools = new Dictionary<string, ObjectPool<ResourceContentBehaviour>>();
        /// <summary>
        /// These are the clips that currently own a pooled item; an item goes back to its pool when
        /// its clip leaves the view area or is removed from `virtualView`.
        /// </summary>
        private Dictionary<ResourcePanelVirtualClip<AnimizAssetInfo>, ResourceContentBehaviour> alreadyDisplayPanelItems = new Dictionary<ResourcePanelVirtualClip<AnimizAssetInfo>, ResourceContentBehaviour>();
        [System.Obsolete("使用组替代", true)]
        private ObjectPool<ResourceContentBehaviour> pool;


        private RectMask2D mask;
        public Vector2 ChildSize { get; set; }


        private bool isDirty;
        private bool updateListView;

        /// <summary>
        /// Shown scroll offset: 0 at the top and negative as the list scrolls down, normally kept
        /// between -`Scrollable` and 0.
        /// </summary>
        private float m_ScrollOffset;

        /// <summary>
        /// Holds the number of columns per row; it is recomputed from the rect width on every
        /// layout.
        /// </summary>
        private int maxLineCount = 2;

        /// <summary>
        /// Hash of the rect and scroll offset from the last check; when it changes, a relayout is
        /// requested.
        /// </summary>
        private long LoadedHash;
        private float contentHeight;
        private float lastScrollViewHeight;
        private float lastScrollViewWidth;
        /// <summary>
        /// Number of pixels by which the content is taller than the viewport, or 0 when everything
        /// fits.
        /// </summary>
        private float Scrollable;

        public float ScrollSpeed = 135f;
        public float lerpAnimSpeed = 0.25f;

        private Scrollbar m_Scroll;

        public Scrollbar Scroll
        {
            get { return m_Scroll; }
            set
            {
                m_Scroll = value;
                onSetSrollRect();
            }
        }

        /// <summary>
        /// Target offset that `m_ScrollOffset` eases toward.
        /// </summary>
        private float scrollTween;



        /// <summary>
        /// The rebuild runs before the layout, so any clips just added get positioned in the same
        /// frame.
        /// </summary>
        private void Update()
        {
            if (isDirty)
            {
                isDirty = false;
                RefreshList();
            }

            if (updateListView)
            {
                updateListViewImmediately();
            }

            #region 处理鼠标滚轮滚动列表

            if (Scrollable > 1)
            {
                if (GraphicState == Essential.GraphicState.Normal)
                {
                    // Positive wheel input moves toward the top. For example, 0.1 × 135 × 10 adds
                    // 135 px, and the clamp lets the target go up to 5 px past the top but no
                    // further than -`Scrollable` at the bottom.
                    float scroll = Input.GetAxis("Mouse ScrollWheel");
                    if (scroll != 0)
                    {
                        isTweeningAnimate = true;
                        scrollTween += scroll * ScrollSpeed * 10f;
                        scrollTween = Mathf.Clamp(scrollTween, -Scrollable, 5f);
                        setScrollValue(-scrollTween / Scrollable);
                    }
                }
            }


            #endregion

            #region 列表动画

            if (isTweeningAnimate)
            {
                updateListView = true;
                // The lerp factor is (1 / `lerpAnimSpeed`) × `deltaTime`, which is about 4 ×
                // 0.0167 ≈ 0.067 per frame at 60 fps. Once the offset is within 1 px of the target
                // it snaps to it and stops.
                m_ScrollOffset = Mathf.Lerp(m_ScrollOffset, scrollTween, (1f / lerpAnimSpeed) * Time.deltaTime);
                if (Mathf.Abs(m_ScrollOffset - scrollTween) < 1)
                {
                    m_ScrollOffset = scrollTween;
                    isTweeningAnimate = false;
                }
            }

            #endregion
        }

        /// <summary>
        /// `RefreshList` resets the offset to 0, so the old offset is saved first and then
        /// restored, clamped into the new -`Scrollable`..0 range, so a resize keeps the list near
        /// where it was.
        /// </summary>
        private void LateUpdate()
        {
            if (Rect.rect.height != lastScrollViewHeight || Rect.rect.width != lastScrollViewWidth)
            {
                lastScrollViewHeight = Rect.rect.height;
                lastScrollViewWidth = Rect.rect.width;
                float tweenbusyty = this.m_ScrollOffset;
                RefreshList();
                this.scrollTween = this.m_ScrollOffset = Mathf.Clamp(tweenbusyty, -Scrollable, 0f);
                setScrollValue(-scrollTween / Scrollable);
                updateListViewImmediately();
            }

            // The offset is part of the hash, so the layout pass runs on every frame of a scroll
            // animation.
            long HC = Rect.RectViewHash();
            HC = ViewHashUtil.ComputeHash(HC, this.m_ScrollOffset);
            if (LoadedHash != HC)
            {
                LoadedHash = HC;
                updateListView = true;
            }

        }

        bool allowReadScrollChange = true;
        private bool isTweeningAnimate;

        /// <summary>
        /// Guards against NaN, which happens when `Scrollable` is 0 and the value is 0/0. The flag
        /// is cleared during the write so `onScrollPanel` ignores any call made while the value is
        /// being set and does not turn it back into a new target.
        /// </summary>
        private void setScrollValue(float value)
        {
            if (float.IsNaN(value))
            {
                return;
            }

            allowReadScrollChange = false;
            Scroll.value = value;
            allowReadScrollChange = true;
        }

        private void onSetSrollRect()
        {
        }

        /// <summary>
        /// Assets whose url appears in both lists are kept. The leftover `virtualView` keys are
        /// recycled and removed, and the leftover `currentView` entries get new clips. Example:
        /// `currentView` {A,B} and `virtualView` {B,C} keep B, remove C and append A.
        /// </summary>
        private void RefreshList()
        {
            var cloneCurrent = new List<AnimizAssetInfo>(currentView);
            var cloneVirtual = virtualView.Keys.ToList();

            var existURLs = cloneCurrent.Where(cloneVirtual.Contains).Select(ass => ass.url).ToList();
            bool IsAlreadyAppend(AnimizAssetInfo ass) => existURLs.Contains(ass.url);
            cloneCurrent.RemoveAll(IsAlreadyAppend);
            cloneVirtual.RemoveAll(IsAlreadyAppend);

            ClearList(cloneVirtual);
            AppendVirtualView(cloneCurrent);
            // Indexes are renumbered because kept assets may have moved within `currentView`.
            RestoreIndexing();

            updateListView = true;
            AfterUpdateVirtualView();
        }

        /// <summary>
        /// Rows = ceil(count / columns), and each row is `ChildSize.y` + 15. Example: 7 items,
        /// width 500, child 120×100 gives 4 columns, 2 rows and 230 px of content. In a 200 px view
        /// that makes `Scrollable` 30 and the bar size about 0.87; the bar size never drops below
        /// 0.1. The offset is then reset to the top.
        /// </summary>
        void AfterUpdateVirtualView()
        {
            int currentCount = currentView.Count;
            maxLineCount = (int)(this.Rect.rect.width / ChildSize.x);
            if (maxLineCount < 1) maxLineCount = 1;
            int lineCount;
            if (currentCount % maxLineCount == 0)
            {
                lineCount = currentCount / maxLineCount;
            }
            else
            {
                lineCount = currentCount / maxLineCount + 1;
            }

            float height = ChildSize.y + 15;
            contentHeight = height * lineCount;

            var scrollViewHeight = this.Rect.rect.height;

            if (contentHeight > scrollViewHeight)
            {
                this.Scrollable = contentHeight - scrollViewHeight;
                float normalizedScrollHeight = scrollViewHeight / contentHeight;
                normalizedScrollHeight = Mathf.Clamp(normalizedScrollHeight, 0.1f, 1);
                Scroll.size = normalizedScrollHeight;
                Scroll.value = 0;
                Scroll.gameObject.SetActive(true);
            }
            else
            {
                this.Scrollable = 0;
                Scroll.value = 0;
                Scroll.gameObject.SetActive(false);
            }

            scrollTween = m_ScrollOffset = 0;

        }

        /// <summary>
        /// Leftover width is spread evenly between the columns; for example (500 − 4×120) / 3 ≈
        /// 6.67 px. With those numbers, item 5 sits at column 1, row 1, at (126.67, −(115 +
        /// offset)), so anchored y grows more negative going down.
        /// </summary>
        void updateListViewImmediately()
        {
            updateListView = false;
            float width = this.Rect.rect.width;
            maxLineCount = (int)(width / ChildSize.x);
            if (maxLineCount < 1) maxLineCount = 1;
            float verticalSpacing = 15;
            float horizontalSpacing = verticalSpacing;

            if (maxLineCount > 1)
            {
                horizontalSpacing = (width - maxLineCount * ChildSize.x) / (maxLineCount - 1);
            }

            int count = currentView.Count;
            Vector2 origin = Vector2.zero;
            for (int i = 0; i < count; i++)
            {
                int x = i % maxLineCount;
                int y = i / maxLineCount;

                Vector2 pos = ChildSize + new Vector2(horizontalSpacing, verticalSpacing);
                pos.x *= x;
                pos.y *= y;
                pos.y += m_ScrollOffset;
                pos.y *= -1;

                AnimizAssetInfo key = currentView[i];
                // An asset in `currentView` that has no clip makes this lookup throw, so
                // `currentView` changes must go through `SetDirty` before a layout pass runs.
                var clip = virtualView[key];
                clip.anchorPosition = pos;
                clip.SizeDelta = ChildSize;
                clip.Index = i;
            }

            updateListView = false;

            // Visible clips that already own an item are kept as they are. Displayed clips that
            // are no longer visible are recycled, and only newly visible clips take items from the
            // pool.
            var inViewArea = GetInViewAreaItems();

            var len = alreadyDisplayPanelItems.Keys.ToList();
            var needPush = inViewArea.Where(len.Contains).ToList();
            inViewArea.RemoveAll(needPush.Contains);
            len.RemoveAll(needPush.Contains);

            foreach (var op in len)
            {
                tryRecycleUI(op);
            }

            foreach (var item in inViewArea)
            {
                tryAppendToView(item);
            }

            // Every displayed item is refreshed on each layout pass, not just the new ones.
            foreach (var item in alreadyDisplayPanelItems.Values)
            {
                item.Refresh(autoSizeForThumbnail);
            }
        }

        /// <summary>
        /// The item is popped from the pool for the current `prefabType`.
        /// </summary>
        void tryAppendToView(ResourcePanelVirtualClip<AnimizAssetInfo> item)
        {
            var USE_POOL = this.GetPool();
            var U = USE_POOL.Pop();
            U.SetData(item);
            alreadyDisplayPanelItems.AddOrCover(item, U);
        }

        /// <summary>
        /// Keeps clips whose anchored y lies between −(view height + 5) and `ChildSize.y` + 5. For
        /// example, a 400 px view with 100 px children keeps y in −405..105.
        /// </summary>
        private List<ResourcePanelVirtualClip<AnimizAssetInfo>> GetInViewAreaItems()
        {
            float offset = 5;
            float max = ChildSize.y + offset;
            float min = -Rect.rect.height - offset;
            var view = virtualView.Values.ToList();
            view.RemoveAll((v) => v.anchorPosition.y > max || v.anchorPosition.y < min);
            return view;
        }

        void RestoreIndexing()
        {
            int count = currentView.Count;
            for (int i = 0; i < count; i++)
            {
                AnimizAssetInfo key = currentView[i];
                if (!virtualView.ContainsKey(key))
                {
                    Debug.LogError("不应该虚拟列表中不存在该数据");
                    continue;
                }
                virtualView[key].Index = i;
            }
        }


        void AppendVirtualView(List<AnimizAssetInfo> needsToAppend)
        {
            foreach (var key in needsToAppend)
            {
                virtualView.AddOrCover(key, new ResourcePanelVirtualClip<AnimizAssetInfo>() { Asset = key, });
            }
        }

        /// <summary>
        /// 从虚拟列表中移除标记为从列表中删除的的素材
        /// </summary>
        /// <param name="needsToClear"></param>
        void ClearList(List<AnimizAssetInfo> needsToClear)
        {
            foreach (var key in needsToClear)
            {
                if (virtualView.ContainsKey(key))
                {
                    tryRecycleUI(virtualView[key]);
                    virtualView.Remove(key);
                }
            }
        }




        /// <summary>
        /// Does nothing if the clip has no displayed item; otherwise the item goes back to the pool
        /// for the current `prefabType`.
        /// </summary>
        void tryRecycleUI(ResourcePanelVirtualClip<AnimizAssetInfo> virtualClip)
        {
            if (alreadyDisplayPanelItems.ContainsKey(virtualClip))
            {
                var prefab = alreadyDisplayPanelItems[virtualClip];
                GetPool().Push(prefab);
                alreadyDisplayPanelItems.Remove(virtualClip);
            }
        }


        public void SetDirty()
        {
            isDirty = true;
        }

        /// <summary>
        /// The name defaults to the prefab's own name, and any pool already registered under that
        /// name is replaced.
        /// </summary>
        public void ResolvePool(ResourceContentBehaviour prefab, string prefabName = "")
        {
            prefab.PreparePrefab();
            prefab.Recycle();
            if (string.IsNullOrEmpty(prefabName))
                prefabName = prefab.name;
            ensurePrefabPool(prefabName);
            this.pools[prefabName] = ObjectPool<ResourceContentBehaviour>.Create(prefab, transform);
        }

        /// <summary>
        /// Adds a `RectMask2D` so items outside the rect are clipped. The negative padding widens
        /// the clip area by 2 px on the left and top and 20 px on the right, and the softness is 2
        /// px vertically.
        /// </summary>
        public void Init()
        {
            mask = gameObject.AddComponent<RectMask2D>();
            mask.padding = new Vector4(){
                x = -2,
                y = 0,
                z = -20,
                w = -2
            };
            mask.softness = Vector2Int.up * 2;
        }




        void ensurePrefabPool(string prefabName)
        {
            if (!this.pools.ContainsKey(prefabName))
            {
                this.pools.Add(prefabName, null);
            }
        }

        /// <summary>
        /// Maps a scrollbar value in 0..1 to a target offset; for example, 0.5 with `Scrollable`
        /// 300 gives −150.
        /// </summary>
        public void onScrollPanel(float v)
        {
            if (this.allowReadScrollChange)
            {
                this.isTweeningAnimate = true;
                this.scrollTween = -v * Scrollable;
            }
        }

        string prefabType = "Generic";
        /// <summary>
        /// Displayed items must go back to the old pool before `prefabType` changes, because
        /// `GetPool` reads `prefabType`. Both views are cleared, but nothing marks the list dirty
        /// here.
        /// </summary>
        public void UpdateNewContent(mResources type)
        {
            bool differentType = !string.Equals(type.prefabName, this.prefabType);
            if (differentType)
            {
                bool removed = this.alreadyDisplayPanelItems != null && this.GetPool() != null;
                if (removed)
                {
                    ObjectPool<ResourceContentBehaviour> usepool = GetPool();
                    if(usepool != null) {
                        var ls = alreadyDisplayPanelItems.Values.ToList();
                        foreach (var item in ls)
                        {
                            usepool.Push(item);
                        }
                        alreadyDisplayPanelItems.Clear();
                    }
                }
                this.virtualView?.Clear();
                this.currentView?.Clear();
                AM3D.CLC();
            }
            this.prefabType = type.prefabName;
            ChildSize = type.prefabSize;

            autoSizeForThumbnail = type.BestFitScale;

        }


        bool autoSizeForThumbnail;


        /// <summary>
        /// Logs an error and returns null when no pool has been registered for `prefabType`.
        /// </summary>
        ObjectPool<ResourceContentBehaviour> GetPool()
        {
            if (pools.ContainsKey(prefabType))
            {
                return pools[prefabType];
            }
            EvravelDebug.LogError($"未找到对象池:'{this.prefabType}'");
            return null;
        }
    }
}
