/*
 * Shows a list of colours as ColorButton items placed in a wrapping grid inside rect, and forwards
 * a clicked colour through onColorChanged. SetColors and AddColor both hide every existing button,
 * change the list, and then redraw. Redrawing reuses pooled buttons by index and loads new ones
 * only when the list is longer than the pool. AddColor moves a colour to the front and keeps at
 * most 20 entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.ColorUI
{
    [Alias(prefabName = "EditorUI/ColorUI/Element/RecommendColor")]
    public class TitleColorsSelector : MonoBehaviour
    {
        [SerializeField] private string title = "推荐颜色";
        [SerializeField] private Text text;
        [SerializeField] private List<Color> colors;
        [SerializeField] RectTransform rect;
        /// <summary>
        /// A pool of buttons where index i shows colors[i]. Buttons beyond the current list's count
        /// stay inactive after ClearItems.
        /// </summary>
        List<ColorButton> items;
        public Action<Color> onColorChanged;

        private void Start()
        {
            if (items == null)
            {
                items = new List<ColorButton>();
                // Any colours set in the inspector are dropped at Start, unless a call has set colours already.
                colors = new List<Color>();
            }
            text.text = title;
        }

        private void DrawItems()
        {
            for (int i = 0; i < colors.Count; i++)
            {

                ColorButton item;
                if (items.Count <= i)
                {
                    item = UIMgr.Load<ColorButton>(rect);
                    items.Add(item);
                }
                else
                {
                    item = items[i];
                    item.gameObject.SetActive(true);
                }
                item.SetColor(colors[i]);
                // Buttons sit 20 units apart and wrap to a new row at the rect's width. With a
                // width of 100, i = 7 gives x = 140 % 100 = 40 and y = -(int)(1.4) * 20 = -20,
                // which is the second row.
                item.Rect.anchoredPosition = new Vector2(i * 20 % rect.rect.width, -((int)(i * 20 / rect.rect.width) * 20));
                // Set on every draw, so reused buttons also route clicks to SelectColor.
                item.onClick = SelectColor;
            }
        }
        private void ClearItems()
        {
            // Covers a call that arrives before Start has created the pool.
            if (items == null) items = new List<ColorButton>();

            foreach (var x in items)
            {
                x.gameObject.SetActive(false);
            }
        }

        public void SetColors(List<Color> colors)
        {
            // Hides every button first, so buttons past the new list's count stay hidden after
            // DrawItems.
            ClearItems();
            // The caller's list is stored as is, and AddColor later changes that same list.
            this.colors = colors;
            DrawItems();
        }

        public List<Color> GetColors()
        {
            return colors;
        }

        private void SelectColor(Color color)
        {
            onColorChanged?.Invoke(color);
        }

        public void AddColor(Color color)
        {
            ClearItems();
            for (int i = 0; i < colors.Count; i++)
            {
                if (colors[i] == color)
                {
                    colors.RemoveAt(i);
                }
            }
            // The newest colour goes to index 0, so it is drawn first.
            colors.Insert(0, color);
            if (colors.Count > 20)
            {
                // Keeps the first 20 entries. For example, with 21 entries this removes 1,
                // starting at index 20.
                colors.RemoveRange(20, colors.Count - 20);
            }
            DrawItems();
        }
    }
}
