using System;
using UnityEngine;

namespace ExAsset
{
    /// <summary>
    /// Three number fields that edit one Vector3. Setting Value only fills the fields; an edit of a
    /// field, or SetDirty, raises OnValueChanged once in the next Update.
    /// </summary>
    public class HiePropertyVector3Field : MonoBehaviour
    {
        [SerializeField] private HiePropertyDrawer_NumberField x;
        [SerializeField] private HiePropertyDrawer_NumberField y;
        [SerializeField] private HiePropertyDrawer_NumberField z;

        public Action OnValueChanged;
        private bool m_IsDirty;
        private bool m_lockEvent;

        public Vector3 Value
        {
            get => new Vector3(x.Value, y.Value, z.Value);
            set
            {
                m_lockEvent = true;
                x.Value = value.x;
                y.Value = value.y;
                z.Value = value.z;
                m_lockEvent = false;
            }
        }

        void Awake()
        {
            x.OnValueChanged.AddListener(FieldValueChanged);
            y.OnValueChanged.AddListener(FieldValueChanged);
            z.OnValueChanged.AddListener(FieldValueChanged);
        }

        void FieldValueChanged(float f)
        {
            if (!m_lockEvent)
                SetDirty();
        }

        public void SetDirty()
        {
            m_IsDirty = true;
        }

        void Update()
        {
            if (m_IsDirty)
            {
                m_IsDirty = false;
                OnValueChanged?.Invoke();
            }
        }
    }
}
