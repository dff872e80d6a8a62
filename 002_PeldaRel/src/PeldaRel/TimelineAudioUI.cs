/*
 * Timeline UI for audio: each clip block is labelled from its clip name and given a width from its
 * duration, with a 10 pixel minimum.
 */
using Evravel.AnimizRest;
using UnityGUIFramework.Core;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using static PeldaRelEditor;
using PeldaRel.Timelines;
using PeldaRel.EditorUI;

namespace PeldaRel
{
    public class TimelineAudioUI : TimelineUI
    {
        public const string GenericContentType = "TimelineAudio";
    }


    public class TimelineAudioClip : TimelineClipUI
    {
        public override string ContentType { get => "TimelineAudioClip"; }
        protected override void onSetTimelineClip()
        {
            if (TxtLabel == null)
            {
                TxtLabel = GetComponentInChildren<Text>();
            }
            // The label Text is found once among the children and cached; when one exists, the
            // GameObject is renamed to match the label.
            if (TxtLabel)
            {
                this.name = TxtLabel.text = $"音频-{clip.ClipName}";
            }
        }
        protected override void ApplyNewSizeDelta()
        {
            var width = clip.Duration * Editor.TimelineSystem.Time2Pixels;
            // At 100 pixels per second, a 0.05 s clip gives a width of 5, which is raised to 10.
            if (width < 10f)
            {
                width = 10f;
            }
            this.Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        }

        public override void UpdateDisplayWhileTimelineRefresh()
        {
            onSetTimelineClip();
        }
    }
}
