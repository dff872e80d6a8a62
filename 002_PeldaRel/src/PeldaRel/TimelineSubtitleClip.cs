/*
 * Ties a subtitle to its timeline clip and the clip's on-screen block. The clip takes its
 * properties from the subtitles module and, after an edit, either retimes the subtitle alone or,
 * when a voice is bound, moves the voice too while keeping its length. The UI block labels itself
 * with the subtitle text and refreshes that label every frame while its panel is active. Deletion
 * goes through the history, so undo restores the subtitle together with its voice binding.
 */
using System.ComponentModel;

using CalraRio.Unity;

using UnityEngine;
using UnityEngine.UI;

using PeldaRel.EditorUI;
using PeldaRel.Properties.Core;
using PeldaRel.Datas;
using PeldaRel.Timelines;
using PeldaRel.UI;
using PeldaRel.UI.Setting;

using static PeldaRelEditor;

namespace PeldaRel
{
    class TimelineSubtitleClip : TimelineClip<Subtitle>, IPropertiesProvider
    {
        /// <summary>
        /// Resolved on every access, so each check in the OnAfterEdit loop calls into the subtitles
        /// module again.
        /// </summary>
        public IProperty[] Properties => Editor.Subtitles.GetProperty(value).Properties;
        public object TargetObject => this;

        public string PropertyPanelName => "字幕片段属性面板";

        public void OnActivePropertiesPanel()
        {
        }

        public void OnDeactivedPropertiesPanel()
        {
        }

        protected override void onSetNewValue()
        {
            StartTime = value.start;
            EndTime = value.end;
        }

        public override void OnAfterEdit()
        {
            //首先检查是否是绑定了语音。Value拥有唯一的记录。
            if (!value.IsVoiceBound())
            {
                //这里需要将老顺序往前拖的时候 将其他的间隔一定比例前移。
                CharacterMotivateHelper.UpdateNewTime(value, StartTime, EndTime);

            }
            else
            {
                //首先找到其对应 语句, 调整对应偏移。
                TTSAudioClip bondvoice = Editor.TTSModule.GetBoundVoice(value.TTSObjectID);
                if (bondvoice == null)
                {
                    EvravelDebug.LogError("获取已绑定语音失败");
                    return;
                }
                // The voice keeps its length and moves to the new start, and the clip end snaps to
                // it; e.g. a 2 s voice at 1–3 s dragged to start 4 becomes 4–6, whatever end the
                // drag left.
                float duration = bondvoice.end - bondvoice.start;
                bondvoice.start = StartTime;
                bondvoice.end = bondvoice.start + duration;
                value.start = bondvoice.start;
                value.end = this.EndTime = bondvoice.end;
                //同时修改绑定语音的时间。

                for (int i = 0, count = Properties.Length; i < count; i++)
                {
                    // The panel's binding property is updated too, so it shows the moved times.
                    if (Properties[i] is Property_VoiceBinding)
                    {
                        var pvb = Properties[i] as Property_VoiceBinding;

                        pvb.Value.StartTime = bondvoice.start;
                        pvb.Value.EndTime = bondvoice.end;

                    }
                }


            }

        }

        protected override void onSetDuration()
        {
        }

        public override void ReloadData()
        {
            ClipName = value.content;
        }

    }

    public class TimelineSubtitleClipUI : TimelineClipUI
    {
        private TimelineSubtitleClip subtitleClip;

        public override string ContentType => "TimelineSubtitleClipUI";
        protected override void onSetTimelineClip()
        {
            subtitleClip = clip as TimelineSubtitleClip;
            if (!TxtLabel)
            {
                TxtLabel = GetComponentInChildren<Text>();
            }

            name = clip.ClipName;
            TxtLabel.text = clip.ClipName;

        }
        /// <summary>
        /// True only while the property panel is active; Update then copies the subtitle text into
        /// the clip name and label every frame, so edits show at once.
        /// </summary>
        bool isLooting;
        private void Update()
        {
            if (isLooting)
            {

                subtitleClip.ClipName = subtitleClip.value.content;
                if (TxtLabel) TxtLabel.text = clip.ClipName;
            }

        }
        public override void UpdateDisplayWhileTimelineRefresh()
        {
            onSetTimelineClip();
        }

        protected override void ApplyNewSizeDelta()
        {
            // Width is the duration times the timeline's Time2Pixels scale; e.g. 1.5 s at 100
            // gives 150 pixels.
            float width = clip.Duration * Editor.TimelineSystem.Time2Pixels;
            Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        }

        protected override IProperty[] GetProperties()
        {
            return Editor.Subtitles.ListPropertiesFor(subtitleClip);

        }

        public override void OnActivePropertiesPanel()
        {
            // Seeks 0.1 s past the start, so the player's time falls inside this subtitle.
            Player.Seek(clip.StartTime + 0.1f);
            isLooting = true;
            Editor.Subtitles.ActivePropertiesMonitor();

        }

        public override void OnDeactivedPropertiesPanel()
        {
            isLooting = false;
            Editor.Subtitles.DeactivePropertiesMonitor();

        }

        public override void DoDelete()
        {
            // Calling Redo on the new record runs the deletion now; the history keeps RedoDelete
            // and UndoDelete for later replays.
            Editor.History.CreateRecord(this, true, false, RedoDelete, UndoDelete).Redo();
        }

        /// <summary>
        /// Voice id removed by the last RedoDelete, or 0 when the subtitle had none.
        /// </summary>
        private int boundVoiceID;

        private bool UndoDelete(Record record)
        {
            // The voice that the delete unbound is bound to the subtitle again, in both modules.
            if (boundVoiceID != 0) subtitleClip.value.TTSObjectID = boundVoiceID;
            Editor.Subtitles.Add(subtitleClip.value);
            if (boundVoiceID != 0) Editor.TTSModule.AddBindVoice(Editor.TTSModule.GetVoiceEntity(boundVoiceID)?.Reference);
            return true;
        }

        private bool RedoDelete(Record record)
        {
            // The voice binding is removed from both modules before the clip, so no binding
            // remains without its subtitle; its id is kept for undo.
            boundVoiceID = 0;
            if (subtitleClip.value.IsVoiceBound())
            {
                boundVoiceID = subtitleClip.value.TTSObjectID;
                Editor.TTSModule.RemoveBoundVoice(subtitleClip.value.TTSObjectID);
                // The returned value is discarded; the call is made before RemoveBoundVoice, which
                // takes no subtitle.
                Editor.Subtitles.GetProperty(subtitleClip.value);
                Editor.Subtitles.RemoveBoundVoice();
            }
            base.DoDelete();
            return true;

        }

        public override void OnDoubleClick()
        {
            base.OnDoubleClick();
            GlobalCanvas.Singleton.OpenSubtitlesWindow();

        }
    }
}
