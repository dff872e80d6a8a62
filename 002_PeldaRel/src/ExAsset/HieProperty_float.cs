/*
 * Defines a clamped float property and the InputField drawer that edits it. Typing stores each
 * parsable entry clamped to MinValue..MaxValue and raises OnValueChanged; ending an edit stores it
 * again and rewrites the text in fixed-point form. An emptied box is refilled from the stored
 * value on the next FixedUpdate.
 */
using ExAsset;
using UnityEngine;
using UnityEngine.UI;

namespace ExAsset
{
    public class HieProperty_float : Property<float>
    {
        public override string PropertyType => "float";
        /// <summary>
        /// The defaults span the whole float range, so clamping changes nothing unless limits are
        /// set.
        /// </summary>
        public float MaxValue { get; set; } = float.MaxValue;
        public float MinValue { get; set; } = float.MinValue;
    }

    [AddComponentMenu("DynamicProperty/float Property")]
    public class HiePropertyDrawer_float : CalraRio.PropertyDrawer<HieProperty_float>
    {
        public InputField input;
        void Start()
        {
            // Gives the drawer a placeholder property when SetProperty has not bound one before
            // Start.
            if (reference == null)
            {
                reference = new HieProperty_float();
            }
            input.contentType = InputField.ContentType.DecimalNumber;
            input.onValueChanged.AddListener(ValueChanged);
            input.onEndEdit.AddListener(Valuesubmit);
        }

        private void FixedUpdate()
        {
            // Runs on the physics step, so clearing the box restores the current value instead of
            // leaving it blank.
            if (string.IsNullOrEmpty(input.text))
            {
                UpdateValueText();
            }
        }

        private void Valuesubmit(string valueString)
        {
            if (float.TryParse(valueString, out float res))
            {
                Setfloat(res);
            }
        }

        private void ValueChanged(string valueString)
        {
            if (float.TryParse(valueString, out float res))
            {
                reference.Value = Mathf.Clamp(res, reference.MinValue, reference.MaxValue);
                reference.OnValueChanged?.Invoke();
            }
        }

        private void Setfloat(float res)
        {
            this.reference.Value = Mathf.Clamp(res, reference.MinValue, reference.MaxValue);
            this.reference.OnValueChanged?.Invoke();
            // Rewriting the text raises onValueChanged, so ValueChanged parses the formatted
            // string and stores it; e.g. 3.14159 is shown and stored as 3.14 where "F" gives two
            // decimals.
            UpdateValueText();
        }

        public override void SetProperty(HieProperty_float property)
        {
            floatBinder(property);
            UpdateValueText();
            // Also renames the GameObject to the field name.
            this.name = FieldText.text = reference.FieldName;
        }

        void UpdateValueText()
        {
            string v = this.reference.Value.ToString("F");
            this.input.text = v;
        }

        void floatBinder(HieProperty_float hitfloat)
        {
            reference = hitfloat;
        }
    }
}
