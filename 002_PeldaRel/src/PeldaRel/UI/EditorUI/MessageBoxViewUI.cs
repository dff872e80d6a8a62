/*
 * Shows a vertical stack of pooled text and image message boxes and removes them again. Each new
 * box is placed at a running cursor offset, and the cursor then grows by that box's height plus
 * spacing. If the next box would go past the view's height, the oldest boxes are erased first.
 * When nothing is being drawn or erased, Update closes the oldest box once three seconds of frame
 * time have built up. Every erase returns the box to its pool, subtracts its height from the
 * cursor and shifts the boxes after it by the same amount. The two pools are filled from templates
 * that Start creates, so drawing before Start has run has no pool to pop from.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EditorUI
{
    /// <summary>
    /// 用于正式展示所有消息提示框的地方
    /// </summary>
    internal class MessageBoxViewUI : UIElement
    {
        /// <summary>
        /// One pool per box type. A box always goes back to the pool that matches its runtime type,
        /// so these pools and the two typed lists must stay in step with displayedUIElements.
        /// </summary>
        private ObjectPool<TextMessageBoxUI> textMessageBoxPool;
        private ObjectPool<ImageMessageBoxUI> imageMessageBoxPool;
        
        protected override void Start()
        {
            InitializePool();
        }

        #region 消息框展示区域
        private float messageBoxViewHeight;
        /// <summary>
        /// Offset at which the next box is placed. It equals the sum of (height + spacing) of every
        /// displayed box, so it must be reduced by exactly that amount whenever a box is removed.
        /// </summary>
        private float cursor; //从上到下
        /// <summary>
        /// Not tied to any particular box. It counts idle frame time while any box is shown, and
        /// after an auto-close it restarts at zero.
        /// </summary>
        private float autoCloseTimer; // 记录消息框自动关闭的计时器
        /// <summary>
        /// Each text box takes 28 + 5 = 33 units of the cursor and each image box takes 141 + 5 =
        /// 146.
        /// </summary>
        private int textMessageBoxHeight = 28;
        private int imageMessageBoxHeight = 141;
        private int spacing = 5;
        
        /// <summary>
        /// While either draw flag or the erase flag is set, Update does not run the auto-close
        /// step.
        /// </summary>
        private bool isDrawingTextMessageBox;
        private bool isDrawingImageMessageBox;
        
        // 保存当前显示中的UIElement列表
        private List<UIElement> displayedUIElements = new ();
        
        // 用于存储两种不同类型的消息框UI
        private List<TextMessageBoxUI> textMessageBoxUIs = new ();
        private List<ImageMessageBoxUI> imageMessageBoxUIs = new ();
        
        private bool isErasingMessageBox;
        
        /// <summary>
        /// Auto-close runs only when no draw or erase is in progress and at least one box is shown,
        /// and it always removes the oldest box at index 0.
        /// </summary>
        private void Update()
        {
            // Read every frame so the overflow checks in the draw methods use the current layout
            // height.
            messageBoxViewHeight = Rect.rect.height;

            if (!isDrawingTextMessageBox && !isDrawingImageMessageBox && !isErasingMessageBox)
            {
                if (displayedUIElements.Count > 0)
                {
                    if (autoCloseTimer >= 3f)
                    {
                        //显示的消息框数量大于0
                        //第一个UIElement需要关闭
                        EraseMessageBox(displayedUIElements[0]);

                        autoCloseTimer = 0f;
                    }
                    else
                    {
                        autoCloseTimer += Time.deltaTime;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Loads one inactive instance of each box type under this view as the template for its
        /// pool. It also stores this view in each box class's static field so that a box's close
        /// button can call back into EraseMessageBox.
        /// </summary>
        private void InitializePool()
        {
            var textUIPrefab = UIMgr.Load<TextMessageBoxUI>(Rect);
            textUIPrefab.name = "Text Message Box Template";
            textUIPrefab.Rect.anchoredPosition = Vector2.zero;
            TextMessageBoxUI.MessageBoxViewUI = this;
            textUIPrefab.gameObject.SetActive(false);
            textMessageBoxPool = ObjectPool<TextMessageBoxUI>.Create(textUIPrefab);
            
            var imageUIPrefab = UIMgr.Load<ImageMessageBoxUI>(Rect);
            imageUIPrefab.name = "Image Message Box Template";
            imageUIPrefab.Rect.anchoredPosition = Vector2.zero;
            ImageMessageBoxUI.MessageBoxViewUI = this;
            imageUIPrefab.gameObject.SetActive(false);
            imageMessageBoxPool = ObjectPool<ImageMessageBoxUI>.Create(imageUIPrefab);
        }
        
        #region 公开的对外方法
        /// <summary>
        /// 显示文本显示框界面
        /// </summary>
        /// <param name="message"></param>
        /// <param name="messageType"></param>
        internal void DrawTextMessageBox(string message, MessageType messageType)
        {
            // Overflow example: view height 200, cursor 179, then a text box is added. Since 179 +
            // 33 = 212 > 200, the oldest box is erased and the check runs again. The loop also
            // stops once the list is empty, so one box taller than the view is still drawn.
            isDrawingTextMessageBox = true;
            // 如果消息框界面的光标超过了消息块的宽度
            // 那么就需要去顶掉最上方的UIElement
            while (displayedUIElements.Count > 0 && cursor + textMessageBoxHeight + spacing > messageBoxViewHeight)
            {
                EraseMessageBox(displayedUIElements[0]);
            }

            // The box is positioned before Initialize runs, then recorded both in the shared
            // display order and in its typed list.
            var uiElement = textMessageBoxPool.Pop();
            uiElement.Rect.anchoredPosition = new Vector2(0f, cursor);
            uiElement.Initialize(message, messageType);
            displayedUIElements.Add(uiElement);
            textMessageBoxUIs.Add(uiElement);
            // The cursor advances only after the new box has taken the old cursor value as its
            // position.
            cursor += textMessageBoxHeight + spacing;
            isDrawingTextMessageBox = false;
        }

        /// <summary>
        /// 显示文本图片消息框
        /// </summary>
        /// <param name="message"></param>
        /// <param name="texture"></param>
        /// <param name="buttonArguments"></param>
        internal void DrawImageMessageBox(string message,Texture texture ,params MessageButtonArgument[] buttonArguments)
        {
            // Same flow as the text version, but it reserves 146 units per box and passes the
            // texture and button arguments through to the box.
            isDrawingImageMessageBox = true;
            // 如果消息框界面的光标超过了消息块的宽度
            // 那么就需要去顶掉最上方的UIElement
            while (displayedUIElements.Count > 0 && cursor+imageMessageBoxHeight+spacing > messageBoxViewHeight)
            {
                EraseMessageBox(displayedUIElements[0]);
            }
            
            var uiElement = imageMessageBoxPool.Pop();
            uiElement.Rect.anchoredPosition = new Vector2(0f, cursor);
            uiElement.Initialize(message, texture, buttonArguments);
            displayedUIElements.Add(uiElement);
            imageMessageBoxUIs.Add(uiElement);
            cursor += imageMessageBoxHeight+spacing;
            isDrawingImageMessageBox = false;
        }

        /// <summary>
        /// 删除第一个消息盒子
        /// </summary>
        private void EraseMessageBox()
        {
            // Always removes index 0, so the list must be non-empty. Because the removed box was
            // first, every remaining box shifts by the removed height.
            float moveDistance;
            if (displayedUIElements[0] is TextMessageBoxUI)
            {
                var uiElement = displayedUIElements[0] as TextMessageBoxUI;
                textMessageBoxPool.Push(uiElement);
                displayedUIElements.Remove(uiElement);
                textMessageBoxUIs.Remove(uiElement);
                moveDistance = textMessageBoxHeight + spacing;
                cursor -= moveDistance;
            }
            else
            {
                var interactableUI = displayedUIElements[0] as ImageMessageBoxUI;
                imageMessageBoxPool.Push(interactableUI);
                displayedUIElements.Remove(interactableUI);
                imageMessageBoxUIs.Remove(interactableUI);
                moveDistance = imageMessageBoxHeight + spacing;
                cursor -= moveDistance;
            }
            
            //重置位置
            foreach (var element in displayedUIElements)
            {
                //因为这个过程只会删除最早的元素，所以这个循环刚开始时，展示的第一个元素就会是最早出现的元素，会被删掉
                //删掉后，后续的元素往上顶走一个高度，这个循环正好能将他们的坐标赋值到新的位置上。
                element.Rect.anchoredPosition = new Vector2(0f, element.Rect.anchoredPosition.y - moveDistance);
            }
        }

        /// <summary>
        /// Removes the given box wherever it sits in the stack, and moves only the boxes that come
        /// after it. The box should be one that is currently displayed, because the pool push and
        /// the cursor change happen whether or not it was found.
        /// </summary>
        internal void EraseMessageBox(UIElement uiElement)
        {
            isErasingMessageBox = true;
            
            // After this search, i is the removed box's index. After Remove, that same index holds
            // the box that followed it, so the shift loop below starts exactly there.
            int i = 0;
            for (; i <= displayedUIElements.Count - 1; i++)
            {
                if (uiElement == displayedUIElements[i])
                {
                    break;
                }
            }

            float moveDistance;
            if (uiElement is TextMessageBoxUI)
            {   
                var interactableUI = uiElement as TextMessageBoxUI;
                textMessageBoxPool.Push(interactableUI);
                displayedUIElements.Remove(uiElement);
                textMessageBoxUIs.Remove(interactableUI);
                moveDistance = textMessageBoxHeight + spacing;
                cursor -= moveDistance;
            }
            else
            {
                var imageUIElement = uiElement as ImageMessageBoxUI;
                imageMessageBoxPool.Push(imageUIElement);
                displayedUIElements.Remove(uiElement);
                imageMessageBoxUIs.Remove(imageUIElement);
                moveDistance = imageMessageBoxHeight + spacing;
                cursor -= moveDistance;
            }
            
            //重置位置
            for (; i <= displayedUIElements.Count - 1; i++)
            {
                // Example: text A at 0, image B at 33, text C at 179, cursor 212. Erasing B gives
                // i = 1 and moveDistance 146, so C moves to 33 and the cursor drops to 66.
                displayedUIElements[i].Rect.anchoredPosition = new Vector2(0f, displayedUIElements[i].Rect.anchoredPosition.y - moveDistance);
            }

            isErasingMessageBox = false;
        }
        
        #endregion
    }
}
