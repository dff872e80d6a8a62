/*
 * Button inside a file item that reacts only to the left mouse button and passes each such press
 * on to the FileItemUI above it in the hierarchy; it can also drop its own selection when asked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using Button = UnityEngine.UI.Button;

namespace PeldaRel.FIleBrowser
{
    /// <summary>
    /// 文件项按钮
    /// 
    /// 用途 ：文件项按钮，继承自按钮，可以监听鼠标左键按下
    /// </summary>
    internal class FileItemButton : Button
    {
        [SerializeField]
        private FileItemUI parent;

        /// <summary>
        /// The owning item is looked up at start, replacing any value set in the inspector.
        /// </summary>
        protected override void Start()
        {
            //获取文件项
            parent = transform.GetComponentInParent<FileItemUI>();
        }

        /// <summary>
        /// 先执行按下左键事件
        /// </summary>
        /// <param name="eventData"></param>
        public override void OnPointerDown(PointerEventData eventData)
        {
            //左键按下
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                base.OnPointerDown(eventData);
                parent.OnPointerDown(eventData);
            }
        }

        /// <summary>
        /// 高亮显示之后
        /// 直接取消输入框选中
        /// </summary>
        internal void Deselect()
        {
            interactable = false;
            // Turning interactable back on straight away leaves the button clickable once the
            // selection has been dropped.
            interactable = true;
        }
    }
}
