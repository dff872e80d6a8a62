/*
 * Edits a 2D vector with two number fields. A change in either field only sets a dirty flag;
 * Update then writes both fields into the property together and invokes its OnValueChanged, so x
 * and y edits made in the same frame produce one write. m_lockEvent keeps the flag from being set
 * while the fields are filled from the property.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;

namespace ExAsset
{
    public class HiePropertyDrawer_Vector2 : CalraRio.PropertyDrawer<HieProperty_Vector2>
    {
        [SerializeField] private HiePropertyDrawer_NumberField x;
        [SerializeField] private HiePropertyDrawer_NumberField y;
        [SerializeField] private Button ResetButton;
        bool m_IsDirty = false;
        bool m_lockEvent = false;

        // Update is called once per frame
        void Update()
        {
            DirtyCheck();
        }

        void DirtyCheck()
        {
            if (m_IsDirty)
            {
                ClearDirty();
            }
        }

        void ClearDirty()
        {
            m_IsDirty = false;
            // Both fields are read at the same moment, so an edit to x alone still writes the
            // current y.
            reference.Value = new Vector2(x.Value, y.Value);
            reference.OnValueChanged?.Invoke();
        }

        private void UpdateFields()
        {
            m_lockEvent = true;
            Vector2 value = reference.Value;
            x.Value = value.x;
            y.Value = value.y;
            m_lockEvent = false;
        }

        public override void Refresh()
        {
            UpdateFields();
        }

        public override void SetProperty(HieProperty_Vector2 property)
        {
            reference = property;
            FieldText.text = reference.FieldName;
            // Clicking reset is forwarded to the property's OnResetClick action, which may be
            // null.
            ResetButton?.onClick.AddListener(OnResetClick);
            // Both fields take the property's drag sensitivity, which defaults to 1.23.
            x.DragSensetive = y.DragSensetive = reference.DragSensortive;
            x.OnValueChanged.AddListener(ValueChanged);
            y.OnValueChanged.AddListener(ValueChanged);
            x.SetTipsText("x", Color.grey);
            y.SetTipsText("y", Color.grey);
            // The fields are filled after the listeners are attached; the lock inside UpdateFields
            // keeps that from marking the drawer dirty.
            UpdateFields();

        }

        void ValueChanged(float arg0)
        {
            if (!m_lockEvent)
            {
                SetDirty();
            }
        }

        void SetDirty()
        {
            m_IsDirty = true;
        }


        void OnResetClick()
        {
            reference?.OnResetClick?.Invoke();
        }
    }
}
