/*
 * Binds a string property to a UGUI Dropdown whose entries come from the property's Options array.
 * SetProperty fills the list and silently selects the stored text, a user pick writes the chosen
 * text back as the value, and the caption is then rebuilt from Options and the current index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using CalraRio;
using ExAsset;

namespace ExAsset
{
    public class HiePropertyDrawer_Dropdown : PropertyDrawer<HieProperty_Dropdown>
    {
        [SerializeField]private Dropdown dropdown;
        void Start()
        {
            dropdown.onValueChanged.AddListener(TrySubmitoptions);
        }
        void TrySubmitoptions(int optionIndex)
        {
            // The value stored is the option text, not its index, so SetProperty finds it again
            // with IndexOf.
            reference.Value = dropdown.options[optionIndex].text;
            TryUpdateCaptionsString();
        }
        public override void SetProperty(HieProperty_Dropdown property)
        {
            reference = property;
            FieldText.text = reference.FieldName;
            dropdown.ClearOptions();
            if (reference.Options != null)
            {
                dropdown.AddOptions(new List<string>(reference.Options));
                // IndexOf gives -1 when the stored text is not among the options, and the index is
                // then not set here.
                int storedIndex = System.Array.IndexOf(reference.Options, reference.Value);
                // SetValueWithoutNotify skips onValueChanged, so loading does not write the value
                // back through TrySubmitoptions.
                if (storedIndex >= 0)
                    dropdown.SetValueWithoutNotify(storedIndex);
            }
            TryUpdateCaptionsString();
        }

        void TryUpdateCaptionsString()
        {
            // Falls back to the fixed placeholder caption when there are no options or the index
            // is past the end, e.g. index 3 with 2 options.
            if (reference.Options == null || reference.Options.Length == 0)
            {
                dropdown.captionText.text = "默认选项";
                return;
            }
            if (dropdown.value >= reference.Options.Length)
            {
                dropdown.captionText.text = "默认选项";
                return;
            }
            dropdown.captionText.text = reference.Options[dropdown.value];

        }
    }
}
