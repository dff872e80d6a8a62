/*
 * Component on an image element's host that keeps the UnityEngine.UI.Image handed over by
 * Image.InitComponent and forwards native-size and image-type calls to it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace UnityGUIFramework.Essential
{
    public class ImageUI : UIElement
    {
        UnityEngine.UI.Image imgComponent;

        internal void SetNativeSize()
        {
            imgComponent?.SetNativeSize();
        }

        internal void SetImageMode(UnityEngine.UI.Image.Type type)
        {
            imgComponent.type = type;
        }

        internal void SetImageComponent(UnityEngine.UI.Image imageComponent)
        {
            imgComponent = imageComponent;
        }
    }

}
