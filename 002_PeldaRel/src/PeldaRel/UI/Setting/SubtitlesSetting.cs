/*
 * A layout node that, on its first check, builds the subtitle settings view: a ScrollbarPanel
 * under the parent, with a SubtitlesSettingPanel loaded inside it as its scroll content.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.Setting
{
    public class SubtitlesSetting : UGUILayout
    {
        public SubtitlesSetting() : base("字幕设置面板", getCustomOptions())
        {
        }

        private static UGUILayoutOption[] getCustomOptions()
        {
            return new UGUILayoutOption[]{
                    UGUILayoutOptions.Height(34,20,15,-15),
            };
        }


        protected override IEnumerator checkMe()
        {
            if (Element == null)
            {
                var pnl = UIMgr.Load<ScrollbarPanel>(Parent.Rect);
                Element = pnl;
                var sub = UIMgr.Load<SubtitlesSettingPanel>(pnl.Rect);
                // SetContent has to come after loading so the panel can size the content to its
                // own width.
                pnl.SetContent(sub.Rect);
                UpdateGUIOptions();
            }
            yield return null;
        }
    }
}
