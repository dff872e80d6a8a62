/*
 * While this element is both hovered and pressed, each frame walks the shared UI canvas's children
 * from the last sibling, which draws on top, down to the first. It closes the first visible
 * GlobalPopupPanel it finds and stops, so each frame dismisses only the frontmost open panel.
 */
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static PeldaRel.UI.GlobalCanvas;

namespace PeldaRel.UI {
    internal class CanvasPanelMgr : Interactable {

        Canvas canvas;
        /// <summary>
        /// The canvas is cached here, so Update depends on Start having run first.
        /// </summary>
        protected override void Start() {
            this.canvas = GlobalCanvas.Singleton.uiCanvas.Canvas;
        }
        void Update() {
            if (this.isHovered) {
                if (this.isPressed) {

                    for (int i = this.canvas.transform.childCount - 1; i >= 0; i--) {
                        var t = canvas.transform.GetChild(i);
                        var panel = t.GetComponent<GlobalPopupPanel>();
                        if (panel && panel.IsVisible) {
                            panel.Close();
                            return;
                        }
                    }
                }
            }
        }
    }
}
