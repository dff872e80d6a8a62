/*
 * Wraps a Unity UI Image in the framework's element model. The constructor stores a sprite key and
 * a name. CreateElements builds a host RectTransform, attaches an ImageUI and a
 * UnityEngine.UI.Image, and hands that Image to the ImageUI. Colour changes go straight to the
 * stored Image, while native size and image type go through the ImageUI; each of these does
 * nothing before the element exists.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGUIFramework.Core;
namespace UnityGUIFramework.Essential
{
    public class Image : UGUIEssential
    {
        private string img;

        private UnityEngine.UI.Image imageComponent;

        public Rect TargetRect
        {
            get
            {
                if (Element)
                {
                    return Element.Rect.GetRectOffset();
                }
                // With no element yet, an empty Rect is returned, and the setter ignores the
                // value.
                return default(Rect);
            }
            set
            {
                if (Element)
                {
                    Element.Rect.SetRectOffset(value);
                }
            }
        }

        public Image(string imageUrl, string name = "Image", params UGUILayoutOption[] opts)
            : base(name, opts)
        {
            img = imageUrl;
        }

        protected override IEnumerator CreateElements()
        {
            RectTransform rt = CreateHoster();
            Element = rt.gameObject.AddComponent<ImageUI>();
            InitComponent();
            Element.name = name;
            yield return null;
        }

        private void InitComponent()
        {
            imageComponent = Element.gameObject.AddComponent<UnityEngine.UI.Image>();
            // Raycasts are off, so the image does not intercept pointer events meant for elements
            // under it.
            imageComponent.raycastTarget = false;
            imageComponent.maskable = true;
            imageComponent.color = Color.white;
            // An empty or null key leaves the sprite unset, as happens for the Toggle's check
            // image.
            if (!string.IsNullOrEmpty(img))
            {
                imageComponent.sprite = UguiManager.GetAsset<Sprite>(img);
            }

            (Element as ImageUI).SetImageComponent(imageComponent);
        }

        public void SetNativeSize()
        {
            (Element as ImageUI)?.SetNativeSize();
        }

        public void SetColor(Color color)
        {
            if (imageComponent)
            {
                imageComponent.color = color;
            }
        }

        public void SetImageMode(UnityEngine.UI.Image.Type type)
        {
            (Element as ImageUI)?.SetImageMode(type);
        }
    }
}
