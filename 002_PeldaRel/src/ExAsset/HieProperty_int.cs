/*
 * Defines an integer property limited to 0..65535 by default and the InputField drawer that edits
 * it. Every parsable change is clamped, stored, announced through OnValueChanged and written back
 * to the box, so out-of-range input is corrected as it is typed; ApplyChanges steps the value by a
 * delta along the same path.
 */
using ExAsset;
using UnityEngine;
using UnityEngine.UI;

namespace ExAsset
{
    public class HieProperty_int : Property<int>
    {
        public int MinValue { get; set; } = 0;
        public override string PropertyType => "int";
        public int MaxValue { get; set; } = ushort.MaxValue;
    }

    [AddComponentMenu("DynamicProperty/Int Property")]
    public class HiePropertyDrawer_int : CalraRio.PropertyDrawer<HieProperty_int>
    {
        public InputField input;
        void Start()
        {
            if (reference == null)
            {
                reference = new HieProperty_int();
            }
            input.contentType = InputField.ContentType.IntegerNumber;
            input.onValueChanged.AddListener(ValueChanged);
        }
        void ValueChanged(string arg0)
        {
            // Reads input.text instead of arg0; both hold the new text.
            if (int.TryParse(this.input.text, out int res))
            {
                SetInt(res);
            }
        }
        void SetInt(int res)
        {
            this.reference.Value = Mathf.Clamp(res, reference.MinValue, reference.MaxValue);
            reference.OnValueChanged?.Invoke();
            // E.g. typing 70000 stores 65535 and shows "65535"; typing -5 stores 0.
            this.input.text = this.reference.Value.ToString();
        }
        public override void SetProperty(HieProperty_int property)
        {
            IntBinder(property);
            this.input.text = this.reference.Value.ToString();
            FieldText.text = reference.FieldName;
        }

        void IntBinder(HieProperty_int hitint)
        {
            this.reference = hitint;
        }

        public void ApplyChanges(int addiction)
        {
            // The clamp also bounds steps: 65535 plus 1 stays 65535.
            SetInt(reference.Value + addiction);
        }
    }
}
