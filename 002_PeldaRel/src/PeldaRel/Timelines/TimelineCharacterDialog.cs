/*
 * Manages a character's dialog records as timeline clips. It either selects the record under a
 * time or creates one in the free gap there, copying its style from the last record, and then
 * opens its properties panel. Selection goes through the editor's selection. Half a second later
 * the player seeks to the clip's middle and the property drawer gets the record's provider. Each
 * clip wraps a record plus a dialog properties provider. After an edit, a clip either retimes its
 * record or, when a voice is bound, moves the voice and keeps the voice's length.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PeldaRel.Datas;
using PeldaRel.EditorUI;
using PeldaRel.Properties.Core;
using PeldaRel.RoleModule.Properties;
using static PeldaRelEditor;
using Font = FontInfo;

namespace PeldaRel.Timelines
{

    /// <summary>
    /// 角色的对话管理
    /// </summary>
    public class TimelineCharacterDialog : TimelineCharacterSubmodule<CharacterDialogContent>
    {


        public TimelineCharacterDialog(CharacterBehaviour role) : base(role)
        {

        }

        public override TimelineClipUI GetPrefab()
        {
            return GetRoleSubmodulePrefab<TimelineCharacterSubmoduleClipUI_Dialog>();
        }

        public override void AddButtonClick()
        {
            // The new dialog starts 0.05 s after the preferred add time.
            float begin = preferAddItemTime + 0.05f;
            CreateOrSelectDialogs(begin);
        }


        /// <summary>
        /// 这里创建一个基础的子模块: 角色的对话内容 
        /// 用于丰富角色的行为方式.
        /// </summary>
        internal void CreateOrSelectDialogs(float startTime = -1f)
        {
            if (startTime < 0) startTime = Player.Time.time;
            var dialogContents = Role.ReferenceFile.GetContents<CharacterDialogContent>();

            // Test returns the record covering startTime, if there is one. It also outputs the
            // previous record's end and the next record's start, which bound the range a new
            // record is fitted into.
            CharacterDialogContent testedClip = ClipRangeHelper.Test(dialogContents, startTime,
                out var prevClipEnd, out var nextClipBegin) as CharacterDialogContent;
            // 如果存在, 选择它
            if (testedClip != null)
            {
                PeldaRelEditor.Editor.Selection.Select(MakeSelect(testedClip));
            }
            // 如果不存在, 创建它 
            else
            {
                float begin = startTime;
                // A new dialog defaults to one second, so a start of 4.0 gives an end of 5.0,
                // before Adjust fits it to the neighbouring range.
                float end = startTime + 1f;

                testedClip = new CharacterDialogContent
                {
                    start = begin,
                    end = end,
                };
                ClipRangeHelper.Adjust(testedClip, new RangeF { Min = prevClipEnd, Max = nextClipBegin });

                // The first dialog gets a fixed offset of (0, 100). Any later dialog copies its
                // style from the last entry in the list.
                if (dialogContents.Count > 0)
                {
                    ApplyLastDialogContent(dialogContents, testedClip);
                }
                else
                {
                    testedClip.data.offset = new Vector2(0, 100);
                }
                dialogContents.Add(testedClip);
                PeldaRelEditor.Editor.Selection.Select(MakeSelect(testedClip));
                TryUpdateViewVirtual();
            }

            // 无论如何, 都显示它的属性 
            CoroutineProcessor.Begin(() => TouchProperties(testedClip), 0.5f);

        }

        /// <summary>
        /// Copies dialog ID, colours, offset, alignment, font style and size, scale, angle,
        /// position, show and hide scripts, and font info from the last record. It requires a
        /// non-empty list whose last entry is a dialog record. Strings are duplicated with
        /// string.Copy, and the font info is rebuilt as a new object rather than shared. A null
        /// script is left unset on the new record.
        /// </summary>
        private void ApplyLastDialogContent(List<CharacterClipRange> dialogContents, CharacterDialogContent newDialogContent)
        {
            int count = dialogContents.Count;
            var last = (dialogContents[count - 1] as CharacterDialogContent).data;
            var newly = newDialogContent.data;

            newly.dialogID = string.Copy(last.dialogID);
            newly.dialogColor = last.dialogColor;
            newly.offset = last.offset;
            newly.fontColor = last.fontColor;
            newly.textAlign = last.textAlign;
            newly.FontStyle = last.FontStyle;
            newly.fontSize = last.fontSize;
            newly.dialogLocalScale = last.dialogLocalScale;
            newly.dialogAngle = last.dialogAngle;
            newly.dialogPos = last.dialogPos;
            if (last.showDialogScript != null)
            {
                newly.showDialogScript = string.Copy(last.showDialogScript);
            }
            if (last.hideDialogScript != null)
            {
                newly.hideDialogScript = string.Copy(last.hideDialogScript);
            }
            newly.FontInfo = new Font
            {
                DisplayName = string.Copy(last.FontInfo.DisplayName),
                FontName = string.Copy(last.FontInfo.FontName),
                FontFile = string.Copy(last.FontInfo.FontFile),
                thumbnail = string.Copy(last.FontInfo.thumbnail),
                uid = last.FontInfo.uid,
                DefaultSize = last.FontInfo.DefaultSize
            };
        }

        protected override void Delete(CharacterDialogContent value)
        {
            base.Delete(value);
            // After 0.25 s the character seeks to the playhead time, so its displayed dialogs are
            // re-evaluated without the deleted one.
            CoroutineProcessor.Begin(() =>
            {
                Role.Seek(Player.Time.time);
            }, 0.25f, "清理Dialog显示内容");
        }

        internal void Touch()
        {
            // Increments the version counter before rebuilding the visible clips.
            version++;
            UpdateVirtualView();
        }

        private void TouchProperties(CharacterDialogContent cliped)
        {
            // Seeks to the record's midpoint, so a 2.0 to 3.0 record seeks to 2.5. It then makes
            // the editor's property drawer show this record's provider.
            Player.Seek((cliped.start + cliped.end) / 2);
            var provider = PeldaRelEditor.Editor.RoleCenter.GetDialogProperties(cliped, Role);
            PeldaRelEditor.Editor.PropertiesDrawer.Provider = provider;
        }
         
        /// <summary>
        /// 此处对每个实现进行更新 
        /// </summary>
        protected override TimelineClip<CharacterDialogContent> CreateFrom(CharacterDialogContent item)
        {
            // The clip is built directly rather than through the generic helper because its
            // constructor needs the role to fetch a properties provider.
            return new SubmoduleDialogClip(Role, item) { StartTime = item.start, EndTime = item.end, Parent = this };
        }


        /// <summary>
        /// 修改对话内容文本 
        /// </summary>
        internal void EditDialog(TimelineCharacterSubmoduleClipUI_Dialog dialogclip)
        {
            EvravelDebug.Log("EditDialog");
        }

        /// <summary>
        /// 查找与对话数据对应的时间片段
        /// </summary>
        internal SubmoduleDialogClip GetClip(CharacterDialogContent clipData)
        {
            // Clips are matched by reference, not by equal content. Entries that are not dialog
            // clips become null in this list.
            var dialogClips = TimelineClips.Select(clip => clip as SubmoduleDialogClip).ToList();
            int count = dialogClips.Count;
            for (int i = 0; i < count; i++)
            {
                if (ReferenceEquals(dialogClips[i].value, clipData))
                {
                    return dialogClips[i];
                }
            }
            return null;
        }




        /// <summary>
        /// Acts as a properties provider itself by delegating to a dialog provider that it fetches
        /// once, at construction.
        /// </summary>
        public class SubmoduleDialogClip : TimelineClip<CharacterDialogContent>, IPropertiesProvider<CharacterDialogContent>, IPropertiesProvider
        {
            RoleDialogPropertiesProvider relative;


            public SubmoduleDialogClip(CharacterBehaviour role, CharacterDialogContent clip)
            {
                this.value = clip;
                this.Role = role;

                relative = PeldaRelEditor.Editor.RoleCenter.GetDialogProperties(this, Role);
            }


            public CharacterDialogContent Target => value;
            public IProperty[] Properties => relative.Properties;

            public object TargetObject => value;

            public CharacterBehaviour Role { get; internal set; }
            public string PropertyPanelName => "对话框属性面板";

            protected override void onSetNewValue()
            {
                EvravelDebug.Tips("onSetNewValue", "#F00");
            }

            public override void OnAfterEdit()
            {
                // 1. 无绑定语音, 直接用自己的设置 
                if (!value.IsVoiceBound())
                {
                    CharacterMotivateHelper.UpdateNewTime(value, StartTime, EndTime);
                    return;
                }
                var boundVoice = PeldaRelEditor.Editor.TTSModule.GetBoundVoice(value.BoundVoiceID);
                if (boundVoice is null)
                {
                    EvravelDebug.LogError("获取已绑定语音失败");
                    return;
                }
                // With a bound voice, the voice keeps its length and moves to the clip's new
                // start. For example, a 1.5 s voice with a clip dragged to 4.0 gives 4.0 to 5.5
                // for the voice, the record and the clip's end.
                float duration = boundVoice.end - boundVoice.start;
                boundVoice.start = StartTime;
                boundVoice.end = boundVoice.start + duration;
                value.start = boundVoice.start;
                value.end = EndTime = boundVoice.end;

                // Every voice-binding property is updated so that its panel shows the moved times.
                int count = Properties.Length;
                for (int i = 0; i < count; i++)
                {
                    if (Properties[i] is Property_VoiceBinding)
                    {
                        // 2, 更新服带绑定语音的属性内容 
                        var vb = Properties[i] as Property_VoiceBinding;
                        vb.Value.StartTime = boundVoice.start;
                        vb.Value.EndTime = boundVoice.end;
                    }
                }

            }


            public override void ReloadData()
            {
                ClipName = value.text;
            }

            public void OnActivePropertiesPanel()
            {
                // Seeks 0.1 s into the clip, then rebinds the provider to this clip and role
                // before activating it.
                Player.Seek(StartTime + 0.1f);
                relative.Renew(this);
                relative.Role = Role;
                relative.OnActivePropertiesPanel();
            }
            public void OnDeactivedPropertiesPanel()
            {
                relative.OnDeactivedPropertiesPanel();
            }
        }
    }
}
