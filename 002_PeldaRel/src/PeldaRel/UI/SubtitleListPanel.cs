/*
 * Outermost container for the subtitle list: a layout with 56 top padding. On its first check it
 * loads a SubtitleListPanelUI under the parent's Rect, adopts it as its Element and applies its
 * layout options, then ends at once without waiting a frame.
 */
using System.Collections;
using UnityGUIFramework.Core;

namespace PeldaRel.UI
{
    /// <summary>
    /// 字幕列表的最外面的大容器
    /// </summary>
    public class SubtitleListPanel: UGUILayout
    {
        private SubtitleListPanelUI pnl;
        
        public SubtitleListPanel() : base("字幕内容", GetCustomOptions())
        {
        }

        protected override IEnumerator checkMe()
        {
            if (!Element)
            {
                pnl = UIMgr.Load<SubtitleListPanelUI>(Parent.Rect);
                Element = pnl;
                UpdateGUIOptions();
            }
            yield break;
        }

        private static UGUILayoutOption[] GetCustomOptions()
        {
            return new UGUILayoutOption[]
            {
                UGUILayoutOptions.Padding(0, 0, 56, 0)
            };
        }
    }
}
