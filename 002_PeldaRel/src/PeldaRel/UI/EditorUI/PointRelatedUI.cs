/*
 * Floating tool bar for the scene editor. The bar follows the provider's screen position and is
 * clamped so that it stays between the side panels and above the bottom panel. It hides itself
 * when the provider loses focus or another editor is active, and it rebuilds its buttons whenever
 * the provider flags a state change. A drag handle switches the bar to manual placement and moves
 * it by each drag delta. The buttons view recycles every displayed button through a pool and lays
 * the new ones out left to right.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI.EditorUI
{
    internal class DragMarkUI : Interactable
    {
        [SerializeField]
        private FloatingToolBarUI parent;

        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);
            
            // After this, AutoSetPanelPosition stops following the provider, so the bar stays
            // where the user drags it.
            parent.Draggable = true;
        }

        public override void OnDrag(PointerEventData eventData)
        {
            //拖拽时需要实时获取Mouse的位置，并且计算移动。
            
            //受Parent的存在影响，差值相对于实际的世界坐标系发生了改变
            base.OnDrag(eventData);
            // The pointer delta is added to the bar's current anchored position, then clamped in
            // the same way as automatic placement.
            parent.DragPanel(eventData.delta);
        }
    }
    
    internal class FloatingButtonsViewUI : UIElement
    {
        [SerializeField]
        private RectTransform view;
        [SerializeField]
        private FloatingButtonUI prefab;

        private List<FloatingButtonData> buttonDatas;
        private List<Vector2> positions;
        private List<FloatingButtonUI> displayedItems;
        private int itemWidth = 58;
        private int spacing = 10;
        
        private ObjectPool<FloatingButtonUI> objectPool;
        
        protected override void Awake()
        {
            positions = new List<Vector2>();
            displayedItems = new List<FloatingButtonUI>();
            // The pool spawns items under view, and the static back-reference gives each button
            // access to this view.
            objectPool = ObjectPool<FloatingButtonUI>.Create(prefab, view);
            FloatingButtonUI.viewUI = this;
        }

        internal void Draw(List<FloatingButtonData> datas)
        {
            buttonDatas = datas;
            UpdateItemPosition();
            UpdateItemData();
        }

        private void UpdateItemPosition()
        {
            positions.Clear();
            
            // X轴重新计算item应该在的postion，然后存储起来
            var dataCount = buttonDatas.Count;
            for (var i = 0; i < dataCount; i++)
            {
                // Example: with width 58 and spacing 10, buttons land at x = 10, 78 and 146. Each
                // button is preceded by one spacing, and the widths of the earlier buttons come
                // before it.
                var posX = i * itemWidth + (i + 1) * spacing;
                positions.Add(new Vector2(posX, 0));
            }
        }

        /// <summary>
        /// Every displayed item is pushed back before new ones are popped, so a redraw with fewer
        /// datas leaves no extra buttons showing. This relies on positions already being rebuilt
        /// for the same data count.
        /// </summary>
        private void UpdateItemData()
        {
            // 重新计算需要展示的数据
            // 先将已展示的数据回收
            
            foreach (var item in displayedItems)
            {
                objectPool.Push(item);
            }
            displayedItems.Clear();
            
            var dataCount = buttonDatas.Count;
            
            for (var i = 0; i < dataCount; i++)
            {
                var item = objectPool.Pop();
                item.Initialize(positions[i], buttonDatas[i]);
                displayedItems.Add(item);
            }
        }
        
        
    }

    /// <summary>
    /// 这是能够拖动的工具栏
    /// </summary>
    [Alias(prefabName = "EditorUI/SceneViewUI/FloatingToolBar")]
    internal class FloatingToolBarUI : UIElement
    {
        [SerializeField]
        private FloatingButtonsViewUI buttonsViewUI;
        
        internal FloatingToolBar floatingToolBar;
        private IFloatingButtonDataProvider provider;
        private PeldaRelEditor editor;
        private MainEditorUI mainEditorUI;
        
        private int dragMarkWidth = 11;
        private int buttonWidth = 58;
        private int spacing = 10;
        
        
        private bool draggable;

        internal bool Draggable
        {
            get => draggable;
            set => draggable = value;
        }

        protected override void Start()
        {
            editor = PeldaRelEditor.Editor;
            mainEditorUI = editor.UI;
            FloatingButtonUI.toolBarUI = this;
        }

        private void Update()
        {
            AutoSetPanelActive();
            AutoSetPanelPosition();
            
            UpdateView();
        }

        #region 供内部使用的方法
        /// <summary>
        /// 绘制工具栏里的工具按钮
        /// </summary>
        /// <param name="provider"></param>
        internal void DrawView(IFloatingButtonDataProvider provider)
        {
            this.provider = provider;
            var datas = provider.GetItems().ToList();
            // 绘制工具栏的时候调整一下UI的大小
            ResizeToolBar(datas.Count);
            buttonsViewUI.Draw(datas);
        }

        private void ResizeToolBar(int count)
        {
            // Example: 3 buttons give 11 + 3×58 + 4×10 = 225, which is the drag mark, the buttons,
            // and a spacing before, between and after them.
            var viewWidth = dragMarkWidth + count * buttonWidth + (count + 1) * spacing;
            Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, viewWidth);
        }

        /// <summary>
        /// This method only hides the bar. It does so when the provider is unfocused, or when it is
        /// focused but the scene editor is not the current one. provider must already have been set
        /// by DrawView before the first Update.
        /// </summary>
        private void AutoSetPanelActive()
        {
            switch (provider.IsFocused)
            {
                case false:
                case true when editor.CurrentEditor != editor.SceneEditor:
                    gameObject.SetActive(false);
                    break;
            }
        }
        
        private void AutoSetPanelPosition()
        {
            // Once a drag has started, the provider's position is no longer applied each frame.
            if (draggable) return;
            
            //调整限制后面板的位置
            //原始的位置信息是点击外物后，计算得到的位置
            
            //限制面板边界：
            //X左面板边缘 <= 面板的位置.x + 面板.width/2
            //X右面板边缘 >= 面板的位置.x - 面板.width/2
            //Y下方面板边缘 <= 面板的位置.y <= 编辑器边缘 - 面板高度
            //实质上，以上的表达式可以进行如下转换
            //X左面板边缘 + 面板.width/2 <= 面板的位置.x <= 右面板边缘 - 面板.width/2
            //Y下方面板边缘<= 面板的位置.y <= 编辑器边缘 - 面板高度
            //那么，可以使用Clamp函数，对X和Y进行范围限制
            
            var newPosition = LimitPosition(provider.ScreenPosition);
            Rect.anchoredPosition = newPosition;
        }

        /// <summary>
        /// Works in the editor's anchored space. x is treated as the bar's centre, so half the bar
        /// width is kept clear of each side panel. y must be at least the bottom panel's height and
        /// leave the bar's full height below the top.
        /// </summary>
        private Vector2 LimitPosition(Vector2 position)
        {
            var editorWidth = mainEditorUI.Parent.Rect.rect.width;
            var editorHeight = mainEditorUI.Rect.rect.height;

            var leftPanelWidth = mainEditorUI.leftPanel.Rect.rect.width;
            var rightPanelWidth = mainEditorUI.rightPanel.Rect.rect.width;
            var bottomPanelHeight = mainEditorUI.bottomPanel.Rect.rect.height;
            
            var x = Mathf.Clamp(position.x, 
                leftPanelWidth + Rect.rect.width / 2,
                editorWidth - rightPanelWidth - Rect.rect.width / 2);
            var y = Mathf.Clamp(position.y, bottomPanelHeight,editorHeight - Rect.rect.height);
            return new Vector2(x, y);
        }
        
        /// <summary>
        /// 数据状态更新时，刷新视图
        /// </summary>
        private void UpdateView()
        {
            if (provider.IsStateChanged)
            {
                // The flag is cleared before redrawing, so each state change causes exactly one
                // rebuild.
                provider.IsStateChanged = false;
                DrawView(provider);
            }
        }
        #endregion

        #region 供外部调用的方法
        /// <summary>
        /// 拖动面板
        /// </summary>
        internal void DragPanel(Vector2 position)
        {
            EvravelDebug.Log("拖动面板");
            var newPosition = LimitPosition(Rect.anchoredPosition+position);
            Rect.anchoredPosition = newPosition;
        }
        #endregion
    }
}
