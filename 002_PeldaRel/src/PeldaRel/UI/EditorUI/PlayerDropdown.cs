/*
 * Layout entry for a labelled dropdown. One frame after creation, it loads the dropdown UI, fills
 * in the option strings, hands over the option-changed callback and adds a tip when the tip is not
 * blank. Subclasses assign OnOptionStringChanged in their constructors, so the callback is already
 * set by the time it is copied here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityGUIFramework.Core;
using UnityEngine.UI;

namespace PeldaRel.UI.EditorUI
{
    public class PlayerDropdown : UGUILayout
    {
        private PlayerDropdownUI dropdownBlockUI;
        private List<string> dropdownOptions;
        private string tip;
        public Action<string> OnOptionStringChanged { get; set; }

        public PlayerDropdown(string name, List<string> dropdownOptions, params UGUILayoutOption[] options) : base(
            name, options)
        {
            this.dropdownOptions = dropdownOptions;
        }
        public PlayerDropdown(string name, List<string> dropdownOptions, string tip,params UGUILayoutOption[] options) : base(
            name, options)
        {
            this.dropdownOptions = dropdownOptions;
            this.tip = tip;
        }

        protected override IEnumerator CreateElements()
        {
            yield return null;
            Element = dropdownBlockUI = UIMgr.Load<PlayerDropdownUI>(Parent.Rect);
            dropdownBlockUI.SetOptions(dropdownOptions);
            // The delegate value is copied once. Reassigning the property after this point does
            // not change what the UI calls.
            dropdownBlockUI.OnOptionStringChanged = OnOptionStringChanged;
            if (!string.IsNullOrWhiteSpace(tip))
            {
                Element.gameObject.AddComponent<TipsContent>().tips = tip;
            }
            UpdateGUIOptions();
        }
    }
}
