using System;
using UnityEngine;
using UnityGUIFramework.Core;
using UnityGUIFramework;
using PeldaRel.UI.Setting;
using PeldaRel.UI.Common;

namespace PeldaRel.UI.ColorUI
{
    [Alias(prefabName = "EditorUI/ColorUI/Pnl/HVSColorPnl")]
    public class HVSColorPickerController : UIElement
    {
        #region 
        private Color m_RGBColor;

        private Color m_HDRColor;

        private Color currentColor;

        private Color oldColor = Color.black;

        /// <summary>
        /// Set by any color assignment. Start applies black only while this is still false, so a
        /// color given before the first frame survives.
        /// </summary>
        private bool colorAssigned;

        /// <summary>
        /// H, V and S are filled by Color.RGBToHSV(color, out H, out V, out S), so V holds
        /// saturation and S holds value. HSVToRGB(H, V, S) reads them back in the same order.
        /// </summary>
        private float H;

        private float V;

        private float S;

        private float R;

        private float G;

        private float B;

        private float I;//强度

        [SerializeField]
        MoveBtn hMovebtn;
        [SerializeField]
        MoveBtn vsMoveBtn;
        [SerializeField]
        TextColorSliderInput RSlider;
        [SerializeField]
        TextColorSliderInput GSlider;
        [SerializeField]
        TextColorSliderInput BSlider;
        [SerializeField]
        TextSliderInputElement intensitySlider;
        [SerializeField]
        ColorButtons intensityButtons;
        [SerializeField]
        ColorBand intensityBand;

        public Action<Color> DrawColor;

        public Color RGBColor
        {
            get
            {
                m_RGBColor = ColorTool.HDR(currentColor, I);
                return m_RGBColor;
            }
            set
            {
                m_RGBColor = value;
                currentColor = value;
                I = 0;
                colorAssigned = true;
                RefreshRGB();
                RefreshIntensity();
            }
        }

        public Color HDRColor
        {
            get
            {
                // Packs the RGB fields together with the intensity, which is carried in the alpha
                // channel.
                m_HDRColor = new Color(R, G, B, I);
                return m_HDRColor;
            }
            set
            {
                m_HDRColor = value;
                // ColorTool.HDR derives currentColor from the incoming color and writes the
                // intensity to I.
                currentColor = ColorTool.HDR(m_HDRColor, out I);
                colorAssigned = true;
                RefreshRGB();
            }
        }
        #endregion

        #region 
        protected override void Start()
        {
            base.Start();

            if (!colorAssigned)
            {
                SetColor(oldColor);
            }

            // 强度
            intensitySlider.SetMinMax(-10, 10, true);
            intensitySlider.SetSymbol("");
            intensitySlider.SetRound(2);
            // The slider starts at 0. Slider edits reach intensityButtons through DrawIntensity,
            // and Update then picks them up as a new I.
            intensitySlider.SetValue(0f);
            intensitySlider.DrawData = DrawIntensity;
        }

        private void Update()
        {
            // All three checks run before any refresh. If the wheel and an RGB slider change in
            // the same frame, RefreshHVS rebuilds the color first and RefreshRGB then derives HSV
            // from that result, so the wheel edit wins.
            bool b1 = CheckHVSUpdate();
            bool b2 = CheckRGBUpdate();
            bool b3 = CheckIntensityUpdate();

            if (b1)
            {
                RefreshHVS();
            }

            if (b2)
            {
                RefreshRGB();
            }

            if (b3)
            {
                RefreshIntensity();
            }

            // RGBColor is recomputed here, so a change of intensity alone also triggers DrawColor.
            if (oldColor != RGBColor)
            {
                oldColor = RGBColor;
                DrawColor?.Invoke(RGBColor);
            }
        }

        /// <summary>
        /// 设置颜色
        /// </summary>
        public void SetColor(Color color)
        {
            RGBColor = color;

            // Copying the channels keeps CheckRGBUpdate from seeing a mismatch with the sliders
            // next frame and rebuilding the color.
            R = currentColor.r;
            G = currentColor.g;
            B = currentColor.b;

            RefreshRGB();
        }

        #region 

        private bool CheckHVSUpdate()
        {
            bool updateFlag = false;

            if (H != (hMovebtn.Angle / 360f))
            {
                H = hMovebtn.H;
                updateFlag = true;
            }

            if (V != vsMoveBtn.V)
            {
                V = vsMoveBtn.V;
                updateFlag = true;
            }

            if (S != vsMoveBtn.S)
            {
                S = vsMoveBtn.S;
                updateFlag = true;
            }

            return updateFlag;
        }

        private bool CheckRGBUpdate()
        {
            bool updateFlag = false;

            if (R != RSlider.GetValue())
            {
                R = RSlider.GetValue();
                // The three-argument Color constructor sets alpha to 1, so any slider edit leaves
                // currentColor opaque.
                currentColor = new Color(R, G, B);
                updateFlag = true;
            }

            if (G != GSlider.GetValue())
            {
                G = GSlider.GetValue();
                currentColor = new Color(R, G, B);
                updateFlag = true;
            }

            if (B != BSlider.GetValue())
            {
                B = BSlider.GetValue();
                currentColor = new Color(R, G, B);
                updateFlag = true;
            }

            return updateFlag;

        }

        private bool CheckIntensityUpdate()
        {
            bool updateFlag = false;

            if (I != intensityButtons.Intensity)
            {
                // Intensity is read from the buttons, not the slider. DrawIntensity forwards
                // slider moves to the buttons.
                I = intensityButtons.Intensity;
                updateFlag = true;
            }

            return updateFlag;
        }

        private void RefreshHVS()
        {
            hMovebtn.H = H;
            vsMoveBtn.V = V;
            vsMoveBtn.S = S;

            // The channels are copied back so that CheckRGBUpdate finds the sliders already
            // matching.
            currentColor = Color.HSVToRGB(H, V, S);
            R = currentColor.r;
            G = currentColor.g;
            B = currentColor.b;

            RSlider.SetColor(currentColor);
            RSlider.SetValue(currentColor.r);
            GSlider.SetColor(currentColor);
            GSlider.SetValue(currentColor.g);
            BSlider.SetColor(currentColor);
            BSlider.SetValue(currentColor.b);
            intensityButtons.SetColor(currentColor);
            intensityBand.SetColor(currentColor);
        }

        private void RefreshRGB()
        {
            Color.RGBToHSV(currentColor, out H, out V, out S);

            hMovebtn.H = H;
            vsMoveBtn.V = V;
            vsMoveBtn.S = S;

            RSlider.SetColor(currentColor);
            RSlider.SetValue(currentColor.r);
            GSlider.SetColor(currentColor);
            GSlider.SetValue(currentColor.g);
            BSlider.SetColor(currentColor);
            BSlider.SetValue(currentColor.b);
            intensityButtons.SetColor(currentColor);
            intensityBand.SetColor(currentColor);
        }

        private void RefreshIntensity()
        {
            intensitySlider.SetValue(I);
            intensityButtons.SetIntensity(I);
            intensityBand.SetIntensity(I);
        }

        private void DrawIntensity(float value)
        {
            intensityButtons.SetIntensity(value);
        }

        private void DrawIntensityToAlpha(float value)
        {
            EvravelDebug.LogError("没有SetIntensityToAlpha");
        }
        #endregion
        #endregion
    }
}
