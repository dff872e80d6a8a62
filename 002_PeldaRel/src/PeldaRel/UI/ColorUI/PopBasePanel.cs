/*
 * Hosts a popup panel with a title, a close button and a mask, and exposes content for callers to
 * fill. Pressing the mask or the close button raises onClose. The panel is placed either at a
 * given anchored position or beside a button, on the side with room inside the window. Placing it
 * either way before Start stops Start from applying its own default.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using PeldaRel.UI.Setting;

namespace PeldaRel.UI.ColorUI
{
    [Alias(prefabName = "EditorUI/ColorUI/Pnl/PopBasePanel")]
    public class PopBasePanel : Interactable
    {
        [SerializeField]
        private Mask mask;

        [SerializeField]
        private RectTransform panel;

        [SerializeField]
        private RectTransform head;

        [SerializeField]
        private Text title;

        [SerializeField]
        private string titleText;

        [SerializeField]
        private SettingIconButton closeButton;

        public RectTransform content;

        public System.Action onClose;

        private bool positioned;

        protected override void Start()
        {
            base.Start();
            mask.onClick = OnClose;

            closeButton.OnClick = OnClose;
            closeButton.isSelect = false;

            // Default offset, applied when the panel starts unless a position was already set.
            if (!positioned)
            {
                SetPosition(new Vector2(100, -100));
            }
        }

        protected override void OnEnable()
        {
            // Moving the panel to the last sibling draws it above the other children of its parent
            // when shown.
            transform.SetAsLastSibling();
        }

        protected override void OnDisable()
        {
            transform.SetSiblingIndex(1);
        }

        public void SetPosition(Vector2 position = default)
        {
            positioned = true;
            if (position == default)
            {
                panel.anchoredPosition = new Vector2(0, 0);
            }
            else
            {
                panel.anchoredPosition = position;
            }
        }

        public void SetPosition(Vector2 buttonPosition, Rect buttonRect, RectTransform windowRect)
        {
            Vector2 position = default;
            positioned = true;


            Vector2 local;
            // Converts the screen point into the window's space. Subtracting rect.min then
            // measures it from the window's bottom-left corner.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                windowRect, buttonPosition, null, out local);
            buttonPosition = local - windowRect.rect.min;

            // The sum combines 1 or 2 for the horizontal side with 4 or 8 for the vertical side,
            // so it is 5, 6, 9 or 10 before the cast.
            int quadrant = 0;
            // Example: window 800 wide, button at x 700 and 30 wide, panel 230 wide. 700 + 30 +
            // 230 = 960 > 800, so the panel can't fit to the right and 1 is added.
            if (buttonPosition.x + buttonRect.width + panel.rect.width > windowRect.rect.width)
            {
                // left
                quadrant++;
            }
            else
            {
                // right
                quadrant += 2;
            }

            // This test reduces to panel height > buttonPosition.y, meaning there isn't room below
            // the button. Example: window height 600, button y 300, panel 420 high gives 420 >
            // 300, so 4 is added.
            if (windowRect.rect.height - buttonPosition.y + panel.rect.height > windowRect.rect.height)
            {
                // top
                quadrant += 4;
            }
            else
            {
                // bottom
                quadrant += 8;
            }

            float x = 0;
            float y = 0;
            switch ((Quadrant)quadrant)
            {
                case Quadrant.LeftTop:
                    // With the example above and a 30-high button: x = 700 - 230 - 30 = 440 and y
                    // = 300 - 15 - 420 = -135. Min(0, y) keeps y at or below zero.
                    x = buttonPosition.x - panel.rect.width - buttonRect.width;
                    y = buttonPosition.y - buttonRect.height / 2 - panel.rect.height;
                    y = Mathf.Min(0, y);
                    break;
                case Quadrant.RightTop:
                    x = buttonPosition.x + buttonRect.width;
                    y = buttonPosition.y - buttonRect.height / 2 - panel.rect.height;
                    y = Mathf.Min(0, y);
                    break;
                case Quadrant.LeftBottom:
                    x = buttonPosition.x - panel.rect.width - buttonRect.width;
                    y = buttonPosition.y - windowRect.rect.height + buttonRect.height / 2;
                    break;
                case Quadrant.RightBottom:
                    x = buttonPosition.x + buttonRect.width;
                    y = buttonPosition.y - windowRect.rect.height + buttonRect.height / 2;
                    break;
            }

            position = new Vector2(x, y);
            panel.anchoredPosition = position;
        }

        public void SetTitle(string text)
        {
            this.titleText = text;
            title.text = titleText;
        }

        public void SetSize(Vector2 size)
        {
            panel.sizeDelta = size;
        }

        private void OnClose()
        {
            print("关闭");
            onClose?.Invoke();
        }
    }
}
