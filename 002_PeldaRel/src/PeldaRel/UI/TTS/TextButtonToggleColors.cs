/*
 * Holds the six colors a TextButtonToggle uses. Each button or selection color left at default is
 * read from a named entry of the color profile shared through TTSPage.colors, while bgColor is
 * stored as given.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.TTS
{
    public class TextButtonToggleColors
    {
        /// <summary>
        /// Field initializers run before the constructor body, so TTSPage.colors must already be
        /// set when an instance is made.
        /// </summary>
        private readonly QualaDex.Serializable.ColorProfile colors = TTSPage.colors;

        public TextButtonToggleColors(Color bgColor = default, Color btnBgColor = default, Color btnBgOverColor = default,
            Color selectBgColor = default, Color btnTextColor = default, Color selectTextColor = default)
        {
            this.bgColor = bgColor;
            this.btnBgColor = btnBgColor == default ? colors["按钮背景色"] : btnBgColor;
            this.btnBgOverColor = btnBgOverColor == default ? colors["按钮背景色hover"] : btnBgOverColor;
            this.selectBgColor = selectBgColor == default ? colors["选中背景色"] : selectBgColor;
            this.btnTextColor = btnTextColor == default ? colors["标题文字"] : btnTextColor;
            this.selectTextColor = selectTextColor == default ? colors["主色"] : selectTextColor;
        }

        public Color bgColor;
        public Color btnBgColor;
        public Color btnBgOverColor;
        public Color selectBgColor;
        public Color btnTextColor;
        public Color selectTextColor;
    }
}
