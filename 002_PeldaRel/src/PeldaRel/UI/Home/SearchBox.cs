/*
 * Layout node that loads SearchBoxUI once, names it after itself, links it back and pivots it at
 * the right middle. OnEndEdit is the hook SearchBoxUI calls with the finished keyword, and a null
 * hook means nothing happens.
 */
using UnityEngine;
using System.Collections;
using PeldaRel.UI.EditorUI;
using System;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.Home
{
    class SearchBox : UGUILayout
    {
        private SearchBoxUI searchBoxUI;

        public SearchBox(string name, params UGUILayoutOption[] options) : base(name, options)
        {
        }

        internal Action<string> OnEndEdit { get; set; }

        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                Element = searchBoxUI = UIMgr.Load<SearchBoxUI>(Parent.Rect);
                searchBoxUI.name = name;
                searchBoxUI.Initialize(this);
                Rect.pivot = new Vector2(1f, 0.5f);
                UpdateGUIOptions();
            }
        }
    }
}
