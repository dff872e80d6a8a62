/*
 * List entry with a scrolling label, an icon and a background that switches between idle and hover
 * colors. Start shows the serialized label, and pointer down raises onClick. SetIcon replaces the
 * icon either by sprite name through Builtin.Load or by Sprite, falling back to a fixed default
 * sprite when none is given or found.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;
using static PeldaRel.ResMgr;

namespace PeldaRel.UI.Setting
{
    public class SettingIconTextDropDown : Interactable
    {

        [SerializeField]
        private string label;
        [SerializeField]
        private Color bgNoneColor;
        [SerializeField]
        private Color bgHoverColor;


        [SerializeField]
        private ScrollTextBlock text;
        [SerializeField]
        internal Image icon;
        [SerializeField]
        private Image background;

        public Action onClick;
        protected override void Start()
        {
            onGraphicStateChanged.AddListener(DrawState);
            SetText(label);
        }
        private void DrawState(GraphicState state)
        {
            switch (state)
            {
                case GraphicState.none:
                    background.color = bgNoneColor;
                    break;
                case GraphicState.hover:
                    background.color = bgHoverColor;
                    break;
                default:
                    break;
            }
        }

        protected override void onPointerDown()
        {
            onClick?.Invoke();
        }
        public void SetText(string label)
        {
            text.Text = label;
        }

        /// <summary>
        /// The icon GameObject is renamed after the sprite actually shown, so after a failed load
        /// it carries the fallback name rather than the requested one.
        /// </summary>
        public void SetIcon(string sprite)
        {
            var texture = Builtin.Load<Sprite>(sprite);
            icon.name = sprite;
            if (texture == null)
            {
                texture = Builtin.Load<Sprite>("_t_sp_dialog_role_dialog_def");
                icon.name = "_t_sp_dialog_role_dialog_def";
            }
            icon.sprite = texture;
            // Sizes the icon to the sprite's own rect, so icons keep their source pixel size
            // rather than a layout size.
            icon.rectTransform.sizeDelta = icon.sprite.rect.size;
        }

        public void SetIconUrl(string url)
        {

        }

        public void SetIcon(Sprite sprite)
        {
            if (sprite == null)
            {
                sprite = Builtin.Load<Sprite>("_t_sp_dialog_role_dialog_def");
            }
            icon.sprite = sprite;
            icon.rectTransform.sizeDelta = icon.sprite.rect.size;
        }
    }
}
