/*
 * A dropdown popup that loads its ResolutionDropdownUI prefab under the parent, pins it full-width
 * just below the parent's bottom edge, and starts hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.Common
{
    class ResolutionDropdown : PopupBlock<ResolutionDropdownUI>
    {
        ResolutionDropdownUI resolutionDropdownUI;
        public ResolutionDropdown(string name, params UGUILayoutOption[] options)
        {
            this.name = name;
            AddCustomOptions(options);
        }
        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                Item = resolutionDropdownUI = UIMgr.Load<ResolutionDropdownUI>(Parent.Rect);
                Item.MarkASTopMost();

                Element = Item;
                Element.name = name;
                UpdateGUIOptions();

                Rect.anchorMin = Vector2.zero;
                Rect.anchorMax = Vector2.right;
                Rect.pivot = new Vector2(0.5f, 1);

                // Height is read before the offsets change; with a height of 120 the rect spans
                // from 5 to 125 units below the parent's bottom edge, hanging from its top-centre
                // pivot.
                Rect.offsetMin = new Vector2(0, -(5 + Rect.rect.height));
                Rect.offsetMax = new Vector2(0, -5);

                SetVisible(false);
            }
        }
    }
}
