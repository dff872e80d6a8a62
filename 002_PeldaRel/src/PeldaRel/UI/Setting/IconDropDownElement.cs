/*
 * Labelled icon dropdown: on Start the serialized text is pushed into the dropdown, and SetIcon
 * swaps the icon and then runs the inherited RefreshData hook.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using PeldaRel.UI.ColorUI;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/StyleSetting")]
    public class IconDropDownElement : BaseElement
    {
        [SerializeField]
        private string text;
        [SerializeField]
        private SettingIconTextDropDown drop;

        protected override void Start()
        {
            drop.SetText(text);
            drop.onClick = OnPopPanel;
        }


        private void OnPopPanel()
        {

        }

        /// <summary>
        /// The text is stored as well so that a call made before Start is not overwritten when
        /// Start re-applies the field.
        /// </summary>
        public void SetText(string text)
        {
            this.text = text;
            drop.SetText(text);
        }
        public void SetIcon(string sprite)
        {
            drop.SetIcon(sprite);
            RefreshData();
        }

    }
}
