/*
 * Drives a hue band, a saturation/value field, an alpha band, a color input box, an alpha number
 * box and two swatch lists from one current color, and reports changes through DrawColor. Each
 * frame, Update polls the bands and the field and rebuilds the color when they move. The input
 * boxes and swatches push their values in through callbacks. The Color setter updates every
 * control at once, and DrawColor fires once per frame in which currentColor changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using PeldaRel.UI.Setting;

namespace PeldaRel.UI.ColorUI
{
    [Alias(prefabName = "EditorUI/ColorUI/Pnl/ARGBColorPnl")]
    public class RGBAColorPickerController : UIElement
    {
        [SerializeField]
        MoveBtn vsMoveBtn;
        [SerializeField]
        ColorPickerRect colorRect;//饱和度亮度
        [SerializeField]
        ColorPickerBand colorBand;//颜色

        [SerializeField]
        AlphaPickerBand alphaBand;

        [SerializeField]
        SettingColorInputBox colorBox;
        [SerializeField]
        SettingInputBox alphaBox;

        [SerializeField]
        TitleColorsSelector RecommendItems;
        [SerializeField]
        TitleColorsSelector RecentUseItems;


        /// <summary>
        /// 当前颜色
        /// </summary>
        private Color currentColor;
        private Color oldColor;

        /// <summary>
        /// Filled as RGBToHSV(color, out H, out V, out S), so V holds saturation and S holds value,
        /// matching HSVToRGB(H, V, S) in RefreshHVS.
        /// </summary>
        float H;
        float V;
        float S;
        float A;

        // 刷新调色界面
        bool isUpdate;

        // Set by SetColor, so Start keeps a colour the owner gave before the first frame.
        bool colorAssigned;

        // 刷新函数
        public Action<Color> DrawColor;

        public Color Color
        {
            get
            {
                return currentColor;
            }
            set
            {
                currentColor = value;
                // A is set before the alpha band is written, so CheckAlphaUpdate sees no
                // difference next frame.
                A = currentColor.a;

                Color.RGBToHSV(currentColor, out H, out V, out S);

                vsMoveBtn.V = V;
                vsMoveBtn.S = S;

                // Writing the same H, V and S into the controls keeps CheckHVSUpdate from
                // rebuilding the color next frame.
                colorBand.ColorValue = H;
                alphaBand.AlphaValue = A;

                colorBox.SetColor(currentColor);
                alphaBox.SetNumber(A);
            }
        }

        protected override void Start()
        {
            base.Start();

            colorBand.RefreshData = OnColorBandRefreshColor;

            colorBox.onDrawColor = OnColorBoxDrawRGBColor;

            alphaBox.RefreshValue = OnAlphaBoxRefreshValue;

            // Red is only the fallback when no SetColor call came before Start.
            if (!colorAssigned)
            {
                Color = Color.red;
            }

            // The recommended swatches are given as 0 to 255 channel values, divided by 255.0f to
            // get Unity's 0 to 1 range.
            RecommendItems.SetColors(new List<Color> {
                new Color(1,0x11/255.0f,0),
                new Color(0xF1/255.0f,0x52/255.0f,0x46/255.0f),
                new Color(0x9C/255.0f,0x27/255.0f,0xB0/255.0f),
                new Color(0x67/255.0f,0x3A/255.0f,0xB7/255.0f),
                new Color(0x3F/255.0f,0x51/255.0f,0xB5/255.0f),
                new Color(0x21/255.0f,0x96/255.0f,0xF3/255.0f),
                new Color(0x03/255.0f,0xA7/255.0f,0xF4/255.0f),
                new Color(0x00/255.0f,0xBC/255.0f,0xD4/255.0f),
                new Color(0x15/255.0f,0x8C/255.0f,0x6C/255.0f),
                new Color(0x20/255.0f,0xC9/255.0f,0xA9/255.0f),
                new Color(0x0A/255.0f,1,0xD0/255.0f),
                new Color(0x9E/255.0f,0x9E/255.0f,0x9E/255.0f),
                new Color(0,0x96/255.0f,0x88/255.0f),
                new Color(0x49/255.0f,0xA8/255.0f,0x4D/255.0f),
                new Color(0x8B/255.0f,0xC3/255.0f,0x4A/255.0f),
                new Color(0xCC/255.0f,0xDC/255.0f,0x39/255.0f),
                new Color(1,0xEB/255.0f,0x3B/255.0f),
                new Color(1,0xC0/255.0f,0x07/255.0f),
                new Color(1,0x98/255.0f,0),
                new Color(1,0x57/255.0f,0x22/255.0f),
                new Color(0x60/255.0f,0x7D/255.0f,0x8B/255.0f),
                new Color(0x79/255.0f,0x55/255.0f,0x48/255.0f)
            });

            // Picking a swatch from either list goes through SetColor, which replaces the color
            // and all control values.
            RecommendItems.onColorChanged = SetColor;
            RecentUseItems.onColorChanged = SetColor;
        }

        private void Update()
        {
            if (CheckHVSUpdate())
            {
                RefreshHVS();
            }

            if (CheckAlphaUpdate())
            {
                RefreshAlpha();
            }

            // Reports only when the color changed, so there is one report per changed frame
            // however many controls moved.
            if (currentColor != oldColor)
            {
                oldColor = currentColor;
                DrawColor?.Invoke(currentColor);
            }
        }


        #region HVS调色

        private bool CheckHVSUpdate()
        {
            bool updateFlag = false;

            if (H != colorBand.ColorValue)
            {
                H = colorBand.ColorValue;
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

        private bool CheckAlphaUpdate()
        {
            bool updateFlag = false;

            // A is left unchanged here. RefreshAlpha copies the band value in.
            if (A != alphaBand.AlphaValue)
            {
                updateFlag = true;
            }

            return updateFlag;
        }

        private void RefreshHVS()
        {
            colorBand.ColorValue = H;
            vsMoveBtn.V = V;
            vsMoveBtn.S = S;

            currentColor = Color.HSVToRGB(H, V, S);
            // isUpdate is true only during colorBox.SetColor. Any handler call made while the box
            // is being updated from here returns early, so it neither overwrites the color nor
            // adds to the recent list.
            isUpdate = true;
            colorBox.SetColor(currentColor);
            isUpdate = false;
        }

        private void RefreshAlpha()
        {
            A = alphaBand.AlphaValue;
            currentColor.a = A;
            alphaBox.SetNumber(A);
        }

        private void OnColorBandRefreshColor(float value)
        {
            colorRect.SetColor(value);
        }

        private void OnColorBoxDrawRGBColor(Color color)
        {
            if (isUpdate) return;
            // Color-box edits update the controls directly and are recorded in the recent list. H,
            // V and S already match the controls, so Update won't rebuild the color.
            currentColor = color;
            Color.RGBToHSV(color, out H, out V, out S);

            colorBand.ColorValue = H;
            vsMoveBtn.V = V;
            vsMoveBtn.S = S;
            SetRecentUseColor(currentColor);
        }

        private void OnAlphaBoxRefreshValue(float value)
        {
            // Writing the band as well keeps CheckAlphaUpdate from firing for this change.
            A = value;
            currentColor.a = A;
            alphaBand.AlphaValue = A;
        }
        #endregion

        public void SetColor(Color color)
        {
            // Marks the color as given, so Start keeps it instead of red.
            colorAssigned = true;
            Color = color;
        }

        public void SetRecentUseColor(Color color)
        {
            RecentUseItems.AddColor(color);
        }
    }
}
