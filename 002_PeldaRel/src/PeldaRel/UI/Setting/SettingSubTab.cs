/*
 * Tab header drawn with one of four background images, one, left, center or right, chosen by
 * TabType. SetTabType shows the chosen image and makes it the one that idle, hover and select
 * colors go to. Pressing sets select locally and, through onPointerDown, reports the index to
 * onClick, while the owner deselects others with SetSelect. Update repaints the label and, while
 * selected, the background every frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Part/Tab/SettingSubTab")]
    public class SettingSubTab : Interactable
    {

        [SerializeField]
        private string text;
        [SerializeField]
        private bool select;
        [SerializeField]
        private Text label;
        [SerializeField]
        private Image one;
        [SerializeField]
        private Image left;
        [SerializeField]
        private Image center;
        [SerializeField]
        private Image right;
        [SerializeField]
        private Color bgNoneColor;
        [SerializeField]
        private Color bgHoverColor;
        [SerializeField]
        private Color bgSelectColor;
        [SerializeField]
        private Color textNoneColor;
        [SerializeField]
        private Color textSelectColor;
        private TabType tabType;

        public Action<int> onClick;

        private Image cuttentBackground;
        /// <summary>
        /// Stays -1 until SetIndex is called, and onClick reports it as it stands.
        /// </summary>
        private int index = -1;
        protected override void Start()
        {
            // All four backgrounds start idle, so whichever SetTabType picks begins with the idle
            // color.
            one.color = left.color = center.color = right.color = bgNoneColor;
            onGraphicStateChanged.AddListener(DrawState);
        }

        private void Update()
        {
            if (select)
            {
                // While selected, the select color is reapplied each frame, overriding the hover
                // and idle colors set by DrawState.
                if (cuttentBackground)
                {
                    cuttentBackground.color = bgSelectColor;
                }
                label.color = textSelectColor;
            }
            else
            {
                label.color = textNoneColor;
            }
        }

        protected override void onPointerDown()
        {
            onClick?.Invoke(index);
        }
        public void SetTabType(TabType type)
        {
            tabType = type;
            // All four images are hidden first, so at most one is active; an unmatched type leaves
            // all hidden and the previous background reference in place.
            one.gameObject.SetActive(false);
            left.gameObject.SetActive(false);
            center.gameObject.SetActive(false);
            right.gameObject.SetActive(false);
            switch (tabType)
            {
                case TabType.one:
                    one.gameObject.SetActive(true);
                    cuttentBackground = one;
                    break;
                case TabType.left:
                    left.gameObject.SetActive(true);
                    cuttentBackground = left;
                    break;
                case TabType.center:
                    center.gameObject.SetActive(true);
                    cuttentBackground = center;
                    break;
                case TabType.right:
                    right.gameObject.SetActive(true);
                    cuttentBackground = right;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// SetTabType has to run before pointer states arrive, since these colors go to the
        /// background it picked.
        /// </summary>
        private void DrawState(GraphicState state)
        {
            switch (state)
            {
                case GraphicState.none:
                    cuttentBackground.color = bgNoneColor;
                    break;
                case GraphicState.hover:
                    cuttentBackground.color = bgHoverColor;
                    break;
                case GraphicState.press:
                    select = true;
                    break;
                default:
                    break;
            }
        }
        public void SetSelect(bool value)
        {
            this.select = value;
            if (!select)
            {
                // Deselecting resets the background at once, because Update only repaints it while
                // selected.
                cuttentBackground.color = bgNoneColor;
            }
        }
        public void SetLabel(string text)
        {
            this.text = name = text;
            label.text = text;
        }
        public void SetIndex(int index)
        {
            this.index = index;
        }
    }
}
