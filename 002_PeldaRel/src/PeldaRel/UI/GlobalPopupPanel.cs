/*
 * A closable popup panel. Close calls OnClosePanel when a handler is set, and otherwise just
 * deactivates the object. A panel counts as visible while it is active in the hierarchy.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PeldaRel.UI {
    internal class GlobalPopupPanel : UIBehaviour {
        public Action OnClosePanel;
        public bool IsVisible => this.gameObject.activeInHierarchy;
        public void Close() {
            if (OnClosePanel != null) {
                OnClosePanel();
            } else {
                this.gameObject.SetActive(false);
            }
        }
    }
}
