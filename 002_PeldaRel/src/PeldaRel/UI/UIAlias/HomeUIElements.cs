/*
 * Home screen and window-frame widgets. HomeNaviToggleBlock registers with the HomeNaviToggle on
 * its parent, takes its colours from app settings and repaints the icon, label and background
 * whenever its on or hover state changes. HomeUITitleFunction shows an icon and a label, sizes
 * itself around them and passes its stored callback name to App.Invoke when clicked.
 * UGUIControlBox forwards its four window buttons to public Action fields and, on each frame,
 * switches which of the windowed and maximise buttons is visible.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using QualaDex.Events;

namespace PeldaRel.UI.UIAlias
{
    [Alias(prefabName = "HomeUI/HomeNaviToggleBlock")]
    public class HomeNaviToggleBlock : UnityGUIFramework.Core.UIElement, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
    {
        [SerializeField]
        Image icon;

        [SerializeField]
        Text label;

        [SerializeField]
        Graphic backgroundImage;

        bool isON;
        bool isHovered;

        public bool IsOn => this.isON;

        Color activedColor = Color.white;
        Color deactiveColor = Color.gray;

        HomeNaviToggle group;

        /// <summary>
        /// Both stay transparent black unless the colour profile is found.
        /// </summary>
        Color toggleHovered;
        Color toggleActived;
        protected override void Start()
        {
            // Needs a HomeNaviToggle on the parent transform. The preset and the colour profile
            // are optional, with white and gray kept as fallbacks, and the last call paints the
            // starting state.
            group = transform.parent.RawComponent<HomeNaviToggle>();
            group.Add(this);

            var preset = AM3D.program.App.Setting.Get<QualaDex.Serializable.UGUITextPreset>("HomeNaviTextStyle");
            if (preset != null)
            {
                preset.ApplyTo(label);

                this.activedColor = preset.color;
            }

            var color = AM3D.program.App.Setting.Get<QualaDex.Serializable.ColorProfile>();
            if (color != null)
            {
                this.deactiveColor = color["HomeNavDeactivedText"];
                this.toggleHovered = color["ToogleHoverColor"];
                this.toggleActived = color["主窗体背景色1"];
            }

            onGraphicStateChanged();
        }

        internal void SetArgs(string icon, string label)
        {
            // The sprite name is a fixed prefix plus icon, so "home" loads
            // "homeui-nav-toggle-home". A failed load keeps the current sprite, and the label is
            // still set.
            var spr = ResMgr.Load<Sprite>("homeui-nav-toggle-" + icon);
            if (spr)
            {
                this.icon.sprite = spr;
                this.icon.SetNativeSize();
            }

            this.label.text = label;
        }

        public UnityEvent<bool> onValueChanged = new UnityBoolEvent();

        void onGraphicStateChanged()
        {
            // When on, the icon and label use the active colour over the active background. When
            // off, they use the deactive colour, and the background shows the hover colour only
            // while hovered and is fully transparent otherwise.
            if (this.isON)
            {
                this.icon.color = this.activedColor;
                this.label.color = this.activedColor;
                this.backgroundImage.color = this.toggleActived;
            }
            else
            {
                this.icon.color = this.deactiveColor;
                this.label.color = this.deactiveColor;
                this.backgroundImage.color = isHovered ? this.toggleHovered : new Color(0,0,0,0);
            }
        }

        public void SetToggleActive(bool value)
        {
            // The early return means repeated calls with the same value neither repaint nor raise
            // onValueChanged. Pointer down only switches the block on; switching it off needs an
            // outside call with false.
            if (this.isON == value) return;

            this.isON = value;
            this.onGraphicStateChanged();
            this.onValueChanged?.Invoke(value);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            this.SetToggleActive(true);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            this.isHovered = true;
            this.onGraphicStateChanged();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            this.isHovered = false;
            this.onGraphicStateChanged();
        }

    }

    [Alias(prefabName = "HomeUi/TitleFunction", resourceType = QualaDex.Core.ResourceRole.IMR)]
    public class HomeUITitleFunction : UnityGUIFramework.Core.UIElement
    {
        [SerializeField]
        Image icon;

        [SerializeField]
        Text label;

        [SerializeField]
        Button btn;

        string callback;

        protected override void Start()
        {
            this.btn.onClick.AddListener(this.buttonClicked);
        }

        void buttonClicked()
        {
            // A click before UpdateView has run passes a null callback name.
            AM3D.program.App.Invoke(this.callback);
        }

        internal void UpdateView(string label, string iconName, string callback)
        {
            // A null iconName is passed as an empty name. The width is 10 + icon width + 5 + label
            // preferred width + 10, so a 16 px icon and a 40 px label give 81 px at a fixed height
            // of 28 px.
            Sprite spr = ResMgr.Load<Sprite>(iconName ?? "");
            this.icon.sprite = spr;
            this.icon.SetNativeSize();

            this.label.text = label;

            this.callback = callback;

            var rect = this.icon.rectTransform;
            var width = 0f;
            width += 10;
            width += rect.rect.width;
            width += 5;
            width += this.label.preferredWidth;
            width += 10;
            var height = 28;
            this.Rect.sizeDelta = new Vector2(width, height);

            // The icon is pinned by its left-middle pivot, 10 px in from the left edge.
            rect.pivot = new Vector2(0, 0.5f);
            rect.anchoredPosition = new Vector2(10, 0);

            rect = this.label.rectTransform;
            rect.offsetMax = Vector2.one;
            rect.offsetMin = Vector2.zero;

            rect.pivot = Vector2.zero;
            // The label starts 10 px plus the sprite width from the left and ends 10 px from the
            // right; a sprite that fails to load counts as zero width here.
            rect.offsetMin = new Vector2(10 + (spr != null ? spr.rect.width : 0f), 0);
            rect.offsetMax = new Vector2(-10, 0);
        }
    }

    [Alias(prefabName = "GlobalUI/ControlBox", resourceType = QualaDex.Core.ResourceRole.IMR)]
    class UGUIControlBox : UnityGUIFramework.Core.UIElement
    {
        [SerializeField]
        Button minisize;

        [SerializeField]
        Button windowed;

        [SerializeField]
        Button maxsized;

        [SerializeField]
        Button close;

        /// <summary>
        /// 窗口最小化事件
        /// </summary>
        public Action Minimal;

        /// <summary>
        /// 窗口普通尺寸事件
        /// </summary>
        public Action Windowed;

        /// <summary>
        /// 窗口最大化事件
        /// </summary>
        public Action Maxsize;

        /// <summary>
        /// 窗口退出
        /// </summary>
        public Action Close;

        protected override void Start()
        {
            this.minisize.onClick.AddListener(this.tryMinisized);
            this.windowed.onClick.AddListener(this.tryWindowed);
            this.maxsized.onClick.AddListener(this.tryMaxsized);
            this.close.onClick.AddListener(this.tryClose);

            var layout = this.GetComponent<HorizontalLayoutGroup>();
        }

        void Update()
        {
            bool fullsreen = AM3D.program.WmdMgr.isFullScreen;

            // The windowed button is visible only in full screen and the maximise button only
            // outside it. Comparing first avoids calling SetActive on every frame.
            if (this.windowed.gameObject.activeInHierarchy != fullsreen)
            {
                this.windowed.gameObject.SetActive(fullsreen);
            }

            if (this.maxsized.gameObject.activeInHierarchy == fullsreen)
            {
                this.maxsized.gameObject.SetActive(!fullsreen);
            }
        }

        void invokeEvent(Action action)
        {
            // Any exception is swallowed, including the one raised when the action field was never
            // assigned, so such a click does nothing.
            try
            {
                action.Invoke();
            }
            catch { }
        }

        void tryWindowed()
        {
            this.invokeEvent(this.Windowed);
        }

        void tryMaxsized()
        {
            this.invokeEvent(this.Maxsize);
        }

        void tryClose()
        {
            this.invokeEvent(this.Close);
        }

        void tryMinisized()
        {
            this.invokeEvent(this.Minimal);
        }


    }
}
