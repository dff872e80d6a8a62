/*
 * Builds a small tooltip panel under a UI rect and closes it on an outside click. Create lays out
 * three child rects (fill, frame and text) and sizes the panel to its wrapped text. It then adds a
 * Tips component with its own Canvas. Tips tracks whether the pointer is over it and destroys
 * itself when UserInputUtility.GetDown(0) reports a press while the pointer is elsewhere.
 * TipsContent opens a tooltip on pointer enter and closes it on exit.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace PeldaRel
{
    public class Tips : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        Text txtComponent;

        private void Init()
        {
            childCanvas = gameObject.AddComponent<Canvas>();
            childCanvas.overrideSorting = true;
            // A separate canvas with override sorting at order 999 draws the tooltip above UI that
            // uses lower sorting orders.
            childCanvas.sortingOrder = 999;
        }

        private void Update()
        {
            if (UserInputUtility.GetDown(0))
            {
                if (!pointerStay)
                {
                    Close();
                }
            }
        }

        bool pointerStay;
        public void Close()
        {
            Destroy(gameObject); // 删除当前游戏对象
        }

        Canvas childCanvas;
        public void OnPointerExit(PointerEventData eventData)
        {
            pointerStay = false;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            pointerStay = true;
        }

        public static Tips Create(RectTransform rect, string content, TextAnchor align = TextAnchor.LowerCenter)
        {
            return Create(rect, content, Vector2.zero, align);
        }

        public static Tips Create(RectTransform rect, string content, Vector2 offset, TextAnchor align = TextAnchor.LowerCenter)
        {
            // TextAnchor runs row by row from UpperLeft (0) to LowerRight (8). col % 3 gives the
            // column and col / 3 the row, mapped to x 0, 0.5 or 1 and y 1, 0.5 or 0. LowerCenter
            // is 7: aX = 1/2 = 0.5 and aY = 1 − 2/2 = 0.
            int col = (int)align;
            var aX = col % 3 / 2f;
            var aY = 1f - col / 3 / 2f;

            var TipsRect = createRect(rect, "tips");
            var TipsRect_Image = TipsRect.gameObject.RawComponent<Image>();
           TipsRect_Image.type = Image.Type.Sliced;
            TipsRect_Image.sprite = ResMgr.Load<Sprite>("rectangle_r4");
            var TipsRect_Background = createRect(TipsRect, "background");
            TipsRect_Background.SetAsAlignParentAnchor();
            var TipsRect_BackgroundImage = TipsRect_Background.gameObject.RawComponent<Image>();
            TipsRect_BackgroundImage.sprite = ResMgr.Load<Sprite>("rectangle_r4_frame");
            TipsRect_BackgroundImage.type = Image.Type.Sliced;
            var TipsRect_Text = createRect(TipsRect, "text");
            TipsRect_Text.SetAsAlignParentAnchor();
            // The text is inset 5 units on every side inside the panel.
            TipsRect_Text.offsetMin = Vector2.one * 5;
            TipsRect_Text.offsetMax = Vector2.one * -5;
            var text = TipsRect_Text.gameObject.AddComponent<Text>();
            text.SetAsDefaultValue();
            text.color = Color.white;
            text.fontSize = 12;
            var colors = ResMgr.GenericColors;
            // Pivot and anchors share one point, so the panel attaches to the matching edge or
            // corner of the parent rect.
            TipsRect.pivot = TipsRect.anchorMin = TipsRect.anchorMax = new Vector2(aX, aY);
            TipsRect.anchoredPosition = offset;
            TipsRect_Image.color = colors["下拉框区块填充颜色"];
            TipsRect_BackgroundImage.color = colors["背景1"];
            var component = TipsRect.gameObject.AddComponent<Tips>();
            component.txtComponent = text;
            text.text = content;
            var maxWidth = 320;
            text.horizontalOverflow = HorizontalWrapMode.Wrap;
            text.verticalOverflow = VerticalWrapMode.Overflow;

            // Unwrapped text width, capped at 320 so longer text wraps; the +12 covers the two
            // 5-unit insets with 2 to spare.
            var tempwidth = text.preferredWidth;
            tempwidth = Mathf.Min(tempwidth, maxWidth);
            TipsRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, tempwidth + 12);

            // Wrap is set before the height is read, so the height is measured against the
            // width fixed above. The +12 again covers the insets.
            text.horizontalOverflow = HorizontalWrapMode.Wrap;
            var height = text.preferredHeight + 12;
            TipsRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
            // Shifts the panel up by aY × height: a 40-unit tip anchored at an upper edge moves 40
            // up, a middle one 20, and a lower one not at all.
            TipsRect.anchoredPosition = offset + aY * height * Vector2.up;
            TipsRect_Image.raycastTarget = false;
            TipsRect_BackgroundImage.raycastTarget = false;
            text.raycastTarget = false;
            // Init runs last, so the Canvas is added only after layout is finished.
            component.Init();
            return component;
        }

        private static RectTransform createRect(Transform parent, string name)
        {
            var r_go = new GameObject(name);
            r_go.transform.name = name;
            r_go.transform.SetParent(parent);
            var r_r = r_go.AddComponent<RectTransform>();
            r_r.SetAsDefaultValue();
            return r_r;
        }
    }

    internal class TipsContent : RectMonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public string tips = "提示:信息";
        public TextAnchor Alignment = TextAnchor.LowerCenter;

        /// <summary>
        /// Holds the open tooltip; Unity's == treats a destroyed one as null, so a later enter
        /// creates a new tooltip.
        /// </summary>
        Tips tips_com;
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (tips_com == null)
            {
                tips_com = Tips.Create(Rect, tips, Alignment);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Exit closes the tooltip, but tips_com is not cleared here; the enter check relies on
            // the destroyed object comparing equal to null.
            if (tips_com != null)
            {
                tips_com.Close();
            }
        }
    }
}
