/*
 * Builds a layout element whose instance is an ExteriopScrollViewUI and attaches a thin scrollbar
 * along its right edge. checkMe creates the instance only when Element is null, applies the layout
 * options, then creates the scrollbar. AfterCheckUI later hands the scrollbar and the first child
 * of the first child to the instance's Initialize, so that grandchild must exist by then.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI
{
    /// <summary>
    /// 字幕布局：可拖动面板
    /// </summary>
    public class ExteriopScrollView : UGUILayout
    {
        internal ExteriopScrollViewUI exteriopScrollViewUI;

        Scrollbar scrollbar;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="name"></param>
        /// <param name="options"></param>
        public ExteriopScrollView(string name, params UGUILayoutOption[] options) : base(name, options)
        {
        }

        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                Element = exteriopScrollViewUI = CreateBlankInstance<ExteriopScrollViewUI>();
                UpdateGUIOptions();

                yield return CreateScrollBar();
            }
        }

        private IEnumerator CreateScrollBar()
        {
            yield return null;

            //创建一个滑动条，用于字幕布局右侧的滑动
            var prefab = ResMgr.Load<Scrollbar>("GlobalUI/Scrollbar");
            scrollbar = Object.Instantiate<Scrollbar>(prefab, Rect);

            //目前十不得已而为之的操作，在这里设置右侧
            var scrollbarRT = scrollbar.GetComponent<RectTransform>();
            // Pivot and min anchor at (1,0) and max anchor at (1,1) stretch the bar over the full
            // height of the right edge; it is then shifted 10 units right and set to 5 units wide.
            scrollbarRT.pivot = scrollbarRT.anchorMin = Vector2.right;
            scrollbarRT.anchorMax = Vector2.one;
            scrollbarRT.offsetMin = scrollbarRT.offsetMax = Vector2.zero;
            scrollbarRT.anchoredPosition = new Vector2(10, 0);
            scrollbarRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 5);

            scrollbar.value = 0;
        }

        protected override IEnumerator AfterCheckUI()
        {
            yield return null;
            this.exteriopScrollViewUI.Initialize(Children[0].Children[0], scrollbar);
        }
    }
}
