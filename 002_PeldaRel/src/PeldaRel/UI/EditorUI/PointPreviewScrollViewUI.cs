/*
 * Shows a virtualised vertical list of scene point previews, keeping a pooled PreviewPointUI only
 * for rows inside the view. Draw stores the point-to-texture map and computes the heights.
 * OnScroll moves a target offset clamped to the scrollable range, and Update eases the drawn
 * offset towards it. Each redraw recomputes every row's position from the drawn offset.
 * UpdateItems then returns rows that left the view to the pool, refreshes the rest and pops items
 * for rows that entered.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EditorUI
{
    internal class PointPreviewScrollViewUI : UIElement, IScrollHandler
    {
        [SerializeField]
        private RectTransform content;
        [SerializeField]
        private GameObject none;

        /// <summary>
        /// Each row takes itemHeight plus spacing, 87 units.
        /// </summary>
        private int itemHeight = 77;
        private int spacing = 10;
        private int scrollSpeed = 50;
        private int animationSpeed = 5;

        /// <summary>
        /// Row order follows transforms, taken from this dictionary's keys when Draw runs.
        /// </summary>
        private Dictionary<Transform, RenderTexture> textures;
        private List<Transform> transforms;

        /// <summary>
        /// 坐标点与数据信息的关联
        /// </summary>
        private Dictionary<Vector2, Transform> positionToDatas;
        /// <summary>
        /// 坐标点与 item 组件的关联
        /// </summary>
        private Dictionary<Vector2, PreviewPointUI> displayedItems;
        /// <summary>
        /// 对象池
        /// </summary>
        private ObjectPool<PreviewPointUI> objectPool;

        /// <summary>
        /// 滚动视窗高度
        /// </summary>
        private float scrollViewHeight;
        /// <summary>
        /// 内容高度
        /// </summary>
        private float contentHeight;
        /// <summary>
        /// 可滚动高度
        /// </summary>
        private float scrollableHeight;
        /// <summary>
        /// 滚动的历史记录
        /// </summary>
        private float offset;
        /// <summary>
        /// 帧滚动的距离
        /// </summary>
        private float frameOffset;

        protected override void Awake()
        {
            positionToDatas = new Dictionary<Vector2, Transform>();
            displayedItems = new Dictionary<Vector2, PreviewPointUI>();

            PreviewPointUI prefab = ResMgr.Load<PreviewPointUI>("EditorUI/SceneViewUI/PreviewPoint");
            objectPool = ObjectPool<PreviewPointUI>.Create(prefab, content);
        }

        /// <summary>
        /// Ignored when the content fits the view. Each wheel unit shifts the target by 50,
        /// opposite in sign to scrollDelta.y, clamped to 0 to scrollableHeight. E.g. 5 rows give
        /// content 5*77+4*10 = 425, so with a 300-high view the offset stays within 0 to 125.
        /// </summary>
        public void OnScroll(PointerEventData eventData)
        {
            if (scrollableHeight <= 0) return;

            offset += -eventData.scrollDelta.y * scrollSpeed;

            if (offset > scrollableHeight)
            {
                offset = scrollableHeight;
            }
            else if (offset < 0)
            {
                offset = 0;
            }
        }

        /// <summary>
        /// Before Draw both offsets stay 0, so UpdateView, which needs textures, is not reached.
        /// Each frame the drawn offset closes a fraction 5*deltaTime of the gap. E.g. at 0.02 s,
        /// going from 0 towards 100 it reads 10, then 19, and it snaps once within 1.
        /// </summary>
        private void Update()
        {
            if (offset != frameOffset)
            {
                frameOffset = Mathf.Lerp(frameOffset, offset, animationSpeed * Time.deltaTime);
                if (Mathf.Abs(frameOffset - offset) < 1)
                {
                    frameOffset = offset;
                }
                UpdateView();
            }
        }

        internal void Draw(Dictionary<Transform, RenderTexture> textures)
        {
            InitializeView(textures);
            UpdateView();
        }


        /// <summary>
        /// 初始化虚拟化视图
        /// </summary>
        /// <param name="textures">点位 - 渲染纹理字典</param>
        private void InitializeView(Dictionary<Transform, RenderTexture> textures)
        {
            // With no points contentHeight is -10, which turns on the empty placeholder.
            this.textures = textures;
            transforms = textures.Keys.ToList();

            scrollViewHeight = content.rect.height;
            contentHeight = itemHeight * textures.Count + spacing * (textures.Count - 1);
            scrollableHeight = contentHeight - scrollViewHeight;
            offset = frameOffset = 0;

            none.SetActive(contentHeight <= 0);
        }

        /// <summary>
        /// 更新虚拟化视图
        /// </summary>
        private void UpdateView()
        {
            UpdateItemPosition();
            UpdateItems();
        }

        /// <summary>
        /// 更新元素位置
        /// </summary>
        private void UpdateItemPosition()
        {
            positionToDatas.Clear();
            int count = textures.Count;
            for (int i = 0; i < count; i++)
            {
                // Rows step down by 87 and the whole list shifts up by frameOffset; e.g. at
                // frameOffset 100, row 0 sits at y 100 and row 1 at y 13.
                float y = -(itemHeight + spacing) * i + frameOffset;
                positionToDatas.Add(new Vector2(0, y), transforms[i]);
            }
        }

        /// <summary>
        /// 更新项目
        /// </summary>
        private void UpdateItems()
        {
            // Keys carry the drawn offset, so after a scroll step most rows match no old key and
            // their items are pushed and popped again.
            var alive = displayedItems.Keys.ToList();
            // Visible rows have y below 87 and above minus the view height. E.g. a 300-high view
            // at frameOffset 100 shows y 13, -74, -161 and -248, which are rows 1 to 4.
            var except = positionToDatas.Keys.Where(position => position.y < itemHeight + spacing && position.y > -scrollViewHeight).ToList();
            var removes = alive.Where(except.Contains).ToList();
            alive.RemoveAll(removes.Contains);
            except.RemoveAll(removes.Contains);

            // Rows no longer visible go back to the pool.
            foreach (var position in alive)
            {
                objectPool.Push(displayedItems[position]);
                displayedItems.Remove(position);
            }

            // Rows still at the same position are refreshed with their current point and texture.
            foreach (var position in removes)
            {
                var data = positionToDatas[position];
                var texture = textures[data];
                var item = displayedItems[position];
                item.Initialize(position, data, texture);
            }

            // Newly visible rows take an item from the pool.
            foreach (var position in except)
            {
                var item = objectPool.Pop();
                var data = positionToDatas[position];
                var texture = textures[data];
                item.Initialize(position, data, texture);
                displayedItems.Add(position, item);
            }
        }

    }
}
