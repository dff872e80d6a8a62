/*
 * Holds the timeline zoom controls and two overlay wrappers. TimelineScalingBlock feeds slider
 * values to the editor's TimelineSystem as the timeline scale, and its two buttons jump the slider
 * to its ends. TimelineHoveredBlock and TimelineSelectedBlock load their overlay prefabs under the
 * parent rect and forward Trace calls to them. Both hide the overlay for camera clips.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using PeldaRel.UI;
using System.Collections;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using PeldaRel.Timelines;
using Button = UnityEngine.UI.Button;

namespace PeldaRel.EditorUI
{
    public class TimelineScalingBlock : RectMonoBehaviour
    {
        [SerializeField]
        private Button minimal;
        [SerializeField]
        private Button maxmal;
        [SerializeField]
        private Slider slider;
        protected override void Start()
        {
            minimal.onClick.AddListener(setMinimal);
            maxmal.onClick.AddListener(setMaxmal);
            // Set before the listener is added, so the starting value of 1 is not pushed to the
            // timeline system.
            slider.value = 1;
            slider.onValueChanged.AddListener(sliderValueChanged);
        }

        /// <summary>
        /// Logs instead of scaling while the editor or its timeline system is not available.
        /// </summary>
        private void sliderValueChanged(float value)
        {
            var ts = PeldaRelEditor.Editor?.TimelineSystem;
            if(ts != null)
            {
                ts.SetTimelineScale(value);
            }
            else
            {
                EvravelDebug.LogError("Timeline system is not ready.");
            }
        }

        /// <summary>
        /// Changing slider.value goes through onValueChanged, so the scale itself is applied by
        /// sliderValueChanged.
        /// </summary>
        private void setMaxmal()
        {
            slider.value = slider.maxValue;
        }

        private void setMinimal()
        {
            slider.value = slider.minValue;
        }
    }
    public class TimelineHoveredBlock : UGUILayout
    {
        private TimelineHoveredBlockUI block;
        protected override IEnumerator CreateElements()
        {
            Element = block = UIMgr.Load<TimelineHoveredBlockUI>(Parent.Rect);
            yield return NOD();
            UpdateGUIOptions();
        }
        internal void Trace(TimelineClipUI clipui)
        {
            // Camera clips get no hover frame: the block is told to trace null, which hides it.
            if(clipui is TimelineCameraClipUI)
            {
                block?.trace(null);
                return;
            }
            // block stays null until CreateElements has loaded it, so Trace calls made earlier do
            // nothing.
            block?.trace(clipui);
        }
    }
    public class TimelineSelectedBlock : UGUILayout
    {
        private TimelineSelectedBlockUI block;
        protected override IEnumerator CreateElements()
        {
            Element = block = UIMgr.Load<TimelineSelectedBlockUI>(Parent.Rect);
            yield return NOD();
            UpdateGUIOptions();
        }
        internal void Trace(TimelineClipUI clipui)
        {
            // As in TimelineHoveredBlock, a camera clip clears the selection frame instead of
            // showing it.
            if (clipui is TimelineCameraClipUI)
            {
                block?.trace(null);
                return;
            }
            block?.trace(clipui);
        }
    }
}
