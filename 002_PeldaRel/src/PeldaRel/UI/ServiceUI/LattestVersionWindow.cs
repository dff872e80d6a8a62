/*
 * Loads LattestVersionWindowUI under the parent rect one frame into layout checking, only if no
 * element exists yet, and hides it at once; Open and Close then show or hide it together with the
 * shared grey background.
 */
using PeldaRel.UI.Common;
using UnityEngine;
using UnityGUIFramework.Core;
using System.Collections;

namespace PeldaRel.UI.ServiceUI
{
    public class LattestVersionWindow : UGUILayout
    {
        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                Element = UIMgr.Load<LattestVersionWindowUI>(Parent.Rect);
                Element.gameObject.AddComponent<GlobalPopupPanel>();
                SetVisible(false);
            }
        }

        public void Open()
        {
            GlobalCanvas.SetGreyBackgroundActive(true);
            SetVisible(true);
        }

        public void Close()
        {
            SetVisible(false);
            GlobalCanvas.SetGreyBackgroundActive(false);
        }
    }
}
