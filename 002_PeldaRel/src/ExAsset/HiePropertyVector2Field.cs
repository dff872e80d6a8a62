using System;
using UnityEngine;

namespace ExAsset
{
    /// <summary>
    /// Two number fields that edit one Vector2. Setting Value only fills the fields; an edit of a
    /// field, or SetDirty, raises OnValueChanged once in the next Update.
    /// </summary>
    public class HiePropertyVector2Field : MonoBehaviour
    {
        [SerializeField] private HiePropertyDrawer_NumberField x;
        [SerializeField] private HiePropertyDrawer_NumberField y;

        public Action OnValueChanged;
        private bool m_IsDirty;
        private bool m_lockEvent;

        public Vector2 Value
        {
            get => new Vector2(x.Value, y.Value);
            set
            {
                m_lockEvent = true;
                x.Value = value.x;
                y.Value = value.y;
                m_lockEvent = false;
            }
        }

        void Awake()
        {
            x.OnValueChanged.AddListener(FieldValueChanged);
            y.OnValueChanged.AddListener(FieldValueChanged);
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
