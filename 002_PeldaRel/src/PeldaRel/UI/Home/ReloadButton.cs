/*
 * Layout node that loads ReloadButtonUI once under its parent and links it back; on reload it asks
 * the parent TemplateScrollView to request its categories again.
 */
using System.Collections;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.Home
{
    class ReloadButton : UGUILayout
    {
        private ReloadButtonUI reloadButtonUI;

        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                Element = reloadButtonUI = UIMgr.Load<ReloadButtonUI>(Parent.Rect);
                reloadButtonUI.Initialize(this);
                UpdateGUIOptions();
            }
        }

        internal void ReloadTemplate()
        {
            (Parent as TemplateScrollView).RequestCategory();
        }
    }
}
