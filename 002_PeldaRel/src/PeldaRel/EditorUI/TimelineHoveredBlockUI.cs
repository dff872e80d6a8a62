/*
 * Draws a hover frame over the clip UI under the pointer. trace binds the frame to a
 * TimelineClipUI and copies its world position and sizeDelta. Each Update keeps copying them while
 * that clip UI still reports onPointerHovering, and hides the frame as soon as it does not.
 * Passing null hides the frame at once, and the left and right caps show only when the traced clip
 * is resizable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using PeldaRel.Timelines;

namespace PeldaRel.EditorUI
{
    [Alias(prefabName = "GlobalUI/TimelineEditableCaret-Hover")]
    internal class TimelineHoveredBlockUI : Interactable
    {
        [SerializeField]
        private Graphic leftCap;
        [SerializeField]
        private Graphic rightCap;
        [SerializeField]
        private Graphic mainCap;

        private TimelineClip traceClip;
        private TimelineClipUI traceUI;
        private void Update()
        {
            if (traceUI != null && traceUI.GraphicState.HasFlag(GraphicState.onPointerHovering))
            {
                UpdateSchemedTrans();
            }
            else
                gameObject.SetActive(false);
        }

        private void UpdateSchemedTrans()
        {
            if (traceUI == null)
                return;
            transform.position = traceUI.transform.position;
            Rect.sizeDelta = traceUI.Rect.sizeDelta;
        }

        internal void trace(TimelineClipUI clipui)
        {
            traceClip = clipui?.clip;
            traceUI = clipui;
            bool EditAble = false;
            if (clipui == null)
            {
                gameObject.SetActive(false);
                return;
            }
            if (traceClip != null)
                EditAble = traceClip.ResizeAble;
            leftCap.enabled = EditAble;
            rightCap.enabled = EditAble;
            UpdateSchemedTrans();
            gameObject.SetActive(true);
        }
    }
}
