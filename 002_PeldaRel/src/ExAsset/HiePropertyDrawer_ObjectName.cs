/*
 * Renames a scene object through a text field, writing the property only when editing ends, not on
 * every keystroke.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ExAsset
{
    public class HiePropertyDrawer_ObjectName : CalraRio.PropertyDrawer<HieProperty_ObjectTitle>
    {
        [SerializeField] InputField objectNameField;

        void Start()
        {
            objectNameField.onEndEdit.AddListener(nameFieldEndEdit);
        }

        void nameFieldEndEdit(string newName)
        {
            reference.Value = newName;
        }

        public override void SetProperty(HieProperty_ObjectTitle property)
        {
            reference = property;
            // Filling the field here does not write the property, because only onEndEdit is
            // listened to.
            objectNameField.text = property.Value;
        }
    }
}
