/*
 * Layout entry that builds an icon button. One frame after layout checks it, it loads the button
 * UI once under the parent, names it, adds a hover tip when the tip text is not blank, and passes
 * the icon name and click callback on to the button.
 */
using System;
using System.Collections;
using UnityGUIFramework.Core;
using UnityEngine;

namespace PeldaRel.UI.EditorUI
{
    internal class PlayerButton : UGUILayout
    {
        internal PlayerButtonUI playerButtonUI;

        private string iconName;
        private string tip;
        private Action callback;

        /// <summary>
        /// With this overload, tip stays null and no TipsContent component is added.
        /// </summary>
        public PlayerButton(string name, string iconName, Action callback, params UGUILayoutOption[] options) : base(name, options)
        {
            this.iconName = iconName;
            this.callback = callback;
        }

        public PlayerButton(string name, string iconName, string tip, Action callback,
            params UGUILayoutOption[] options) : base(name, options)
        {
            this.iconName = iconName;
            this.tip = tip;
            this.callback = callback;
        }
        
        /// <summary>
        /// Waits one frame, and only creates the element if none exists yet, so repeated checks do
        /// not build duplicate buttons.
        /// </summary>
        protected override IEnumerator checkMe()
        {
            yield return null;
            if (!Element)
            {
                Element = playerButtonUI = UIMgr.Load<PlayerButtonUI>(Parent.Rect);
                Element.name = name;
                if (!string.IsNullOrWhiteSpace(tip))
                {
                    Element.gameObject.AddComponent<TipsContent>().tips = tip;
                }
                playerButtonUI.Initialize(iconName, callback);
                UpdateGUIOptions();
            }
        }
    }
}
