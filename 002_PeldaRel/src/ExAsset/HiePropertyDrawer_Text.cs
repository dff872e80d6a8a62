/*
 * Binds a string property to a UGUI InputField: every keystroke and the end of an edit both write
 * the text into the property's Value, and SetProperty shows the label and the current text.
 */
using ExAsset;
using UnityEngine;
using UnityEngine.UI;

namespace ExAsset
{
    public class HiePropertyDrawer_Text : CalraRio.PropertyDrawer<HieProperty_Text>
    {
        [SerializeField]
        InputField input;
        void Start()
        {
            this.input.textComponent.maskable = true;
            // Removes listeners added from script before adding TrySubmitValue; listeners set in
            // the Inspector are not removed by RemoveAllListeners.
            input.onEndEdit.RemoveAllListeners();
            input.onEndEdit.AddListener(TrySubmitValue);
            input.onValueChanged.AddListener(InputTextChanged);
        }

        void InputTextChanged(string newText)
        {
            reference.Value = newText;
        }

        public override void SetProperty(HieProperty_Text property)
        {
            reference = property;
            FieldText.text = reference.FieldName;
            // Once Start has run, assigning text raises onValueChanged, which writes the same text
            // back into the property.
            input.text = reference.Value;
        }

        void TrySubmitValue(string newText)
        {
            reference.Value = newText;
            Debug.LogWarning("TODO:创建Edit 的UndoRedo");
        }
    }
}
