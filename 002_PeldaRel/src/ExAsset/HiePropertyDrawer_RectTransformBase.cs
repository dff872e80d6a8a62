/*
 * Edits a RectTransform property through two vector fields for anchored position and size, a
 * number field and a slider for Z rotation, and two reset buttons. Each edit writes straight to
 * the RectTransform and then raises the property's OnValueChanged. The slider and the number field
 * mirror each other: whichever one changes sets the rotation, then the other is refreshed from the
 * angle read back and wrapped into the signed range. SetProperty must run before any control is
 * used, since every handler reads reference.Value.
 */
using ExAsset;
using UnityEngine;
using UnityEngine.UI;

namespace ExAsset
{
    public class HiePropertyDrawer_RectTransformBase : CalraRio.PropertyDrawer<HieProperty_RectTransform>
    {
        [SerializeField]
        private HiePropertyVector2Field anchorPositionField;
        [SerializeField]
        private HiePropertyVector2Field sizeDeltaField;
        [SerializeField] private HiePropertyDrawer_NumberField field;
        [SerializeField]
        private Slider slider;
        [SerializeField]
        Button resetAnchorPosition, resetSize;

        void Start()
        {
            // The slider spans the signed range computeAngleZ produces from localEulerAngles,
            // which lie in 0..360.
            slider.minValue = -179.99f;
            slider.maxValue = 180f;
            slider.onValueChanged.AddListener(SliderValueChanged);
            field.OnValueChanged.AddListener(FieldValueChanged);
            // Plain assignment replaces any earlier handler on these fields, unlike AddListener.
            anchorPositionField.OnValueChanged = AnchorPositionValueChanged;
            sizeDeltaField.OnValueChanged = SizeValueChanged;
            resetAnchorPosition.onClick.AddListener(ResetAnchorPositionClicked);
            resetSize.onClick.AddListener(ResetSizeClicked);
        }

        void ResetSizeClicked()
        {
            // SetNativeSize applies only when a Graphic such as an Image sits on the same object;
            // the size field is re-read from the rect either way.
            var graphicComponent = reference.Value.GetComponent<Graphic>();
            if (graphicComponent)
                graphicComponent.SetNativeSize();

            sizeDeltaField.Value = reference.Value.sizeDelta;
            sizeDeltaField.SetDirty();
            OnValueChange();
        }
        void ResetAnchorPositionClicked()
        {
            // Only the field is changed here; this method does not write anchoredPosition itself.
            this.anchorPositionField.Value = Vector2.zero;
            anchorPositionField.SetDirty();
            OnValueChange();
        }
        void SizeValueChanged()
        {
            reference.Value.sizeDelta = this.sizeDeltaField.Value;
            OnValueChange();
        }
        void AnchorPositionValueChanged()
        {
            reference.Value.anchoredPosition = this.anchorPositionField.Value;
            OnValueChange();
        }
        void FieldValueChanged(float angleZ)
        {
            SetAngleZ(angleZ);
            // Reads the angle back through computeAngleZ instead of reusing the input, so the
            // slider shows the wrapped value.
            UpdateSliderValue(computeAngleZ());
            OnValueChange();
        }
        private void SetAngleZ(float value)
        {
            // Overwrites the whole local rotation, so any X or Y tilt is reset to 0.
            reference.Value.localEulerAngles = new Vector3(0, 0, value);
        }

        void SliderValueChanged(float angleZ)
        {
            SetAngleZ(angleZ);
            UpdateFieldValue(computeAngleZ());
            OnValueChange();
        }
        void UpdateValues()
        {
            var value = computeAngleZ();
            UpdateSliderValue(value);
            UpdateFieldValue(value);
        }

        void UpdateSliderValue(float anglez)
        {
            // Assigning Slider.value raises onValueChanged, which calls back into
            // SliderValueChanged; this check ends that round trip once both controls agree.
            if (slider.value != anglez)
                slider.value = anglez;
        }
        void UpdateFieldValue(float anglez)
        {
            if (this.field.Value != anglez)
                this.field.Value = anglez;

        }
        float computeAngleZ()
        {
            var value = reference.Value.localEulerAngles.z;
            return ClampToRange(value);
        }
        /// <summary>
        /// Wraps by whole turns into -180..180; e.g. 270 becomes -90 and 540 becomes 180.
        /// </summary>
        float ClampToRange(float anglez)
        {
            while (anglez > 180f)
            {
                anglez -= 360f;
            }
            while (anglez < -180f)
            {
                anglez += 360f;
            }
            return anglez;
        }

        void OnValueChange()
        {
            reference.OnValueChanged?.Invoke();
        }
        /// <summary>
        /// Loads both vectors, marks the fields dirty, then syncs the slider and number field from
        /// the current rotation; the reference must be set first because computeAngleZ reads it.
        /// </summary>
        public override void SetProperty(HieProperty_RectTransform property)
        {
            this.reference = property;
            var rt = reference.Value;
            anchorPositionField.Value = rt.anchoredPosition;
            sizeDeltaField.Value = rt.sizeDelta;
            anchorPositionField.SetDirty();
            sizeDeltaField.SetDirty();
            UpdateValues();
        }


    }
}
