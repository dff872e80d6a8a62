/*
 * Generic layout wrapper that creates a blank popup view of type T, marks it top-most and lets it
 * initialise itself, then toggles its visibility.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI.Common
{
    public class PopupBlock<T> : UGUILayout where T : PopupBlockUI
    {
        public T Item;

        protected override IEnumerator CreateElements()
        {
            Element = Item = CreateBlankInstance<T>();
            UpdateGUIOptions();
            Item.MarkASTopMost();
            Item.OnInstantiate();
            yield return base.NOD();
        }

        public void Show()
        {
            Item.SetVisible(true);
        }

        public void Hide()
        {
            // Does nothing while Item is still null, whereas Show needs the item to exist.
            Item?.SetVisible(false);
        }
    }
}
