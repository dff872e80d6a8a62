/*
 * One frame after checking starts, loads an EditorTipUI under the parent once, keeps it as Element
 * and tipUI, and hides it.
 */
using System.Collections;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EditorUI
{
    class EditorTip : UGUILayout
    {
        internal EditorTipUI tipUI;
        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                Element = tipUI = UIMgr.Load<EditorTipUI>(Parent.Rect);
                SetVisible(false);
            }
        }
    }
}
