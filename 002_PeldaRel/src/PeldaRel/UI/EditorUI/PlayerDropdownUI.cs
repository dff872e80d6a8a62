/*
 * Wraps a UI Dropdown so that a selection reports the option's text, not its index, through
 * OnOptionStringChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EditorUI
{
    [Alias(prefabName = "EditorUI/SceneViewUI/PlayerDropdown")]
    internal class PlayerDropdownUI : UIElement
    {
        public Action<string> OnOptionStringChanged;
        [SerializeField]
        private Dropdown dropdown;
        protected override void Start()
        {
            dropdown.onValueChanged.AddListener(OnValueChanged);
        }

        public void SetOptions(List<string> options)
        {
            // Clearing before adding makes SetOptions replace the list instead of appending to it.
            dropdown.ClearOptions();
            dropdown.AddOptions(options);
        }

        private void OnValueChanged(int call)
        {
            // The index is turned into the visible option text, and the callback runs through
            // Program.SafeRun with a failure message.
            Program.SafeRun<string>(OnOptionStringChanged, dropdown.options[call].text, "回调失败");
        }
    }
}
