/*
 * A layout node that, on its first check, loads a SettingChange tab panel under its parent. It
 * fills the panel with two tab labels, selects the first one and forwards each selection to
 * onSelectIndex. ActiveIndex lets other code switch tabs from outside.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityGUIFramework.Core;
using PeldaRel.UI;
using PeldaRel.UI.TTS;
using PeldaRel.UI.Setting;

namespace PeldaRel.UI.Setting
{
    public class SettingNavigation : UGUILayout
    {
        // 命令代码定义的回调 改变当前界面
        public System.Action<int> onSelectIndex;
        private SettingChange Pnl;

        public SettingNavigation() : base("导航栏", getCustomOptions())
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
            // Element is null only on the first run, so the panel is built once and later checks
            // only yield.
            if (Element == null)
            {
                var pnl = UIMgr.Load<SettingChange>(Parent.Rect);
                Element = pnl;
                Pnl = pnl;
                UpdateGUIOptions();
                List<string> names = new List<string>();
                names.Add("属性");
                names.Add("对象");
                pnl.SetList(names);
                pnl.SetIndex(0);
                pnl.onSelectIndex = SelectPnl;
            }
            yield return null;
        }

        internal void ActiveIndex(int v)
        {
            // Pnl stays null until checkMe has run; the callback fires either way, so listeners
            // still switch views.
            Pnl?.SetIndex(v);
            SelectPnl(v);
        }

        // 选择属性时回调事件
        private void SelectPnl(int index)
        {
            onSelectIndex?.Invoke(index);
        }
    }
}
