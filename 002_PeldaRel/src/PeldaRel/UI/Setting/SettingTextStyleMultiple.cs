/*
 * Three toggle buttons for bold, italics and underline, with their states mirrored in public
 * flags. Start copies the serialized flags onto the buttons and points all three clicks at
 * RefreshData. RefreshData reads the button states back into the flags and reports them through
 * onRefresh. The Set methods update a flag and its button through SetSelected and do not invoke
 * onRefresh themselves.
 */
using System;
using UnityEngine;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/SettingTextStyleMultiple")]
    public class SettingTextStyleMultiple : MonoBehaviour
    {
        [SerializeField] private SettingIconButton Bold;

        [SerializeField] private SettingIconButton Italics;

        [SerializeField] private SettingIconButton Underline;

        [SerializeField] public bool isBold;

        [SerializeField] public bool isItalics;

        [SerializeField] public bool isUnderline;

        //设置当前选项变动
        public Action<bool, bool, bool> onRefresh;

        protected void Start()
        {
            Bold.selected = isBold;
            Italics.selected = isItalics;
            Underline.selected = isUnderline;

            // One shared handler means a click on any button reports all three states at once, in
            // the order bold, italics, underline.
            Bold.OnClick = Italics.OnClick = Underline.OnClick = RefreshData;
        }

        private void RefreshData()
        {
            isBold = Bold.selected;
            isItalics = Italics.selected;
            isUnderline = Underline.selected;

            // The values passed on are the button states, which match the flags just assigned.
            onRefresh?.Invoke(Bold.selected, Italics.selected, Underline.selected);
        }


        public void SetBold(bool value)
        {
            isBold = value;
            Bold.SetSelected(value);
        }

        public void SetItalics(bool value)
        {
            isItalics = value;
            Italics.SetSelected(value);
        }

        public void SetUnderline(bool value)
        {
            isUnderline = value;
            Underline.SetSelected(value);
        }

        public void SetStyle(bool bold, bool italics, bool underline)
        {
            isBold = bold;
            Bold.SetSelected(bold);

            isItalics = italics;
            Italics.SetSelected(isItalics);

            isUnderline = underline;
            Underline.SetSelected(isUnderline);
        }
    }
}
