/*
 * Shows blink records as fixed-size clips with a constant label, and offers create, auto-fill and
 * clear actions that change the character's blink list directly. Each of these actions refreshes
 * both this row and the main character timeline.
 */
using PeldaRel.EditorUI;
using static PeldaRelEditor;

namespace PeldaRel.Timelines
{
    /// <summary>
    /// 角色眨眼时间线 
    /// </summary>
    public class TimelineCharacterBlink : TimelineCharacterSubmodule<CharacterBlink>
    {

        public TimelineCharacterBlink(CharacterBehaviour role) : base(role)
        {
        }

        protected override TimelineClip<CharacterBlink> CreateFrom(CharacterBlink item)
        {
            var clip = base.CreateFrom(item);
            // Blink clips cannot be resized by dragging, so their length stays as created.
            clip.ResizeAble = false;
            clip.ClipName = "眨眼";
            return clip;
        }

        public override TimelineClipUI GetPrefab()
        {
            return GetRoleSubmodulePrefab<TimelineCharacterSubmoduleClipUI_Blink>();
        }


        public void CreateBlinkOptions(float time = -1f)
        {
            // A non-negative time also becomes the new mark, so later calls without a time reuse
            // it. Each blink lasts 0.1 s, so a mark of 3.0 gives a blink from 3.0 to 3.1.
            if (time < 0) time = this.marktime;
            else marktime = time;
            Role.ReferenceFile.GetContents<CharacterBlink>().Add(
                 new CharacterBlink() { start = marktime, end = marktime + 0.1f }
                 );
            onTimelineGUIChanged();
        }

        internal void FillAll()
        {
            Role.BlinkCtrl.AddAutoBlink();
            onTimelineGUIChanged();
        }

        internal void ClearAll()
        {
            Role.ReferenceFile.GetContents<CharacterBlink>().Clear();
            onTimelineGUIChanged();
        }


        private void onTimelineGUIChanged()
        {
            TryUpdateViewVirtual();
            Role.ReferenceTimeline.mainTimeline.UpdateVirtualView();
        }
        /// <summary>
        /// This row has no add button, and blinks come only from the methods above.
        /// </summary>
        protected override bool ShouldCreateAddButton => false;

    }
}
