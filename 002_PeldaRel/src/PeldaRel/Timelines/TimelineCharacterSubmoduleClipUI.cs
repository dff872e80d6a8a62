/*
 * Base view for character-submodule clips, with dialog, emotion and main variants. The base sets a
 * clip's width from its duration and the timeline scale, names its GameObject from the content
 * type and clip name, and forwards double-clicks to the nearest parent character timeline UI. The
 * dialog and emotion variants set their label from the record's text or emotion, finding the label
 * lazily among their children.
 */
using UnityEngine; 
using PeldaRel.EditorUI;
using PeldaRel.UI;

namespace PeldaRel.Timelines
{
    public class TimelineCharacterSubmoduleClipUI : TimelineClipUI, IDoubleClickResponsor
    {
        private string m_ContentType;
        public override string ContentType => m_ContentType;


        protected override void ApplyNewSizeDelta()
        {
            // Width is the duration times Time2Pixels, so a duration of 2 at a scale of 100 gives
            // 200 pixels.
            clip.PixelWidth = clip.Duration * PeldaRelEditor.Editor.TimelineSystem.Time2Pixels;
            base.ApplyNewSizeDelta();
        }

        protected override void onSetTimelineClip()
        {
            // With a null clip, the clip-name part of the name is empty.
            name = $"{ContentType} (sub-{clip?.ClipName})";
        }

        public override void UpdateDisplayWhileTimelineRefresh()
        {

            // The base refresh only renames the object. The dialog variant overrides it to reload
            // its label instead.
            onSetTimelineClip();
        }

        internal void SetContentType(string contentType)
        {
            this.m_ContentType = contentType;
        }

        public override void OnDoubleClick()
        {
            // The search starts at this object itself and then moves up through its parents.
            var up = GetComponentInParent<TimelineCharacterUI>();
            if (up != null)
            {
                up?.TouchDoubleClickedClip(this);
            }
            else
            {
                EvravelDebug.LogError(name + " 无法响应双击事件: 父级处理器不存在");
            }
        }
    }


    #region 角色交互
    class TimelineCharacterSubmoduleClipUI_Dialog : TimelineCharacterSubmoduleClipUI
    {
        protected new TimelineCharacterDialog.SubmoduleDialogClip Clip => clip as TimelineCharacterDialog.SubmoduleDialogClip;


        protected override void onSetTimelineClip()
        {
            base.onSetTimelineClip();
            ReloadTitle();
        }

        public void ReloadTitle()
        {
            // Unity's bool check treats a destroyed label as missing, so it is searched for again.
            if (!TxtLabel) TxtLabel = GetComponentInChildren<UnityEngine.UI.Text>();
            if (TxtLabel)
            {
                var cc = Clip?.value;
                if (cc != null)
                {
                    TxtLabel.text = $"对话-{cc.text}";
                }
                else TxtLabel.text = "未知对话内容";
            }
        }

        public override void UpdateDisplayWhileTimelineRefresh()
        {
            ReloadTitle();
        }

        public override void DoDelete()
        {
            base.DoDelete();
            // The dialog timeline is refreshed after the base deletion runs.
            PeldaRelEditor.Editor.RoleCenter.RefreshDialogTimeline();

        }
    }

    class TimelineCharacterSubmoduleClipUI_Emotion : TimelineCharacterSubmoduleClipUI
    {
        protected new SubmoduleEmotionClip Clip => clip as SubmoduleEmotionClip;
        protected override void onSetTimelineClip()
        {
            base.onSetTimelineClip();
            // Uses the same lazy label lookup as the dialog view, and shows the unknown text when
            // the clip has no record.
            if (!TxtLabel) TxtLabel = GetComponentInChildren<UnityEngine.UI.Text>();
            if (TxtLabel)
            {
                var cc = Clip?.value;
                if (cc != null)
                {
                    TxtLabel.text = $"表情-{cc.emotion}";
                }
                else TxtLabel.text = "未知表情内容";
            }
        }
    }



    internal class TimelineCharacterSubmoduleClipUI_Main : TimelineCharacterSubmoduleClipUI
    {

    }

    #endregion
}
