/*
 * A single popup picker that edits the color of one HDRColorBlock through a hue ring, a
 * saturation/value square, three 0-255 RGB sliders and an intensity control. Hue or SV changes
 * rewrite the RGB sliders; RGB changes rewrite hue and SV while a static lock makes the hue event
 * they raise return early, so the two sides do not feed each other. Each edit ends in
 * ColorPickerValueChanged, which stores the slider color and the intensity on the active block.
 * EnablePicker records the block and shows the panel; OnEnable then places the panel near the
 * block and loads its color with SetColor.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 带HDR亮度值的调色板
/// 这个文件夹中的所有HDR，只是后缀，而不是说必须是HDR颜色，它本身是普通color
/// 
/// 发色器那边，因为支持HDR所以特殊处理过
/// 
/// 这个文件夹下所有的HDR，有以下意思：
/// 1. 就是说，这个文件夹中的代码，假设使用的颜色是大于1的，或者小于0的
/// 2. 不是说必须HDR，取决于VisionLib的定义，普通的颜色，1，1，1就是高亮的白色
/// 
/// 关于编辑器，注意UIHueSaturationImage材质赋值的是同一个
/// </summary>

public class ColorPickerHDR : MonoBehaviour
{
    [Header("Properties")]
    RectTransform mainBody = null;

    /// <summary>
    /// Keeps H, S and V quantized through FloatProperty, at 360, 100 and 100 steps.
    /// </summary>
    public class ColorHDR
    {
        #region import

        /// <summary>
        /// Read only by the constructor, so changing them affects instances created afterwards.
        /// </summary>
        public static int ratio_hue = 360;
        public static int ratio_saturation = 100;
        public static int ratio_brightness = 100;

        #endregion

        public FloatProperty H;
        public FloatProperty S;
        public FloatProperty V;

        public float Intensity;

        public ColorHDR()
        {
            H = new FloatProperty(ratio_hue);
            S = new FloatProperty(ratio_saturation);
            V = new FloatProperty(ratio_brightness);
        }

        public void SetColor(Color col)
        {
            Color.RGBToHSV(col, out float h, out float s, out float v);
            H.Value = h;
            S.Value = s;
            V.Value = v;
        }

        public static implicit operator Color(ColorHDR hdr) => Color.HSVToRGB(hdr.H, hdr.S, hdr.V);
    }

    public class FloatProperty
    {
        /// <summary>
        /// Value is stored as a whole count of steps; assigning truncates, so with Step 100 an
        /// input of 0.999 reads back as 0.99.
        /// </summary>
        private int _v;

        private readonly int Step;

        public float Value
        {
            get => (float)_v / Step;
            set
            {
                _v = (int)(value * Step);
            }
        }

        public FloatProperty(int step = 100)
        {
            Step = step;
        }

        public static implicit operator float(FloatProperty p) => p.Value;
    }

    #region import

    [SerializeField] Button closeButton1;
    [SerializeField] Button closeButton2;

    /// <summary>
    /// SV的平面
    /// </summary>
    [SerializeField] Graphic svGraphic;

    [SerializeField] ColorPickerHDRSlider R;
    [SerializeField] ColorPickerHDRSlider G;
    [SerializeField] ColorPickerHDRSlider B;

    [SerializeField] ColorPickerDragHandle svHandle;
    [SerializeField] ColorPickerHDRHueProvider hue;
    [SerializeField] ColorPickerHDRIntensity intensity;

    [SerializeField] Graphic okImage;
    #endregion

    #region singleton

    private static ColorPickerHDR singleInstance;

    #endregion

    #region 内部属性

    private static bool lockhsvChangeEvent;
    private bool hasRunStart;
    private static HDRColorBlock activeHDR;

    #endregion

    private void Start()
    {
        R.onValueChanged.AddListener(Slider_R_Changed);
        G.onValueChanged.AddListener(Slider_G_Changed);
        B.onValueChanged.AddListener(Slider_B_Changed);

        svHandle.PointerPositionChanged.AddListener(KeyValue_SV_Changed);
        hue.onHueChanged.AddListener(KeyValue_HUE_Changed);
        intensity.onIntensityChanged.AddListener(KeyValue_Intensity_Changed);

        closeButton1.onClick.AddListener(CloseButtonClicked);

        if (closeButton2)
        {
            closeButton2.onClick.AddListener(CloseButtonClicked);
        }

        // The panel that OnEnable moves next to the block is the second child.
        mainBody = transform.GetChild(1) as RectTransform;
        singleInstance = this;
        // Starts hidden; the object has to be active once so that Start runs and EnablePicker
        // finds singleInstance.
        gameObject.SetActive(false);
        hasRunStart = true;
    }

    private void OnDestroy()
    {
        singleInstance = null;
    }

    #region 经过java的

    private Color GetBaseColor()
    {
        // The sliders hold whole numbers 0-255, so 128 becomes about 0.502.
        var b = new Color((float)R.Value / 255, (float)G.Value / 255, (float)B.Value / 255);
        return b;
    }

    private void SetBaseColor(Color col)
    {
        // The color part tints the RGB sliders and the out value goes to the intensity control
        // without raising its event.
        Color tempColor = VisionHelper.HDR(col, out float instensity);
        UpdateRGBSliderColor(tempColor);
        intensity.SetIntensity(instensity);
    }

    /// <summary>
    /// 输入材质上亮度的输入
    /// 
    /// 邪道，材质里做好了叠加HDR的逻辑
    /// </summary>
    /// <param name="arg0"></param>
    private void KeyValue_Intensity_Changed(float arg0)
    {
        float currentValue = intensity.GetValue();
        okImage.materialForRendering.SetFloat("_Intensity", currentValue);
        UpdateOkImageColor();
        UpdateIntensityCardDisplay();

        ColorPickerValueChanged();
    }

    private void UpdateOkImageColor()
    {
        okImage.materialForRendering.color = GetBaseColor();
    }

    private void KeyValue_HUE_Changed(float arg0)
    {
        // Set while RGB input updates the hue ring, so this handler does not overwrite the sliders
        // the user is moving.
        if (lockhsvChangeEvent) return;

        float hueValue = hue.ComputeHUE();

        svGraphic.materialForRendering.SetFloat("_Hue", hueValue);

        var sv = svHandle.GetSV();

        // With hdr false the result stays within 0..1, so the byte conversion below stays within
        // 0-255.
        var hdrBaseColor = Color.HSVToRGB(hueValue, sv.x, sv.y, false);

        SetRGBBaseColor(hdrBaseColor);

        Color tempColor = hdrBaseColor;
        UpdateRGBSliderColor(tempColor);
        // Refreshes the intensity swatches from the new base color at the current intensity.
        intensity.SetHDR(VisionHelper.HDR(hdrBaseColor, intensity.GetValue()));
        UpdateOkImageColor();

        ColorPickerValueChanged();
    }

    private void SetRGBBaseColor(Color hsvColor)
    {
        // Set updates each slider without raising its event, and the cast truncates: 0.5 becomes
        // 127.
        R.Set((byte)(hsvColor.r * 255));
        G.Set((byte)(hsvColor.g * 255));
        B.Set((byte)(hsvColor.b * 255));
    }

    /// <summary>
    /// RGB的滑动条展示当前调色板颜色
    /// </summary>
    /// <param name="hdr"></param>
    private void UpdateRGBSliderColor(Color hdr)
    {
        R.SetHDR(hdr);
        G.SetHDR(hdr);
        B.SetHDR(hdr);
    }

    private void UpdateIntensityCardDisplay()
    {
        intensity.SetHDR(VisionHelper.HDR(GetBaseColor(), intensity.GetValue()));
    }

    private void KeyValue_SV_Changed(Vector2 arg0)
    {
        // Saturation/value moves reuse the hue handler, which reads both the ring and the square.
        KeyValue_HUE_Changed(0);
    }

    private void Slider_B_Changed(int B)
    {
        UpdateValueByRGBSlide();
    }

    /// <summary>
    /// 输入RGB引起的变化
    /// </summary>
    private void UpdateValueByRGBSlide()
    {
        // hue.SetHUE below raises onHueChanged; the lock makes KeyValue_HUE_Changed return, so the
        // quantized HSV does not rewrite the RGB sliders.
        lockhsvChangeEvent = true;
        var baseHDRColor = GetBaseColor();
        Color tempColor = baseHDRColor;
        UpdateRGBSliderColor(tempColor);

        Color.RGBToHSV(baseHDRColor, out float h, out float s, out float v);

        svHandle.SetSV(s, v);
        hue.SetHUE(h);
        UpdateOkImageColor();
        lockhsvChangeEvent = false;
        UpdateIntensityCardDisplay();

        ColorPickerValueChanged();
    }

    private void Slider_G_Changed(int G)
    {
        UpdateValueByRGBSlide();
    }

    private void Slider_R_Changed(int R)
    {
        UpdateValueByRGBSlide();
    }

    private void ColorPickerValueChanged()
    {
        // The local intensity shadows the field, hence this.intensity; activeHDR must already be
        // set, as EnablePicker does.
        Color hdrColor = GetBaseColor();
        float intensity = this.intensity.GetValue();
        activeHDR.Intensity = intensity;
        activeHDR.HDRBase = hdrColor;
    }

    #endregion

    private Color hsv2hdrColor(float h, float s, float v)
    {
        // Only the base color is kept; the intensity split out by VisionHelper.HDR is discarded.
        return VisionHelper.HDR(Color.HSVToRGB(h, s, v), out float _);
    }

    private void updateIntensity(float v)
    {
        intensity.SetIntensity(v);
        okImage.materialForRendering.SetFloat("_Intensity", v);
    }

    private void updateRGBSliderHDRColor(Color hdr)
    {
        hdr.a = 1;
        // Unlike Set, SetFloat leaves each slider's event on, so a changed channel also runs
        // UpdateValueByRGBSlide and stores the color on the active block.
        R.SetFloat(hdr.r);
        G.SetFloat(hdr.g);
        B.SetFloat(hdr.b);

        R.SetHDR(hdr);
        G.SetHDR(hdr);
        B.SetHDR(hdr);

        okImage.materialForRendering.color = hdr;

        // GetColor reads the hue ring and SV handle, which setBaseColorInside has already moved in
        // SetColor.
        intensity.SetHDR(GetColor());
    }

    private void setBaseColorInside(Color hdr)
    {
        Color.RGBToHSV(hdr, out float h, out float s, out float v);

        hue.SetHUE(h);
        svHandle.SetSV(s, v);
        svGraphic.materialForRendering.SetFloat("_Hue", h);
    }

    private void OnEnable()
    {
        if (!hasRunStart) return;
        if (!mainBody) return;

        if (activeHDR)
        {
            var canvas = activeHDR.GetComponentInParent<Canvas>();

            var scaleInCanvas = activeHDR.transform.lossyScale.x;
            // Block position relative to the canvas origin, plus half the screen size divided by
            // the block's x scale.
            var pos = (Vector2)(activeHDR.transform.position - canvas.transform.position + new Vector3(Screen.width, Screen.height) * 0.5f / scaleInCanvas);
            var r = mainBody.rect;

            // Keeps the panel on screen: with a 1920x1080 screen and a 300x400 panel, x stays in
            // 300..1620 and y in 400..1000.
            pos.y = Mathf.Clamp(pos.y, r.height, Screen.height - 80);
            pos.x = Mathf.Clamp(pos.x, r.width, Screen.width - r.width);
            mainBody.anchoredPosition = pos;
            SetColor(activeHDR.HDR);
        }
        else
        {
            // Enabled without a block, so it hides again.
            gameObject.SetActive(false);
        }
    }

    internal static void EnablePicker(HDRColorBlock block)
    {
        activeHDR = block;
        // Throws if Start has not run yet, since singleInstance is still null.
        singleInstance.gameObject.SetActive(true);
    }

    private void CloseButtonClicked()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 获取当前颜色
    /// </summary>
    /// <returns></returns>
    public Color GetColor()
    {
        // Built from the hue ring, SV handle and intensity, not from the RGB sliders, so it skips
        // their 0-255 rounding.
        var handleSV = svHandle.GetSV();

        var tempColor = hsv2hdrColor(hue.ComputeHUE(),
                                     handleSV.x,
                                     handleSV.y);

        var i = intensity.GetValue();

        return VisionHelper.HDR(tempColor, i);
    }

    /// <summary>
    /// 直接赋值颜色的方式，输入材质的值变化
    /// </summary>
    /// <param name="color"></param>
    public void SetColor(Color color)
    {
        // 下边三个方法要保证顺序，且合起来稳定，IntensityMaterial
        Color tempColor = VisionHelper.HDR(color, out float intensity);

        // Hue and SV go first, then the sliders, whose GetColor call depends on them, then the
        // intensity.
        setBaseColorInside(tempColor);
        updateRGBSliderHDRColor(tempColor);
        updateIntensity(intensity);
    }

    protected void UpdateBaseColor(Color c)
    {
    }

    protected void UpdateH(float value)
    {
    }

    protected void UpdateS(float value)
    {
    }

    protected void UpdateB(float value)
    {
    }

    protected void UpdateRGB(Color RGB)
    {
    }

    protected void UpdateHUEGUI(float hue)
    {
        this.hue.SetHUE(hue);
    }

    protected void UpdateSGUI(float saturation)
    {
        var sv = svHandle.GetSV();
        // Changes saturation and keeps the handle's current value.
        svHandle.SetSV(saturation, sv.y);
    }

    protected void UpdateVGUI(float value)
    {
        var sv = svHandle.GetSV();
        svHandle.SetSV(sv.x, value);
    }

    protected void UpdateSliderR256(byte v)
    {
        R.Set(v);
    }

    protected void UpdateSliderG256(byte v)
    {
        G.Set(v);
    }

    protected void UpdateSliderB256(byte v)
    {
        B.Set(v);
    }

    protected void UpdateSliderIntensity(float v)
    {
        intensity.SetIntensity(v);
    }
}
