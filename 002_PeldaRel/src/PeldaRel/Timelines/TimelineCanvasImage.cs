/*
 * Graphic timeline for an image, using an image clip and a name shortened by VisionHelper.Ellipsis
 * to 15.
 */
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.EditorUI;
using PeldaRel.Module.Core;
using PeldaRel.Properties.Core;
using PeldaRel.UI;
namespace PeldaRel.Timelines
{
    public class TimelineCanvasImage : TimelineCanvasGraphic
    {
        private TimelineCanvasClipImage imageClip;

        public VisionImageBehaviour Image { get; }

        public TimelineCanvasImage(VisionImageBehaviour img)
        {
            source = Image = img;
            Name = VisionHelper.Ellipsis("图片-" + img.Clip.GetDisplayText(), 15);
            imageClip = new TimelineCanvasClipImage();
            SetNewClip(imageClip);
            // The image's Min and Max are taken from the clip's size range.
            Image.Min = imageClip.Size.Min;
            Image.Max = imageClip.Size.Max;
        }
    }
}
