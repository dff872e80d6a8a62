/*
 * Graphic timeline for a text element, using a text clip and the text, shortened by
 * VisionHelper.Ellipsis to 15, as its name.
 */
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.EditorUI;
using PeldaRel.Module.Core;
using PeldaRel.Properties.Core;
using PeldaRel.UI;
namespace PeldaRel.Timelines
{
    public class TimelineCanvasText : TimelineCanvasGraphic
    {
        private VisionTextBehaviour txt;
        private TimelineCanvasClipText textClip;

        public TimelineCanvasText(VisionTextBehaviour txt)
        {
            this.source = this.txt
            = txt;
            Name = VisionHelper.Ellipsis("文本-" + txt.TextData.Text, 15);
            textClip = new TimelineCanvasClipText();
            SetNewClip(textClip);
            // The text's Min and Max come from the clip's size range.
            txt.Min = textClip.Size.Min;
            txt.Max = textClip.Size.Max;
        }
    }
}
