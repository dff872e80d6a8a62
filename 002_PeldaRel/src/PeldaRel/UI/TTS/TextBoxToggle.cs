/*
 * A horizontal segmented selector: a background box of the given size holds a colored selection
 * block and a row of equal-width Toggle items, one per ToggleData entry. Clicking an item reports
 * its name to the callback, records its index, slides the block to the item over 0.125 seconds and
 * recolors each item. After the UI is built, AfterCheckUI selects index 0 and places the block at
 * the first slot. SetToggle reuses the existing items, adding more when needed and disabling
 * extras, so the item count can change without rebuilding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGUIFramework.Animation;
using UnityGUIFramework.Core;
using Strong = H5.Strong;

namespace PeldaRel.UI.TTS
{
    public class TextBoxToggle : UGUILayout
    {
        public TextBoxToggle(string name, ToggleData[] arr, Vector2 size, Color bgColor, Color selectColor, Action<string> callback)
        {
            this.name = name;
            this.callback = callback;
            this.size = size;
            this.bgColor = bgColor;
            this.selectColor = selectColor;
            AddGUI(UGUILayoutOptions.Size((int)size.x, (int)size.y), UGUILayoutOptions.Background(bgColor), UGUILayoutOptions.AutoLayoutElement());
            // Each item's width is the box width less 2, for the 1-unit padding on each side,
            // split evenly; e.g. a 302-wide box with 3 entries gives (302-2)/3 = 100 for each item
            // and for the block.
            AddSelectBlock((int)((size.x - 2) / arr.Length));
            AddToggle(arr);
        }

        public void SetToggle(ToggleData[] arr)
        {
            // Only the missing items are created; the existing ones are kept and renamed in the
            // loop below.
            if (arr.Length > children.Count)
                for (var a = children.Count; a < arr.Length; a++)
                {
                    var size = new Vector2((int)((this.size.x - 2) / arr.Length), (int)(this.size.y - 2));
                    var toggle = new Toggle(arr[a].name, size, OnSelectItem);
                    toggle.name = arr[a].name;
                    content.AddElements(toggle);
                    children.Add(toggle);
                }

            foreach (var toggle in children)
            {
                // Items beyond the new count are disabled rather than removed, so a later, longer
                // array can reuse them.
                if (children.IndexOf(toggle) >= arr.Length)
                {
                    toggle.Element.enabled = false;
                    continue;
                }
                toggle.Element.enabled = true;
                toggle.Rect.sizeDelta = new Vector2((this.size.x - 2) / arr.Length, toggle.Rect.sizeDelta.y);
                toggle.SetName(arr[children.IndexOf(toggle)].name);
            }

            // The selection block takes the new item width so it still covers exactly one item.
            selectBlock.Rect.sizeDelta = new Vector2((size.x - 2) / arr.Length, selectBlock.Rect.sizeDelta.y);
        }

        private void AddToggle(ToggleData[] arr)
        {
            content = new UGUILayout("content", UGUILayoutOptions.Padding(1), UGUILayoutOptions.AutoLayoutHorizon());
            children = new List<Toggle>();
            for (var a = 0; a < arr.Length; a++)
            {
                // Items are 2 less than the box height, matching the 1-unit padding of the content
                // layout.
                var size = new Vector2((int)((this.size.x - 2) / arr.Length), (int)(this.size.y - 2));
                var toggle = new Toggle(arr[a].name, size, OnSelectItem);
                toggle.name = arr[a].name;
                content.AddElements(toggle);
                children.Add(toggle);
            }

            AddElements(content);
        }

        /// <summary>
        /// Setting the index only recolors the items; the selection block moves only on clicks and
        /// in AfterCheckUI.
        /// </summary>
        public int SelectIndex
        {
            get => selectIndex;
            set
            {
                selectIndex = value;
                DrawSelectItem();
            }
        }

        private void OnSelectItem(string name)
        {
            // The callback runs before the index changes, so SelectIndex still holds the previous
            // selection while it executes.
            callback.Invoke(name);
            foreach (var toggle in children)
                if (toggle.name == name)
                {
                    selectIndex = children.IndexOf(toggle);
                    DrawSelectBlock(toggle.Element.Rect.anchoredPosition);
                }

            DrawSelectItem();
        }

        private void DrawSelectItem()
        {
            foreach (var toggle in children) toggle.SetToggleActive(children.IndexOf(toggle) == SelectIndex);
        }

        private void DrawSelectBlock(Vector2 position = default)
        {
            // Offsets the target by (+1, -1) to sit inside the 1-unit padding; the default
            // position gives (1, -1), the first slot.
            position = new Vector2(position.x + 1, position.y - 1);
            // Tweens the block's anchoredPosition from where it is now to the target, and keeps
            // the task in slideAnim.
            slideAnim = UIAnim.tween(selectBlock.Rect, selectBlock.Rect.anchoredPosition, position, Strong.MemberInfo((RectTransform line) => line.anchoredPosition), 0.125f, "tween...");
        }

        private void AddSelectBlock(int width)
        {
            selectBlock = new UGUILayout("block", UGUILayoutOptions.Background(selectColor), UGUILayoutOptions.Size(width, (int)size.y - 2));
            AddElements(selectBlock);
        }

        protected override IEnumerator AfterCheckUI()
        {
            // Waits one frame, then selects the first item and moves the block to the first slot.
            yield return null;
            SelectIndex = 0;
            DrawSelectBlock();
        }

        protected override IEnumerator checkMe()
        {
            // Runs once: it builds a bare RectTransform object with a UILayout, parents it under
            // the parent element when there is one, then applies the size, background and
            // auto-layout options stored by the constructor.
            yield return new WaitForEndOfFrame();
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

        private UGUILayoutOption[] customOptions;

        private void AddGUI(params UGUILayoutOption[] opts)
        {
            customOptions = opts;
        }

        private Vector2 size;
        private Action<string> callback;
        private Color bgColor;
        private Color selectColor;
        private UGUILayout content;
        private int selectIndex;
        private List<Toggle> children;
        private UGUILayout selectBlock;

        private AnimateTask slideAnim;
    }
}
