using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Number input of an inspector row. Typing a number, or dragging sideways over the field
/// (DragSensetive per pixel), changes Value; a change of Value raises OnValueChanged.
/// </summary>
public class HiePropertyDrawer_NumberField : MonoBehaviour, IDragHandler
{
    [SerializeField] private InputField input;
    [SerializeField] private Text tips;

    public UnityEvent<float> OnValueChanged = new UnityEvent<float>();
    public float DragSensetive = 0.1f;
    /// <summary>
    /// Keeps the value an angle in (-180, 180].
    /// </summary>
    public bool ClampAngle180;

    private float m_Value;

    public float Value
    {
        get => m_Value;
        set
        {
            if (ClampAngle180)
            {
                while (value > 180f) value -= 360f;
                while (value <= -180f) value += 360f;
            }
            bool changed = m_Value != value;
            m_Value = value;
            input.text = value.ToString("0.###", CultureInfo.InvariantCulture);
            if (changed)
                OnValueChanged.Invoke(value);
        }
    }

    public bool interactable
    {
        get => input.interactable;
        set => input.interactable = value;
    }

    void Awake()
    {
        input.onEndEdit.AddListener(OnEndEdit);
    }

    void OnEndEdit(string text)
    {
        if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var v))
            Value = v;
        else
            Value = m_Value;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!interactable) return;
        Value += eventData.delta.x * DragSensetive;
    }

    public void SetTipsText(string text, Color color)
    {
        tips.text = text;
        tips.color = color;
    }
}
