/*
 * One RGB channel as an integer 0-255, shown in a slider and a child integer field. Either widget,
 * Set or SetFloat changes the value, and only Set keeps onValueChanged silent. The graphic's
 * material color can be tinted with the picker's color.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Color picker的RGB滑动条
/// </summary>
[RequireComponent(typeof(Slider))]
public class ColorPickerHDRSlider : MonoBehaviour
{
    [HideInInspector] public UnityIntEvent onValueChanged = new UnityIntEvent();

    private int value;
    public int Value => value;

    private Slider slider;
    private InputField inputfield;
    private Graphic graphic;

    private bool callbackLock;

    private void Awake()
    {
        slider = GetComponent<Slider>();
        inputfield = GetComponentInChildren<InputField>();
    }

    private void Start()
    {
        slider.onValueChanged.AddListener(SliderValueChanged);
        inputfield.contentType = InputField.ContentType.IntegerNumber;
        inputfield.onValueChanged.AddListener(InputValueChanged);
    }

    public void Set(byte val)
    {
        callbackLock = true;
        setValueInside(val);
        callbackLock = false;
    }

    public void SetFloat(float val)
    {
        val = Mathf.Clamp01(val);
        // 0.5 maps to 127 because the conversion truncates.
        int newValue = (int)(val * 255);
        if (newValue != (int)slider.value)
        {
            setValueInside(newValue);
        }
    }

    private void InputValueChanged(string text)
    {
        if (int.TryParse(text, out int p))
        {
            if (p != value)
            {
                setValueInside(p);
            }
        }
    }

    private void setValueInside(int value)
    {
        // Echoes from the slider and text updates below end here because the value already
        // matches.
        if (this.value == value) return;
        this.value = value;
        onValueChange();
    }

    private void onValueChange()
    {
        // Clamps the stored field after it was set: typing 300 leaves 255, and the rewritten text
        // "255" then matches and stops.
        if (value < 0) value = 0;
        if (value > 255) value = 255;

        if (slider) slider.value = value;
        if (inputfield) inputfield.text = value.ToString();

        if (!callbackLock) onValueChanged?.Invoke(value);
    }

    private void SliderValueChanged(float sliderValue)
    {
        if (value != sliderValue)
        {
            // Slider values with a fraction are truncated.
            setValueInside((int)sliderValue);
        }
    }

    internal void SetHDR(Color hdr)
    {
        if (!graphic)
        {
            graphic = GetComponent<Graphic>();
        }

        graphic.materialForRendering.color = hdr;
    }
}
