/*
 * Builds the shortcut key panel. The list layout is created up front. On the first layout check a
 * ShortcutKeyScrollView is loaded and stretched over the parent, then the list is placed in its
 * viewport and checked.
 */
namespace PeldaRel.UI.ShortcutKey
{
    using System.Collections;
    using UnityEngine;
    using UnityGUIFramework.Core;
    using UnityGUIFramework.Essential;

    class ShortcutKeyView : UGUILayout
    {
        private ShortcutKeyList shortcutKeyList;

        public ShortcutKeyView(string name, params UGUILayoutOption[] options) : base(name, options)
        {
            InitializeComponents();
        }

        private void InitializeComponents()
        {
            shortcutKeyList = new ShortcutKeyList("Shortcut Key List", 
                UGUILayoutOptions.AutoLayoutVertical(0, 15));
        }

        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                ShortcutKeyScrollView shortcutKeyScrollView = UIMgr.Load<ShortcutKeyScrollView>(Parent.Rect);
                Element = shortcutKeyScrollView;
                Element.Rect.anchorMax = Vector2.one;
                Element.Rect.anchorMin = Vector2.zero;
                Element.Rect.offsetMax = Element.Rect.offsetMin = Vector2.zero;
                // Parenting the list into the viewport under the name given in
                // InitializeComponents is what lets ShortcutKeyScrollView find it by name.
                shortcutKeyList.parent = shortcutKeyScrollView.viewport;
                shortcutKeyList.noResult = shortcutKeyScrollView.noResult;
                yield return shortcutKeyList.CheckUI();
            }
        }
    }
}
