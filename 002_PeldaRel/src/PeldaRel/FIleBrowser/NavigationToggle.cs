/*
 * Builds side-panel navigation toggles that act as a single-selection group, each opening a folder
 * when selected. NavigationToggle is a layout entry that, one frame after being checked, creates
 * its NavigationToggleUI under the parent rect. That UI registers with the NavigationToggleGroup
 * on its parent, which turns the other members off when one turns on. A click goes through
 * ChangeToggleStatus to onValueChanged, whose listeners update the group and invoke the folder
 * callback, and the style is recomputed from the on and hover flags.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using QualaDex.Events;
using UnityGUIFramework.Core;
using System.Collections;
using System;
using System.Collections.Generic;

namespace PeldaRel.FIleBrowser
{
    internal class NavigationToggle : UGUILayout
    {
        internal NavigationToggleUI toggleUI;
        string icon;
        string text;
        Action<string> callback;
        string folderPath;
        bool defaultValue;

        public NavigationToggle(string name, string icon, string text, Action<string> callback, string folderPath, bool defaultValue = false)
        {
            this.name = name;
            this.icon = icon;
            this.text = text;
            this.callback = callback;
            this.folderPath = folderPath;
            this.defaultValue = defaultValue;
        }

        /// <summary>
        /// Waits one frame before creating the element and creates it only once; the stored
        /// constructor arguments are passed on to Initialize.
        /// </summary>
        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                Element = toggleUI = UIMgr.Load<NavigationToggleUI>(Parent.Rect);
                Element.name = name;
                Element.MarkAsAutoLayoutElement();
                toggleUI.Initialize(icon, text, callback, folderPath, defaultValue);
            }
        }
    }

    [Alias(prefabName = "FileBrowser/NavigationToggle")]
    internal class NavigationToggleUI : UIElement, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] Image background;
        [SerializeField] Image icon;
        [SerializeField] Text text;
        public UnityEvent<bool> onValueChanged = new UnityBoolEvent();

        Action<string> callback;
        // 当 Toggle 位于 Toggle Group 中时持有的引用
        NavigationToggleGroup toggleGroup;

        string folderPath;
        bool isOn;
        bool isHover;
        Color normalColor;
        Color selectedColor;
        Color textNormalColor;
        Color textSelectedColor;

        public void Initialize(string icon, string text, Action<string> callback, string folderPath, bool defaultValue)
        {
            this.folderPath = folderPath;
            // Add Toggle to TogGroup
            toggleGroup = base.transform.parent.RawComponent<NavigationToggleGroup>();
            toggleGroup.Add(this);
            this.icon.sprite = ResMgr.Load<Sprite>(icon);
            this.icon.SetNativeSize();
            this.text.text = text;
            this.callback = callback;
            onValueChanged.AddListener(OnChangedDirectory);

            var colorProfile = ResMgr.Load<QualaDex.Serializable.ColorProfile>("Settings/FileBrowserColors");
            normalColor = colorProfile["切换按键普通颜色"];
            selectedColor = colorProfile["切换按键选中颜色"];
            textNormalColor = colorProfile["切换按键文本普通颜色"];
            textSelectedColor = colorProfile["切换按键文本选中颜色"];

            UpdateToggleStyle();
        }

        /// <summary>
        /// Only a switch to on opens the folder; turning off does nothing here.
        /// </summary>
        void OnChangedDirectory(bool arg)
        {
            if (arg)
            {
                callback?.Invoke(folderPath);
            }
        }

        public void OnPointerEnter(PointerEventData pointerEventData)
        {
            isHover = true;
            UpdateToggleStyle();
        }
        public void OnPointerExit(PointerEventData pointerEventData)
        {
            isHover = false; UpdateToggleStyle();
        }
        /// <summary>
        /// A click only turns a toggle on. Clicking a toggle that is already on changes nothing,
        /// because ChangeToggleStatus returns early.
        /// </summary>
        public void OnPointerClick(PointerEventData pointerEventData)
        {
            ChangeToggleStatus(true);
        }

        public void ChangeToggleStatus(bool isOn)
        {
            // The early return stops repeated events and ends the loop when the group sets the
            // newly selected toggle to true again.
            if (this.isOn == isOn) { return; }

            this.isOn = isOn;
            onValueChanged?.Invoke(isOn);
            UpdateToggleStyle();
        }

        /// <summary>
        /// An off toggle under the pointer gets the selected background but keeps normal icon and
        /// text colours.
        /// </summary>
        void UpdateToggleStyle()
        {
            if (isOn)
            {
                background.color = selectedColor;
                icon.color = textSelectedColor;
                text.color = textSelectedColor;
            }
            else
            {
                background.color = isHover ? selectedColor : normalColor;
                icon.color = textNormalColor;
                text.color = textNormalColor;
            }
        }
    }

    internal class NavigationToggleGroup : MonoBehaviour
    {
        List<NavigationToggleUI> toggleGroup = new List<NavigationToggleUI>();
        /// <summary>
        /// Every Add turns on the first registered toggle. After the first call it is already on,
        /// so later adds change nothing unless it has since been turned off.
        /// </summary>
        public void Add(NavigationToggleUI toggleUI)
        {
            toggleGroup.Add(toggleUI);
            // This listener is registered before the toggle's own folder listener, so the other
            // toggles are turned off before the folder callback runs.
            toggleUI.onValueChanged.AddListener((isOn) => { if (isOn) { ChangeToggleGroupState(toggleUI); } });
            toggleGroup[0].ChangeToggleStatus(true);
        }

        /// <summary>
        /// Sets each member on exactly when it is the given toggle; e.g. clicking B while A is on
        /// turns A off and leaves B on.
        /// </summary>
        void ChangeToggleGroupState(NavigationToggleUI toggleUI)
        {
            foreach (var toggle in toggleGroup)
            {
                toggle?.ChangeToggleStatus(toggle == toggleUI);
            }
        }
    }
}
