/*
 * Text-only tab header whose label color follows a selected flag, repainted every frame in Update.
 * Pressing it marks it selected and reports its index through onClick, and deselecting is left to
 * the owner through SetSelect. SetLabel also resizes the element to fit the text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Part/Tab/SettingSubChange")]
    public class SettingSubChange : Interactable
    {
        [SerializeField]
        private string text;
        [SerializeField]
        private Text label;

        [SerializeField]
        private Color textNoneColor;
        [SerializeField]
        private Color textSelectColor;
        public float Width
        {
            get
            {
                return label.preferredWidth;
            }
        }

        [SerializeField]
        private bool m_Selected;

        /// <summary>
        /// Stays 0 until SetIndex is called.
        /// </summary>
        private int index;

        public bool selected
        {
            get
            {
                return m_Selected;
            }
            set
            {
                m_Selected = value;
            }
        }
        public Action<int> onClick;
        protected override void Start()
        {
            onGraphicStateChanged.AddListener(DrawState);
        }

        private void Update()
        {
            if (selected)
            {
                label.color = textSelectColor;
            }
            else
            {
                label.color = textNoneColor;
            }
        }
        public void SetSelect(bool value)
        {
            this.selected = value;
        }
        public void SetIndex(int index)
        {
            this.index = index;
        }
        public void SetLabel(string text)
        {
            // The same string becomes the label, the stored text and the GameObject name; the
            // width then follows the label's preferred width while the height is kept.
            label.text = this.text = name = text;
            Rect.sizeDelta = new Vector2(Width, Rect.sizeDelta.y);
        }
        private void DrawState(GraphicState state)
        {
            switch (state)
            {
                case GraphicState.press:
                    // Other headers are not cleared here; the owner handling onClick has to
                    // deselect them.
                    selected = true;
                    onClick?.Invoke(index);
                    break;
                default:
                    break;
            }
        }
    }
}
