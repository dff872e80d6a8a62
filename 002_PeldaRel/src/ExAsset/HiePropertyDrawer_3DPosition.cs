/*
 * Edits a Vector3 property through three number fields. A field edit only sets a dirty flag.
 * Update then writes all three values to the property at once and raises its OnValueChanged, so
 * edits to x, y and z in the same frame produce one write. Refresh, SetProperty and a picked point
 * go the other way, copying the property into the fields while events are muted by m_lockEvent.
 */
namespace ExAsset
{
    using CalraRio;
    using System;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class HiePropertyDrawer_3DPosition : PropertyDrawer<HieProperty_3DPosition>
    {
        [SerializeField]
        HiePropertyDrawer_NumberField x;
        [SerializeField]
        HiePropertyDrawer_NumberField y;
        [SerializeField]
        HiePropertyDrawer_NumberField z;

        [SerializeField]
        Button ResetButton;
        [SerializeField]
        Button PickPosition;
        /// <summary>
        /// Set by field edits and cleared on the next Update, when the value is pushed to the
        /// property.
        /// </summary>
        bool m_IsDirty;
        /// <summary>
        /// True only while UpdateFields is writing the fields.
        /// </summary>
        bool m_lockEvent;

        private void Update()
        {
            DirtyCheck();
        }

        private void DirtyCheck()
        {
            if (m_IsDirty)
            {
                ClearDirty();
            }
        }

        private void ClearDirty()
        {
            // The flag is cleared first so the next frame does not push the same value again.
            this.m_IsDirty = false;
            reference.Value = new Vector3(x.Value, y.Value, z.Value);
            reference.OnValueChanged?.Invoke();
        }

        private void UpdateFields()
        {
            // ValueChanged ignores any OnValueChanged raised by the three writes below, so loading
            // the property neither marks it dirty nor writes the same vector back.
            this.m_lockEvent = true;
            var val = reference.Value;
            x.Value = val.x;
            y.Value = val.y;
            z.Value = val.z;
            this.m_lockEvent = false;
        }

        public override void Refresh()
        {
            UpdateFields();
        }

        public override void SetProperty(HieProperty_3DPosition property)
        {
            this.reference = property;
            FieldText.text = this.reference.FieldName;
            ResetButton?.onClick.AddListener(OnResetClick);
            PickPosition?.onClick.AddListener(OnPickPositionClicked);

            // The property's DragSensortive, 0.25 unless changed, is copied to all three fields.
            x.DragSensetive = y.DragSensetive = z.DragSensetive = reference.DragSensortive;
            x.OnValueChanged.AddListener(ValueChanged);
            y.OnValueChanged.AddListener(ValueChanged);
            z.OnValueChanged.AddListener(ValueChanged);

            x.SetTipsText("x",Color.grey);
            y.SetTipsText("y", Color.grey);
            z.SetTipsText("z", Color.grey);

            UpdateFields();
        }

        /// <summary>
        /// The picker receives the current point and a callback. Each point it reports is written
        /// to the property and shown in the fields, without raising the property's OnValueChanged.
        /// </summary>
        private void OnPickPositionClicked()
        {
            var binder = new PointBinder
            {
                point = this.reference.Value,
                changeCallback = this.pickPointPositionChanged,
            };
            ObjectDragMoveRelativeEditor.PickPosition(binder);
        }

        private void pickPointPositionChanged(Vector3 p)
        {
            this.reference.Value = p;
            UpdateFields();
        }

        private void ValueChanged(float arg0)
        {
            if (m_lockEvent)
                return;
            SetDirty();
        }

        private void SetDirty()
        {
            this.m_IsDirty = true;
        }

        private void OnResetClick()
        {
            this.reference?.OnResetClick?.Invoke();
        }
    }

    public class HieProperty_3DPosition : Property<Vector3>
    {
        public override string PropertyType => "point3d";

        public float DragSensortive { get; set; }  = .25f;

        /// <summary>
        /// Invoked by the reset button; if it is null, the click does nothing.
        /// </summary>
        public Action OnResetClick;
    }
}
