/*
 * Icon button that, when selectable, toggles between two icons on each press. DrawState colours
 * the background and icon for None and Hover. On press it flips the selection if isSelect is set
 * and then raises OnClick, and both happen only while the button is clickable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI.Setting {
    public class SettingIconChangeButton : SettingIconButton
    {
        [SerializeField]
        protected Image unIcon;

        protected override void DrawState(GraphicState state) {
            switch (state) {
                case (GraphicState.None):
                    Backgroud.color = BgNoneColor;
                    Icon.color = IconNoneColor;
                    break;
                case (GraphicState.Hover):
                    Backgroud.color = BgHoverColor;
                    Icon.color = IconHoverColor;
                    break;
				case (GraphicState.press):
                    if (clickable) {
						if (isSelect) {
							selected = !selected;

							unIcon.gameObject.SetActive(!selected);
							Icon.gameObject.SetActive(selected);
						}
                        OnClick?.Invoke();
                    }
					break;
			}
        }

        /// <summary>
        /// Recolours the icon every frame while the button is not clickable.
        /// </summary>
        protected override void Update() {
            if (!clickable)
                Icon.color = IconUnclickableColor;
        }
        public override void SetSelected(bool value) {
            selected = value;
            // Icon visibility changes only when the button is clickable and isSelect is set;
            // otherwise the value is just stored.
            if (clickable&&isSelect) {
                unIcon.gameObject.SetActive(!selected);
                Icon.gameObject.SetActive(selected);
            }
        }
    }
}
