/*
 * An intensity control from -10 to 10 with a slider, a decimal text field, and buttons that step
 * by 1 or 2. All three paths go through setValueInside, which clamps, writes both widgets without
 * notify and raises onIntensityChanged. SetHDR tints a base swatch and the four buttons with the
 * color at intensity offsets -2 to 2.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ColorPickerHDRIntensity : MonoBehaviour
{
    [SerializeField] private Slider slider;
    [SerializeField] private InputField valueField;
    [SerializeField] private Button reduce2;
    [SerializeField] private Button reduce1;
    [SerializeField] private Button add1;
    [SerializeField] private Button add2;
    [SerializeField] private Graphic hdrBase;

    private Image graphic1;

    private Image graphic2;

    private Image graphic3;

    private Image graphic4;
    public UnityFloatEvent onIntensityChanged = new UnityFloatEvent();

    private void Start()
    {
        slider.minValue = -10;
        slider.maxValue = 10;
        valueField.contentType = InputField.ContentType.DecimalNumber;
        valueField.characterLimit = (5);
        graphic1 = reduce2.GetComponent<Image>();
        graphic2 = reduce1.GetComponent<Image>();
        graphic3 = add1.GetComponent<Image>();
        graphic4 = add2.GetComponent<Image>();

        slider.onValueChanged.AddListener(slidervalueChanged);
        valueField.onValueChanged.AddListener(valuefieldValueChanged);

        // Steps from the slider value and are clamped later: at 9, +2 asks for 11 and lands on 10.
        reduce2.onClick.AddListener(() => setValueInside(getValueInside() - 2));
        reduce1.onClick.AddListener(() => setValueInside(getValueInside() - 1));
        add1.onClick.AddListener(() => setValueInside(getValueInside() + 1));
        add2.onClick.AddListener(() => setValueInside(getValueInside() + 2));

        setValueInside(0);
    }

    public float GetValue()
    {
        // Returns the clamped value, since the slider is only written after clamping.
        return slider.value;
    }

    public void SetHDR(Color hdr)
    {
        hdr.a = 1;
        // Colors are converted from linear to gamma space for display.
        hdrBase.color = hdr.gamma;
        graphic1.color = VisionHelper.HDR(hdr, -2).gamma;
        graphic2.color = VisionHelper.HDR(hdr, -1).gamma;
        graphic3.color = VisionHelper.HDR(hdr, 1).gamma;
        graphic4.color = VisionHelper.HDR(hdr, 2).gamma;
    }

    private void valuefieldValueChanged(string text)
    {
        if (float.TryParse(text, out var p))
        {
            // setValueInside writes the text back without notify, so this runs only for typed
            // text; an unchanged value is skipped.
            if (slider.value != p)
            {
                setValueInside(p);
            }
        }
    }

    private void slidervalueChanged(float sliderValue)
    {
        setValueInside(sliderValue);
    }

    private float getValueInside()
    {
        return slider.value;
    }

    private void setValueInside(float value)
    {
        value = setIntensityValueGUIInside(value);
        onIntensityChanged.Invoke(value);
    }

    private float setIntensityValueGUIInside(float value)
    {
        value = Mathf.Clamp(value, -10, 10f);
        slider.SetValueWithoutNotify(value);
        // "F" writes two decimals, so 3.456 shows as "3.46".
        valueField.SetTextWithoutNotify(value.ToString("F"));
        return value;
    }

    /// <summary>
    /// Updates the widgets without raising onIntensityChanged, so loading a color does not report a
    /// change back.
    /// </summary>
    internal void SetIntensity(float intensity)
    {
        setIntensityValueGUIInside(intensity);
    }
}
