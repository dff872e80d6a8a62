/*
 * A popup element that hides itself when a mouse button goes down anywhere except on the popup.
 * Update polls buttons 0 and 1 every frame. SetVisible and OnInstantiate are virtual hooks for
 * subclasses. MarkASTopMost lifts the popup above other UI by giving it its own Canvas,
 * GraphicRaycaster and CanvasGroup. It adds these components each time it is called, so call it
 * once per object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PeldaRel.UI.Common
{
    /// <summary>
    /// 在父元素三角的弹出式UI元素
    /// </summary>
    public class PopupBlockUI : UnityGUIFramework.Essential.Interactable
    {
        protected Canvas canvas;
        protected GraphicRaycaster rayCaster;
        protected CanvasGroup canvasGroup;
        protected virtual void Update()
        {
            if (UserInputUtility.GetDown(0) || UserInputUtility.GetDown(1))
            {
                // A Pressed state means the click landed on this element, so only clicks elsewhere
                // hide it.
                if (!GraphicState.HasFlag(UnityGUIFramework.Essential.GraphicState.Pressed))
                {
                    SetVisible(false);
                }
            }
        }
        public virtual void SetVisible(bool visible)
        {
            gameObject.SetActive(visible);
        }
        public virtual void OnInstantiate()
        {
            
        }
        public void MarkASTopMost()
        {
            canvas = gameObject.AddComponent<Canvas>();
            rayCaster = gameObject.AddComponent<GraphicRaycaster>();
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
            canvas.overridePixelPerfect = true;
            canvas.pixelPerfect = true;
            canvas.overrideSorting = true;
            canvas.sortingLayerID = 0;
            // With overrideSorting on, order 30000 draws this canvas above sibling canvases that
            // have lower orders.
            canvas.sortingOrder = 30000;
            canvas.additionalShaderChannels = AdditionalCanvasShaderChannels.None;
            rayCaster.ignoreReversedGraphics = true;
            rayCaster.blockingObjects = GraphicRaycaster.BlockingObjects.None;

            canvasGroup.alpha = 1;
            canvasGroup.interactable = true;
            // Blocking raycasts stops clicks on the popup from reaching UI underneath it.
            canvasGroup.blocksRaycasts = true;
            canvasGroup.ignoreParentGroups = false;
        }
    }
}
