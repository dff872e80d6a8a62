/*
 * Lazily creates the floating tool bar's UI. One frame after checkMe starts, it loads
 * FloatingToolBarUI under the parent, gives it a back-reference, and hides it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using PeldaRel.UI.EditorUI;

namespace PeldaRel.UI.EditorUI
{
    class FloatingToolBar : UGUILayout
    {
        FloatingToolBarUI floatingToolBarUI;
        public FloatingToolBar(string name) : base(name)
        {

        }

        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                Element = floatingToolBarUI = UIMgr.Load<FloatingToolBarUI>(Parent.Rect);
                floatingToolBarUI.floatingToolBar = this;
                SetVisible(false);
            }
        }

        internal void Draw(IFloatingButtonDataProvider provider)
        {
            // Draw needs checkMe to have created floatingToolBarUI first, and it shows the bar
            // only after filling it.
            floatingToolBarUI.DrawView(provider);
            SetVisible(true);
        }
    }
}
