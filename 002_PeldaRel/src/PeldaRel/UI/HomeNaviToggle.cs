/*
 * A home navigation toggle that loads its toggle block into the parent layout on the first UI
 * check. It sets the block's icon, label and starting state, then passes itself to the callback
 * each time the toggle turns on.
 */
using System;
using System.Collections;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using UnityEngine;
using PeldaRel.UI.UIAlias;
using static PeldaRel.Common.AccountCenter;
using PeldaRel.Common;

namespace PeldaRel.UI
{
    /// <summary>
    /// 主页导航栏的开关，是手动生成的代码
    /// </summary>
    class HomeNaviToggle:UGUIElement
    {
        string icon;
        string label;
        Action<HomeNaviToggle> callback;

        HomeNaviToggleBlock toggle;
        bool defaultValue;

        public HomeNaviToggle(string icon, string label, Action<HomeNaviToggle> callback,bool defaultValue = false)
        {
            this.icon = icon;
            this.label = label;
            this.callback = callback;
            this.defaultValue = defaultValue;
        }

        protected override IEnumerator checkMe()
        {
            yield return null;
            // CreateElement sets the toggle field but not Element, so the toggle check alone stops
            // a second block from being loaded.
            if (Element == null && toggle == null)
            {
                CreateElement();
            }
        }

        void CreateElement()
        {
            var toggle = UIMgr.Load<HomeNaviToggleBlock>(Parent.Rect);
            UGUILayoutOptions.MarkAsAutoLayoutElement(toggle.Rect);

            // The listener is attached before the initial state is applied.
            toggle.onValueChanged.AddListener(this.toggleValueChanged);
            toggle.SetArgs(icon, label);
            toggle.SetToggleActive(defaultValue);

            this.toggle = toggle;
        }

        private void toggleValueChanged(bool isOn)
        {
            // Turning the toggle off is ignored, and a null callback is skipped.
            if (isOn)
            {
                callback?.Invoke(this);
            }
        }
    }
}
