/*
 * Edits where subtitles sit on screen as a preset type plus a horizontal and a vertical fraction.
 * A preset from the position element overwrites both numbers, while each slider changes one number
 * and keeps the current type. Every change sends type, left-right and up-down to the editor for
 * the subtitles panel, and the call is skipped when no editor or subtitles object exists.
 */
using UnityEngine;
using UnityGUIFramework.Core;
using static PeldaRelEditor;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Item/SubtitlesPositionItem")]
    public class SubtitlesPositionItem : UIElement
    {
        private string panelId;
        [SerializeField]
        private Position2DType type;
        [SerializeField]
        private float upDownNum;
        [SerializeField]
        private float leftRightNum;

        [SerializeField]
        private Position2DElememt position;
        [SerializeField]
        private TextSliderInputElement upDown;
        [SerializeField]
        private TextSliderInputElement leftRight;

        protected override void Start()
        {
            panelId = GlobalCanvas.Singleton.SubtitlesPanel.name;
            position.DrawData = DrawPosition;
            // Both sliders are set to percentage with scale 100; the numbers kept here and sent to
            // the editor are fractions such as 0.5.
            upDown.Type = NumberFieldType.Percentage;
            upDown.SetScale(100);
            upDown.DrawData = DrawUpDown;
            leftRight.Type = NumberFieldType.Percentage;
            leftRight.SetScale(100);
            leftRight.DrawData = DrawLeftRight;
        }


        /// <summary>
        /// Loads stored values into the controls only: x is the left-right number and y the up-down
        /// number, and nothing is sent to the editor.
        /// </summary>
        internal void SetData(Position2DType type, float x, float y)
        {
            this.type = type;
            leftRightNum = x;
            upDownNum = y;
            position.SetData(type);
            leftRight.SetValue(x);
            upDown.SetValue(y);
        }

        /// <summary>
        /// Choosing a preset moves the sliders and the subtitle, for example up gives x 0.5 and
        /// y 0.9. Any type not listed keeps the previous numbers.
        /// </summary>
        private void DrawPosition(Position2DType type)
        {
            this.type = type;
            switch (type)
            {
                case Position2DType.center:
                    upDownNum = 0.5f;
                    leftRightNum = 0.5f;
                    break;
                case Position2DType.up:
                    upDownNum = 0.9f;
                    leftRightNum = 0.5f;
                    break;
                case Position2DType.down:
                    upDownNum = 0.1f;
                    leftRightNum = 0.5f;
                    break;
                case Position2DType.left:
                    upDownNum = 0.5f;
                    leftRightNum = 0.1f;
                    break;
                case Position2DType.right:
                    upDownNum = 0.5f;
                    leftRightNum = 0.9f;
                    break;
            }
            // The sliders are updated to match the preset before the editor call, so the controls
            // and the subtitle agree.
            upDown.SetValue(upDownNum);
            leftRight.SetValue(leftRightNum);
            PeldaRelEditor.Editor?.Subtitles?.SetSubtitlePosition(panelId, type, leftRightNum, upDownNum);
        }

        private void DrawUpDown(float value)
        {
            upDownNum = value;
            // The type stays as last chosen even when the numbers no longer match its preset, for
            // example up with y moved from 0.9 to 0.7.
            PeldaRelEditor.Editor?.Subtitles?.SetSubtitlePosition(panelId, type, leftRightNum, upDownNum);
        }

        private void DrawLeftRight(float value)
        {
            leftRightNum = value;
            PeldaRelEditor.Editor?.Subtitles?.SetSubtitlePosition(panelId, type, leftRightNum, upDownNum);          
        }
    }
}
