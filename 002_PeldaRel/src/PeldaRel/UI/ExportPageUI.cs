/*
 * Backs ExportPage as its scene component and keeps the panel's height at 90% of its parent's. It
 * also declares ExportData, a plain holder for a save path, a cover path and untyped format, rate
 * and resolution values.
 */
using UnityEngine;
using UnityGUIFramework.Core;

namespace PeldaRel.UI
{
    public class ExportPageUI : UIElement
    {
        internal ExportPage exportPage;
        private float height;
        public void Initialize(ExportPage exportPage)
        {
            this.exportPage = exportPage;
        }
        /// <summary>
        /// Runs every frame, so a parent 800 high gives this rect 720. It needs Initialize first,
        /// which checkMe calls right after adding the component.
        /// </summary>
        private void Update()
        {
            height = exportPage.Parent.Rect.rect.height;
            Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height*0.9f);
        }
    }

    public class ExportData
    {
        /// <summary>
        /// 保存路径
        /// </summary>
        public string path;
        
        /// <summary>
        /// 封面图片路径
        /// </summary>
        public string cover;

        public object format;

        public object rate;

        public object resolution;
    }
}
