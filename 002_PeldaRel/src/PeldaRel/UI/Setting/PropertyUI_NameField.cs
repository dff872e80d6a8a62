/*
 * Edits a name property: each keystroke writes the field text to Property.Value, and
 * Property.SubmitName runs when editing ends. onSetProperty fills the field and keeps the starting
 * text in originName.
 */
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.Datas;
using PeldaRel.Properties;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Item/NameField")]
    public class PropertyUI_NameField : BaseItem<Property_NameField>
    {
        [SerializeField] private InputField nameField;
        string originName;
        protected override void Start()
        {
            base.Start();
            nameField.onValueChanged.AddListener(namefieldValueChanged);
            nameField.onEndEdit.AddListener(submitNewName);
        }
        protected override void onSetProperty()
        {
            base.onSetProperty();
            originName = nameField.text = Property.Value;
        }

        private void submitNewName(string arg0)
        {
            Property.SubmitName();
        }

        private void namefieldValueChanged(string newName)
        {
            // Writes on every change, so Property.Value holds unsubmitted text until SubmitName
            // runs.
            Property.Value = newName;
        }
    }
}
