/*
 * Builds a single Image element under the parent layout, loading its sprite by name from ResMgr.
 * The element is created once, a frame after the first check, with centred anchors and pivot. It
 * is then sized either from the sprite or from an explicit size, and tinted.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.Common
{
    class Icon : UGUIElement
    {
        private readonly string iconName;
        private readonly string spriteName;
        private readonly Vector2 size;
        private readonly Color color;

        /// <summary>
        /// With this constructor size stays zero, so the sprite's native size is used, and the
        /// colour is white, so the sprite shows untinted.
        /// </summary>
        public Icon(string iconName, string spriteName)
        {
            this.iconName = iconName;
            this.spriteName = spriteName;
            this.color = Color.white;
        }

        /// <summary>
        /// A zero size, the default, falls back to the sprite's native size, just as the
        /// two-argument constructor does; for example size (32, 24) gives a 32 by 24 rect.
        /// </summary>
        public Icon(string iconName, string spriteName, Color color, Vector2 size = new Vector2())
        {
            this.iconName = iconName;
            this.spriteName = spriteName;
            this.size = size;
            this.color = color;
        }

        protected override IEnumerator checkMe()
        {
            if (Element == null)
                yield return CreateUI();
        }

        private IEnumerator CreateUI()
        {
            yield return null;

            GameObject iconGO = new GameObject(iconName);
            iconGO.transform.SetParent(Parent.Rect);

            RectTransform rect = iconGO.AddComponent<RectTransform>();
            Image img = iconGO.AddComponent<Image>();

            InitializeRect(rect);
            UGUILayoutOptions.MarkAsAutoLayoutElement(rect);

            img.sprite = ResMgr.Load<Sprite>(spriteName);
            // Zero acts as the "no size" marker, so an explicit Vector2.zero also means native
            // size.
            if (size == new Vector2())
            {
                img.SetNativeSize();
            }
            else
            {
                rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
                rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
            }

            img.color = color;
        }

        private static void InitializeRect(RectTransform rect)
        {
            // The 100 by 100 start size only lasts until CreateUI sets the native or requested
            // size.
            rect.sizeDelta = Vector2.one * 100;
            rect.rotation = Quaternion.identity;
            rect.localScale = Vector3.one;
            rect.anchorMax = rect.anchorMin = rect.pivot = Vector2.one * 0.5f;
        }
    }
}
