/*
 * Creates the right tool bar one frame after checkMe starts, loading RightToolBarUI under the
 * parent. It names the element and pins its anchors and pivot to the parent's middle-right edge.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EditorUI
{
    class RightToolBar : UGUILayout
    {
        RightToolBarUI rightToolBarUI;

        public RightToolBar(string name, params UGUILayoutOption[] options) : base(name, options)
        {

        }

        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                Element = rightToolBarUI = UIMgr.Load<RightToolBarUI>(Parent.Rect);
                Element.name = name;
                Rect.anchorMin = Rect.anchorMax = Rect.pivot = new Vector2(1, 0.5f);
                Rect.anchoredPosition = Vector2.zero;
            }
        }
    }
}
