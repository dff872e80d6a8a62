/*
 * Implements one pooled menu row with a background, a name, an optional icon and a shortcut text.
 * InitPrefab builds those children once on a template, and the pool then hands out copies. Set
 * fills a row from a MenuLi, SetPosition places it, and a press sends the row's MenuLi to the
 * program. Prepare and Recycle are the pool hooks: one shows the row in its normal look, the other
 * hides it again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using QualaDex.Menu;
using System.Text;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI.EditorUI
{
    public class MenuItemUI : Interactable, IObjectPoolObject
    {
        [SerializeField]
        [HideInInspector]
        Text txtComponent, shortCutKey;
        [SerializeField]
        [HideInInspector]
        Image Icon, mainGraphic;
        /// <summary>
        /// The entry last passed to Set, sent on pointer down.
        /// </summary>
        private MenuLi menu;
        private Color hovered = new Color(0.21f, 0.21f, 0.22f);
        /// <summary>
        /// Fully transparent, so a resting row shows no background.
        /// </summary>
        private Color normal = new Color(0, 0, 0, 0);
        protected override void Start()
        {
            onGraphicStateChanged.AddListener(graphicStateChanged);
        }
        /// <summary>
        /// Normal and Disabled both end transparent, because c starts transparent; every other
        /// state uses the hover grey. A duration of 0 applies the color at once.
        /// </summary>
        private void graphicStateChanged(GraphicState state)
        {
            var c = new Color(0, 0, 0, 0);
            if (state == GraphicState.Normal)
            {
                c = normal;
            }
            else if (state != GraphicState.Disabled)
            {
                c = hovered;
            }
            mainGraphic?.CrossFadeColor(c, 0, true, true);
        }
        protected override void onPointerDown()
        {
            base.onPointerDown();
            // Sends the MenuLi this row was last filled with; a row that was never Set holds null
            // here.
            AM3D.program.Tell(menu);
        }
        public void OnInstantiate() { }

        public void Prepare()
        {
            gameObject.SetActive(true);
            // Resets the background so a reused row does not keep the hover color from its last
            // use.
            graphicStateChanged(GraphicState.Normal);
        }

        public void Recycle()
        {
            gameObject.SetActive(false);
        }
        internal void SetPosition(Vector2 caret, float height)
        {
            // The caret holds the offset with y counting downward, so negating it places the row,
            // e.g. caret (-10, 47) gives (10, -47) from the top-left anchor.
            Rect.anchoredPosition = -caret;
        }
        internal void Set(MenuLi menu)
        {
            this.menu = menu;
            // Also renames the GameObject, so rows carry their menu names in the hierarchy.
            name = menu.name;
            txtComponent.text = menu.name;
            var iconPath = menu.icon;
            // A blank or whitespace icon path hides the icon.
            if (!string.IsNullOrWhiteSpace(iconPath))
            {
                Icon.gameObject.SetActive(true);
                Icon.sprite = ResMgr.Load<Sprite>(iconPath);
                // Once a sprite loads, the icon is pinned to the left middle with fixed offsets
                // and then resized to the sprite's native size.
                if (Icon.sprite)
                {
                    var rect = Icon.GetComponent<RectTransform>();
                    rect.pivot = rect.anchorMax = rect.anchorMin = new Vector2(0, 0.5f);
                    rect.offsetMin = new Vector2(10, 8);
                    rect.offsetMax = new Vector2(-16, -8);
                    Icon.SetNativeSize();
                }
            }
            else
            {
                Icon.gameObject.SetActive(false);
            }
            // The shortcut text is shown only when GetCmdKeyDesc returns a non-empty string.
            var text = GetCmdKeyDesc(menu);
            if (!string.IsNullOrEmpty(text))
            {
                shortCutKey.gameObject.SetActive(true);
                shortCutKey.text = text;
            }
            else
            {
                shortCutKey.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Builds the shortcut label as modifiers followed by the trigger's enum name, e.g.
        /// CtrlShift gives "Ctrl + Shift + " and then the key. No trigger, or a trigger with no
        /// modifier, gives an empty string. ShiftAlt prints as "Alt + Shift + ", and an unlisted
        /// modifier value yields the key name alone.
        /// </summary>
        public static string GetCmdKeyDesc(MenuLi menu)
        {
            var text = new StringBuilder();
            var key = menu.Trigger;
            if (key == MenuKey.None)
            {
                return string.Empty;
            }
            switch (menu.AltKey)
            {
                case MenuCmdKey.None:
                    return string.Empty;
                case MenuCmdKey.Ctrl:
                    text.Append("Ctrl + ");
                    break;
                case MenuCmdKey.CtrlShift:
                    text.Append("Ctrl + Shift + ");
                    break;
                case MenuCmdKey.CtrlAlt:
                    text.Append("Ctrl + Alt + ");
                    break;
                case MenuCmdKey.CtrlShiftAlt:
                    text.Append("Ctrl + Shift + Alt + ");
                    break;
                case MenuCmdKey.Shift:
                    text.Append("Shift + ");
                    break;
                case MenuCmdKey.ShiftAlt:
                    text.Append("Alt + Shift + ");
                    break;
                case MenuCmdKey.Alt:
                    text.Append("Alt + ");
                    break;
                default:
                    break;
            }
            text.Append(key.ToString());
            return text.ToString();
        }

        /// <summary>
        /// 创建本体prefab
        /// </summary>
        internal static void InitPrefab(MenuItemUI prefab)
        {
            // The row's own Image is the raycast target for pointer events and becomes
            // mainGraphic, whose color graphicStateChanged fades. It is sliced so the rounded
            // sprite stretches with the row.
            var graphic = prefab.gameObject.AddComponent<Image>();
            graphic.sprite = ResMgr.Load<Sprite>("BackGround_Rect_6");
            graphic.type = Image.Type.Sliced;
            graphic.raycastTarget = true;
            graphic.color = Color.white;
            prefab.mainGraphic = graphic;
            {
                // The name text fills the row with a 10 px left inset and a 115 px right inset,
                // leaving room for the 110 px shortcut column.
                var textId = createBlank(prefab.transform).RawComponent<Text>();
                textId.SetAsDefaultValue();
                textId.alignment = TextAnchor.MiddleLeft;
                textId.color = Color.white;
                textId.raycastTarget = false;
                var rect = textId.rectTransform;
                rect.anchorMin = Vector2.zero;
                rect.anchorMax = Vector2.one;
                rect.offsetMin = Vector2.right * 10;
                rect.offsetMax = Vector2.left * 115;
                rect.name = "Menu Name";
                prefab.txtComponent = textId;
            }
            {
                var img = createBlank(prefab.transform).RawComponent<Image>();
                img.raycastTarget = false;
                var rect = img.rectTransform;
                // Starts as a 20×20 box; Set re-anchors it when a sprite loads.
                rect.anchorMax = rect.anchorMin = rect.pivot = Vector2.left;
                rect.sizeDelta = Vector2.one * 20;
                rect.anchoredPosition = Vector2.right * 5;
                rect.name = "Icon";
                prefab.Icon = img;
            }
            {
                // Shortcut column: anchored to the right edge with a right pivot, then given a 110
                // px width so it extends leftwards.
                var textExt = createBlank(prefab.transform).RawComponent<Text>();
                textExt.SetAsDefaultValue();
                textExt.raycastTarget = false;
                textExt.alignment = TextAnchor.MiddleLeft;
                textExt.color = Color.white;
                var rect = textExt.rectTransform;
                rect.anchorMin = Vector2.right;
                rect.anchorMax = Vector2.one;
                rect.pivot = new Vector2(1, 0.5f);
                rect.offsetMin = Vector2.zero;
                rect.offsetMax = Vector2.zero;
                rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 110);
                rect.name = "Short Cut";
                prefab.shortCutKey = textExt;
            }
        }
        private static RectTransform createBlank(Transform root)
        {
            var go = new GameObject("Rect Go");
            // SetParent keeps the world transform by default, so local scale and rotation are
            // reset afterwards to keep the child at unit scale.
            go.transform.SetParent(root);
            var rect = go.RawComponent<RectTransform>();
            rect.SetAsDefaultValue();
            rect.localScale = Vector3.one;
            rect.localRotation = Quaternion.identity;
            return rect;
        }
    }
}
