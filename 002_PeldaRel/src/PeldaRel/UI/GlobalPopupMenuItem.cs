/*
 * One pooled row of the popup menu. SetItem binds the label, the icon and the action, and greys
 * the row out when it cannot be used. A click runs the bound action, then closes the global popup
 * menu. Prepare and Recycle switch the object on and off for the pool. SetPosition places the row
 * at the caret and moves the caret past it.
 */
using QualaDex;
using System;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;
using Button = UnityEngine.UI.Button;

namespace PeldaRel.UI {
    public class GlobalPopupMenuItem : RectMonoBehaviour, IObjectPoolObject {

        protected override void Start() {
            if (!this.btn) {
                this.btn = this.GetComponent<Button>();
            }
            // Clearing first leaves exactly two handlers, in this order: the bound action, then
            // the close. The action is read when the click happens, so later SetItem calls take
            // effect without rewiring.
            this.btn.onClick.RemoveAllListeners();
            this.btn.onClick.AddListener(() => {
                this.onclick?.Invoke();
            });
            this.btn.onClick.AddListener(this.NotifyPopupClose);
        }
        private void NotifyPopupClose() {
            GlobalCanvas.Singleton.PopupMenu.Close();
        }
        public void SetItem(popupmenudata data) {
            this.onclick = data.action;
            // A null sprite converts to false, so the icon is hidden when the data has none.
            this.logoImg.gameObject.SetActive(data.sprite);
            this.logoImg.sprite = data.sprite;
            this.txtField.text = data.txt;
            this.txtField.supportRichText = true;
            var cloredTextAlpha = this.txtField.color;
            // A missing action is treated like a disabled entry. The button stops responding and
            // the text drops to 0.65 alpha.
            if(data.disabled || data.action == null) {
                this.btn.interactable = false;
                cloredTextAlpha.a = 0.65f;
                //改变文本的透明度，
            } else {
                this.btn.interactable = true;
                cloredTextAlpha.a = 1;
            }
            this.txtField.color = cloredTextAlpha;
        }

        public void Prepare() {
            this.gameObject.SetActive(true);
        }

        public void Recycle() {
            this.gameObject.SetActive(false);
        }

        internal void SetPosition(ref Vector2 caret) {
            this.Rect.anchoredPosition = caret;
            // Advances the caret by this row's height, so a 24-high row moves it from -8 to -32.
            caret += this.Rect.rect.height * Vector2.down;
        }

        public void OnInstantiate() {
        }

        internal void setOrigin(Button btn, Image icon,Text txtComponent) {
            this.btn = btn;
            this.logoImg = icon;
            this.txtField = txtComponent;
        }

        /// <summary>
        /// These fields are serialized so the references set by setOrigin can be carried into
        /// copies of the template. They are hidden from the inspector.
        /// </summary>
        [SerializeField,HideInInspector]
        private Image logoImg;
        [SerializeField, HideInInspector]
        private Text txtField;
        [SerializeField, HideInInspector]
        private Button btn;
        private Action onclick;
    }
}
