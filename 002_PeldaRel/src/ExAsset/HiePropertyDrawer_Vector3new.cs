/*
 * Edits a Vector3 property with three number fields and an optional reset button. Field edits only
 * mark the drawer dirty; the next Update writes all three axes back as one vector and raises
 * OnValueChanged once, so edits to several axes in one frame cause a single write. Refresh and
 * SetProperty copy the property's value into the fields with events locked, so loading does not
 * mark the drawer dirty.
 */
using ExAsset;
using UnityEngine;
using CalraRio;
using UnityEngine.UI;

namespace ExAsset
{
    public class HiePropertyDrawer_Vector3new : CalraRio.PropertyDrawer<HieProperty_Vector3>
    {
        [SerializeField]
        private HiePropertyDrawer_NumberField x;
        [SerializeField]
        private HiePropertyDrawer_NumberField y;
        [SerializeField]
        private HiePropertyDrawer_NumberField z;
        [SerializeField]
        private Button ResetButton;
        /// <summary>
        /// Set by any axis change and cleared by the next Update once it has written the vector.
        /// </summary>
        private bool m_IsDirty = false;
        /// <summary>
        /// True only while UpdateFields writes the axes, so change events raised by those writes
        /// are ignored.
        /// </summary>
        private bool m_lockEvent = false;
        private void Update()
        {
            DirtyCheck();
        }
        private void DirtyCheck()
        {

            // The flag starts false, so before SetProperty has run Update never reads the null
            // reference.
            if (m_IsDirty)
            {
                ClearDirty();
            }
        }
        private void ClearDirty()
        {
            m_IsDirty = false;
            reference.Value = new Vector3(x.Value, y.Value, z.Value);
            reference.OnValueChanged?.Invoke();
        }
        private void UpdateFields()
        {
            m_lockEvent = true;
            var val = reference.Value;
            x.Value = val.x;
            y.Value = val.y;
            z.Value = val.z;
            m_lockEvent = false;
        }


        public override void Refresh()
        {
            UpdateFields();
        }
        public override void SetProperty(HieProperty_Vector3 property)
        {
            reference = property;
            FieldText.text = reference.FieldName;
            ResetButton?.onClick.AddListener(OnResetClick);
            // All three axes share the property's drag sensitivity.
            x.DragSensetive = y.DragSensetive = z.DragSensetive = reference.DragSensortive;
            x.OnValueChanged.AddListener(ValueChanged);
            y.OnValueChanged.AddListener(ValueChanged);
            z.OnValueChanged.AddListener(ValueChanged);
            x.SetTipsText("x", Color.grey);
            y.SetTipsText("y", Color.grey);
            z.SetTipsText("z", Color.grey);
            UpdateFields();
        }

        private void ValueChanged(float f)
        {
            if (!m_lockEvent)
                SetDirty();
        }
        private void SetDirty()
        {
            m_IsDirty = true;
        }

        void OnResetClick() => reference?.OnResetClick?.Invoke();
    }
}
