/*
 * Provides the playhead line for the timeline. TimelineMarker is the layout wrapper that creates a
 * TimelineMarkerUI in CreateElements, and UpdateMarker moves that line horizontally once it
 * exists.
 */
using JetBrains.Annotations;
using System.Collections;
using UnityEngine;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel.EditorUI
{
    internal class TimelineMarkerUI : Interactable
    {
        /// <summary>
        /// Sets up a 12 by 1024 tiled image hanging from the parent's top-left corner. It is
        /// pivoted at its top centre, so x marks the middle of the line. raycastTarget is off, so
        /// the line takes no pointer events from what lies under it.
        /// </summary>
        internal void init()
        {
            var img = base.gameObject.AddComponent<UnityEngine.UI.Image>();
            img.sprite = ResMgr.Load<Sprite>("Timeline_marker");
            img.type = UnityEngine.UI.Image.Type.Tiled;
            img.raycastTarget = false;
            Rect.anchorMin = Rect.anchorMax = Vector2.up;
            Rect.pivot = new Vector2(0.5f, 1);
            Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 12);
            Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 1024);
            Rect.anchoredPosition = new Vector2(0, 0) * Vector2.right;
        }
        /// <summary>
        /// Vector2 multiplication is component-wise, so multiplying by Vector2.right zeroes y and
        /// keeps only the horizontal pixel offset px.
        /// </summary>
        public void UpdateLocation(float px)
        {
            Rect.anchoredPosition = new Vector2(px, 0) * Vector2.right;
        }
    }
    public class TimelineMarker : UGUILayout
    {
        private TimelineMarkerUI markUI;
        public TimelineMarker()
        {
        }
        protected override IEnumerator CreateElements()
        {
            Element = markUI = CreateBlankInstance<TimelineMarkerUI>();
            UpdateGUIOptions();
            markUI.init();
            yield return null;
        }

        /// <summary>
        /// Calls made before CreateElements has created the line are ignored.
        /// </summary>
        internal void UpdateMarker(float px)
        {
            if (markUI != null)
                markUI.UpdateLocation(px);
        }
    }
}
