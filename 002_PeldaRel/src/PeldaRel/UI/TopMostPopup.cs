/*
 * Makes a UI element a popup drawn above other UI by giving it its own Canvas, GraphicRaycaster
 * and CanvasGroup in Init.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI
{
    public class TopMostPopup : UIElement
    {

        protected Canvas canvas;
        protected GraphicRaycaster rayCaster;
        protected CanvasGroup canvasGroup;   

        public virtual void Init()
        {
            canvas = gameObject.AddComponent<Canvas>();
            rayCaster = gameObject.AddComponent<GraphicRaycaster>();
            canvasGroup = gameObject.AddComponent<CanvasGroup>();

            canvas.overridePixelPerfect = false;
            // overrideSorting with order 30000 draws this canvas above canvases with lower orders,
            // regardless of its parent's order.
            canvas.overrideSorting = true;
            canvas.sortingLayerID = 0;
            canvas.sortingOrder = 30000;
            canvas.additionalShaderChannels = AdditionalCanvasShaderChannels.None;

            rayCaster.ignoreReversedGraphics = true;
            // Its own raycaster lets the nested canvas receive clicks. With BlockingObjects.None,
            // no 2D or 3D object blocks them.
            rayCaster.blockingObjects = GraphicRaycaster.BlockingObjects.None;

            canvasGroup.alpha = 1;
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
            canvasGroup.ignoreParentGroups = false;

        }

    }
}
