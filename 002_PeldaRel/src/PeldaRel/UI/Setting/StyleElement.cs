/*
 * A dropdown label that shows its serialized text on Start and, when clicked, passes the name of
 * the dropdown's current icon to onDownClick.
 */
using System;
using UnityEngine;

namespace PeldaRel.UI.Setting
{
    public class StyleElement : MonoBehaviour
    {
        [SerializeField]
        internal SettingIconTextDropDown dropdown;
        [SerializeField]
        internal  string text;

      
        public Action<string> onDownClick;

        private void Start()
        {
            dropdown.SetText(text);
            dropdown.onClick = OnDown;
        }

        /// <summary>
        /// This changes only the dropdown's display; the text field keeps its old value.
        /// </summary>
        internal void SetName(string name)
        {
            dropdown.SetText(name);      
        }

        private void OnDown()
        {
            onDownClick?.Invoke(dropdown.icon.name);
        }
    }
}
