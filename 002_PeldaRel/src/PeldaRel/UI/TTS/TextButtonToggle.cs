/*
 * A wrapping grid of TextButtons that works as a single-choice selector. The constructor builds a
 * content grid and one button per string, then stores the size options. Clicking a button reports
 * its label and makes it the selected index, and each button is recolored through SetColor.
 * SetTypes reuses the buttons, creating and starting extra ones or hiding surplus ones, then sizes
 * the container to the rows needed and calls DolayoutFun, which must first be set through
 * AddDoloyoutFun. It also sets a flag so AfterCheckUI repeats the layout once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.TTS
{
    public class TextButtonToggle : UGUILayout
    {
        public TextButtonToggle(string name, string[] arr, Vector2 size, Vector2 itemSize, Action<string> callback, TextButtonToggleColors colors = null, int spacing = 5)
        {
            this.name = name;
            this.arr = arr;
            this.size = size;
            this.itemSize = itemSize;
            this.colors = colors == null ? new TextButtonToggleColors() : colors;
            this.callback = callback;
            this.spacing = spacing;

            CreateContent();
            DrawArrToList(arr);
            AddGUI(UGUILayoutOptions.Size((int)size.x, (int)size.y), UGUILayoutOptions.AutoLayoutElement());
        }

        /// <summary>
        /// Set by SetTypes and cleared in AfterCheckUI, which runs Dolayout again once when it
        /// finds the flag set.
        /// </summary>
        protected bool isDolayout = false;

        public void CreateContent()
        {
            // Grid rows are itemSize.y tall with a fixed 5-unit gap, the same 5 used by the size
            // properties below.
            content = new UGUILayout("content", UGUILayoutOptions.Size((int)size.x, (int)size.y), UGUILayoutOptions.AutoLayoutGrid(itemSize.y, 5, false, default(AutoLayoutAlign)), UGUILayoutOptions.AutoLayoutElement());
            AddElements(content);
        }

        public void SetTypes(string[] arr)
        {
            if (arr.Length > children.Count)
                for (var a = children.Count; a < arr.Length; a++)
                {
                    // New buttons get two colors: normal, plus one shared by hover and pressed.
                    var btn = new TextButton(arr[a], new Color[] { colors.btnBgColor, colors.btnBgOverColor }, OnClick);
                    btn.AddGUI(UGUILayoutOptions.Size((int)itemSize.x, (int)itemSize.y));
                    content.AddElements(btn);
                    children.Add(btn);
                    // Buttons added here start building at once through their CheckUI coroutine.
                    CoroutineProcessor.Begin(btn.CheckUI(), "0");
                }

            foreach (var btn in children)
            {
                // Surplus buttons are disabled and their objects hidden, so ChildrenCount no
                // longer counts them when rows are computed.
                if (children.IndexOf(btn) >= arr.Length)
                {
                    btn.Element.enabled = false;
                    btn.Rect.gameObject.SetActive(false);
                }
                else if (children.IndexOf(btn) >= 0 && children.IndexOf(btn) < arr.Length)
                {
                    if (btn.Element) btn.Element.enabled = true;
                    if (btn.Rect && btn.Rect.gameObject) btn.Rect.gameObject.SetActive(true);
                    // Relabeling also renames the button, and OnClick reports that name to the
                    // callback; DrawSize then fits the width to the new text.
                    btn.SetText(arr[children.IndexOf(btn)]);
                    btn.DrawSize();
                }
            }

            isDolayout = true;
            Dolayout();
        }

        public void DrawArrToList(string[] arr)
        {
            children = new List<TextButton>();
            for (var a = 0; a < arr.Length; a++)
            {
                var btn = new TextButton(arr[a], new Color[] { colors.btnBgColor, colors.btnBgOverColor }, OnClick);
                btn.AddGUI(UGUILayoutOptions.Size((int)itemSize.x, (int)itemSize.y));
                children.Add(btn);
                content.AddElements(btn);
            }
        }

        /// <summary>
        /// Counts only buttons whose block exists and is enabled, so unbuilt or hidden buttons add
        /// no rows.
        /// </summary>
        private int ChildrenCount
        {
            get
            {
                var a = 0;
                foreach (var btn in children)
                    if (btn.Element && btn.Element.enabled)
                        a++;
                return a;
            }
        }

        private int MaxYNumber
        {
            // Ceiling division; e.g. 7 buttons at 3 per row give 7/3 = 2, plus 1 for the
            // remainder, which makes 3 rows.
            get { return ChildrenCount / MaxXNumber + (ChildrenCount % MaxXNumber == 0 ? 0 : 1); }
        }

        private int MaxXNumber
        {
            // Counts how many items fit in one row with 5-unit gaps; one gap is added to the width
            // because the last item has none after it. E.g. width 320 and items 100 wide give
            // 325/105 = 3.
            get { return (int)((size.x + 5f) / (itemSize.x + 5f)); }
        }

        private float ContentWidth
        {
            // Row width including the gaps; e.g. 3 items of 100 give 300 + 5*2 = 310.
            get { return itemSize.x * MaxXNumber + 5 * (MaxXNumber - 1); }
        }

        private float ContentHeight
        {
            // Total height of the rows and the gaps between them; e.g. 3 rows of 30 give 90 + 10 =
            // 100.
            get { return itemSize.y * MaxYNumber + 5 * (MaxYNumber - 1); }
        }

        public void Dolayout()
        {
            //匹配高度
            Rect.sizeDelta = new Vector2(Rect.sizeDelta.x, ContentHeight);
            // The content grid takes the container's width and the same computed height.
            content.Rect.sizeDelta = new Vector2(Rect.sizeDelta.x, ContentHeight);

            // Invoked with no null check, so AddDoloyoutFun must have been called before any
            // layout.
            DolayoutFun.Invoke();
        }

        public Action DolayoutFun;

        public void AddDoloyoutFun(Action action)
        {
            // Replaces any earlier action rather than adding to it.
            DolayoutFun = action;
        }

        private void OnClick(TextButton btn)
        {
            // The callback runs before SelectIndex changes, so during the callback the old
            // selection is still current.
            callback.Invoke(btn.name);
            SelectIndex = children.IndexOf(btn);
        }

        protected override IEnumerator checkMe()
        {
            yield return null;
            // Runs once: it builds a bare RectTransform object with a UILayout under the parent
            // element, if there is one, then applies the stored size options.
            if (Element == null)
            {
                var go = new GameObject(this.name).AddComponent<RectTransform>();
                var parentTransform = Parent?.Element?.transform;
                if (parentTransform) go.SetParent(parentTransform);
                Element = go.gameObject.AddComponent<UILayout>();
                if (customOptions != null)
                    foreach (UGUILayoutOption option in customOptions)
                        option.Apply(this);
            }
        }

        protected override IEnumerator AfterCheckUI()
        {
            yield return null;
            // After one frame, selects the first button and repeats a layout that SetTypes asked
            // for.
            SelectIndex = 0;
            if (isDolayout)
            {
                isDolayout = false;
                Dolayout();
            }
        }

        private UGUILayoutOption[] customOptions;

        private string[] arr;
        private List<TextButton> children;
        private Vector2 size;
        private Vector2 itemSize;
        private Action<string> callback;
        private TextButtonToggleColors colors;
        private UGUILayout content;
        private int spacing;

        private void DrawSelectItem()
        {
            foreach (var btn in children)
            {
                // The selected button uses the select color for all three states; the others use
                // the hover color for both hover and pressed.
                if (children.IndexOf(btn) == SelectIndex)
                {
                    btn.SetColor(colors.selectBgColor, colors.selectBgColor, colors.selectBgColor, colors.selectTextColor);
                }
                else
                {
                    btn.SetColor(colors.btnBgColor, colors.btnBgOverColor, colors.btnBgOverColor, colors.btnTextColor);
                }
            }
        }

        private void AddGUI(params UGUILayoutOption[] opts)
        {
            customOptions = opts;
        }

        private int selectIndex;

        public int SelectIndex
        {
            get => selectIndex;
            set
            {
                selectIndex = value;
                DrawSelectItem();
            }
        }
    }
}
