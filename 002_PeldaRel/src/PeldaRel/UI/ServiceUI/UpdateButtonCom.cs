using System;
using QualaDex.Serializable;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI.ServiceUI
{
    [Alias(prefabName = "ServiceUI/Button")]
    class UpdateButtonCom : UnityGUIFramework.Core.UIElement
    {
        [SerializeField] private RectTransform rect;
        [SerializeField] private Image image;
        [SerializeField] private Image rectBox;
        [SerializeField] private Button button;
        [SerializeField] private Text text;

        private Action onClick;
        internal void Initialize(string name, Color color, bool isHideRectBox, Action onClick,string text,string textStyle)
        {
            rect.gameObject.name = name;
            image.color = color;
            // The flag goes straight into SetActive, so rectBox is shown when isHideRectBox is
            // true and hidden when it is false.
            rectBox.gameObject.SetActive(isHideRectBox);

            this.text.text = text;
            
            // An empty textStyle leaves the label's current styling alone; only a non-empty value
            // looks up a UGUITextPreset by that key and applies it to the label.
            if (textStyle != "")
            {
                AM3D.program.App.Setting.Get<UGUITextPreset>(new string[] { textStyle }).ApplyTo(this.text);
            }
            this.onClick = onClick;
            // The listener is taken off first, so a button initialized again still calls onClick
            // once per click.
            button.onClick.RemoveListener(OnClick);
            button.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
           // Invokes the delegate stored by the most recent Initialize call.
           onClick();
        }

        internal void SetInteractable(bool flag)
        {
            button.interactable = flag;
        }

        internal void SetText(float progress)
        {
            // Progress is taken as a fraction and the percentage is truncated, not rounded: 0.999
            // shows 99% and 1.0 shows 100%.
            text.text = $"正在更新{(int)(progress * 100)}%";
        }
    }
}
