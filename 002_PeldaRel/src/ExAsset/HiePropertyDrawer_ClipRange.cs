/*
 * Edits the start and end times of a ClipRange through two number fields. Each edit writes into
 * the clip held by the property, then repairs the pair so that end stays after start.
 */
namespace ExAsset
{
    using CalraRio;
    using UnityEngine;

    public class HiePropertyDrawer_ClipRange : PropertyDrawer<HieProperty_ClipRange>
    {
        [SerializeField]
        HiePropertyDrawer_NumberField timeStart;
        [SerializeField]
        HiePropertyDrawer_NumberField timeEnd;

        /// <summary>
        /// Assigning clip.start and clip.end through this property compiles only because ClipRange
        /// is a reference type, so edits change the very object the property holds.
        /// </summary>
        private ClipRange clip => reference.refenceClip;

        public TimeLineGUISample ActiveTimeline { get; private set; }

        private void Start()
        {
            timeStart.OnValueChanged.AddListener(onStartTimeChanged);
            timeEnd.OnValueChanged.AddListener(onEndTimeChanged);
        }

        private void onEndTimeChanged(float endTime)
        {
            clip.end = endTime;
            OnUpdateClipTime();
        }

        private void onStartTimeChanged(float startTime)
        {
            clip.start = startTime;
            OnUpdateClipTime();
        }

        /// <summary>
        /// Equal times push end 0.1 later, so start 2 and end 2 become 2 to 2.1. A start after the
        /// end swaps the two, so start 5 and end 3 become 3 to 5. The number fields are not
        /// rewritten here.
        /// </summary>
        private void OnUpdateClipTime()
        {
            if (clip.start == clip.end) //固定秒数
            {
                clip.end = clip.start + 0.1f;
            }
            else if(clip.start > clip.end)
            {
                var tmp = clip.end;
                clip.end = clip.start;
                clip.start = tmp;
            }
        }

        public override void SetProperty(HieProperty_ClipRange property)
        {
            this.reference = property;

            timeEnd.Value = this.clip.end;
            timeStart.Value = this.clip.start;
        }
    }

    /// <summary>
    /// The type argument is unused; the clip is kept in refenceClip.
    /// </summary>
    public class HieProperty_ClipRange : Property<ClipRange>
    {
        public ClipRange refenceClip { get;private set; }

        public override string PropertyType => "cliprange";

        public HieProperty_ClipRange(ClipRange clip)
        {
            this.refenceClip = clip;
        }
    }
}
