/*
 * Backs the properties panel of a character dialog clip, with entries for text style, the
 * dialog-box toggle, dialog-box info and voice binding. Renew points the provider at a clip. Edits
 * are written back to the clip's style preset and text, and TouchTimeline then refreshes the
 * character's dialog timeline and seeks to the clip's midpoint. While the panel is open, a monitor
 * hashes the text fields and writes them back on change. Role and a clip must be set before any
 * edit, since data and TouchTimeline read them.
 */
using PeldaRel.Properties;
using System.Collections.Generic;
using System.Linq;
using PeldaRel;
using PeldaRel.Common;
using PeldaRel.Datas;
using PeldaRel.Properties.Core;
using PeldaRel.UI;
using static PeldaRelEditor;

namespace PeldaRel.RoleModule.Properties
{
    /// <summary>
    /// 文本属性参数的提供者
    /// </summary>
    public class RoleDialogPropertiesProvider : IPropertiesProvider
    {
        /// <summary>
        /// The bound-voice entry starts with placeholder data of ID 0; UpdateBoundVoiceProperty
        /// replaces it once a real voice is bound.
        /// </summary>
        public RoleDialogPropertiesProvider()
        {
            textInfo = new TextInfo();
            tInfo = new TextInfoProperty();
            tInfo.Value = textInfo;
            tInfo.onValueChanged.AddListener(OnSetDialogTextInfo);
            displayDialog = new Property_Toggle("显示对话框", true);
            displayDialog.onValueChanged.AddListener(OnSwitchShowDialogToggle);
            dInfo = new DialogInfoProperty();
            bindVoice = new Property_Function("绑定语音", OnClickBindButton);
            VoiceBindingData vbData = new VoiceBindingData(0, 0, 0);
            boundVoice = new Property_VoiceBinding("", vbData);
            boundVoice.OnUnbindVoice.AddListener(OnUnbindVoice);
        }

        TextInfoProperty tInfo;
        Property_Toggle displayDialog;
        DialogInfoProperty dInfo;

        Property_Function bindVoice;
        Property_VoiceBinding boundVoice;

        public string PropertyPanelName => "对话属性面板";

        public object TargetObject { get; set; }


        TextInfo textInfo;
        CharacterDialogContent dialogContent;

        /// <summary>
        /// 供内部使用的绑定在各项目上的文字样式
        /// </summary>
        DialogRoleStylePreset data
        {
            // Read through dialogContent on every access, so it needs Renew to have run first.
            get => dialogContent.data;
        }

        DataMonitor _txtinfo_monitor;
        internal CharacterBehaviour Role { get; set; }
        internal CharacterDialogContent CurrentClip => dialogContent;

        /// <summary>
        /// 当该提供者负责的面板被激活时触发
        /// </summary>
        public void OnActivePropertiesPanel()
        {
            EvravelDebug.Log("开启属性监控", "#F00");

            // The hash covers font size, color, style, alignment and content but not Font, so a
            // font-only change does not trigger onTextDataChanged.
            _txtinfo_monitor = DataStatusMonitor.Monitoring(()=> 
            {
                var tinfo = tInfo.Value;
                return MixHashUtil.MixHash(
                    MixHashUtil.MixHash(
                        MixHashUtil.MixHash(
                            MixHashUtil.MixHash(tinfo.fontSize, tinfo.fontColor),
                            tinfo.style),
                        tinfo.align),
                    tinfo.Content);
            }, onTextDataChanged);
        }

        public IProperty[] Properties
        {
            // Rebuilt on every read. Dialog info appears only while the box is displayed. The
            // voice entry is rebuilt when the clip's bound ID differs from the cached one.
            get
            {
                List<IProperty> list = new List<IProperty>();
                list.Add(tInfo);
                list.Add(displayDialog);
                if (dialogContent.IsDisplayDialogBox)
                    list.Add(dInfo);

                if(!dialogContent.IsVoiceBound())
                {
                    list.Add(bindVoice);
                }
                else
                {
                    if(dialogContent.BoundVoiceID != boundVoice.Value.ID)
                    {
                        UpdateBoundVoiceProperty();
                    }
                    list.Add(boundVoice);
                }
                return list.ToArray();
            }
        }

        /// <summary>
        /// 根据目标剪辑对本对象进行重新分配赋值
        /// </summary>
        internal void Renew(PeldaRel.Timelines.TimelineCharacterDialog.SubmoduleDialogClip clip)
        {
            // The text property is filled from the clip's style and text. tcenter is the clip's
            // midpoint, so a clip from 2 s to 6 s gives 4.
            TargetObject = clip;
            dialogContent = clip.value;
            tInfo.Value = new TextInfo()
            {
                align = data.textAlign,
                Content= clip.value.text,
                Font = data.FontInfo,
                fontColor = data.fontColor,
                fontSize = data.fontSize,
                style = data.FontStyle,
            };
            displayDialog.Value = dialogContent.IsDisplayDialogBox;
            dInfo.Value = new DialogInfo(clip);
            dInfo.Value.stateChanged = TouchTimeline;
            tcenter = (clip.EndTime + clip.StartTime)/ 2f;
        }

        public void Renew(CharacterDialogContent dialogContent)
        {
            // Unlike the clip overload, this leaves tInfo unchanged.
            TargetObject = dialogContent;
            this.dialogContent = dialogContent;
            displayDialog.Value = dialogContent.IsDisplayDialogBox;
            dInfo.Value = new DialogInfo(dialogContent);
            dInfo.Value.stateChanged = TouchTimeline;
            tcenter = (dialogContent.start + dialogContent.end) / 2f;

        }


        void onTextDataChanged()
        {
            // Writes every text field, including content and font, back to the clip.
            data.fontSize = tInfo.Value.fontSize;
            data.textAlign = tInfo.Value.align;
            dialogContent.text = tInfo.Value.Content;
            data.fontColor = tInfo.Value.fontColor;
            data.FontStyle = tInfo.Value.style;
            data.FontInfo = tInfo.Value.Font;
            TouchTimeline();
        }

        /// <summary>
        /// 设置对话信息
        /// </summary>
        /// <param name="textInfo"></param>
        private void OnSetDialogTextInfo(TextInfo textInfo)
        {
            // Writes only style fields; the text content is left to onTextDataChanged.
            data.FontInfo = textInfo.Font;
            data.fontSize = textInfo.fontSize;
            data.fontColor = textInfo.fontColor;
            data.FontStyle = textInfo.style;
            data.textAlign = textInfo.align;
            TouchTimeline();
        }

        void OnSwitchShowDialogToggle(bool isOn)
        {
            dialogContent.IsDisplayDialogBox = isOn;
            TouchTimeline();
            // The panel is refreshed so Properties runs again and the dialog-info entry appears or
            // disappears.
            Editor.PropertiesDrawer.RefreshPanel();
        }

        /// <summary>
        /// 当请求绑定语音的时候
        /// </summary>
        private void OnClickBindButton()
        {
            GlobalCanvas.Singleton.VoiceBindingPanel.BindVoice(CurrentClip, OnBindVoice);
        }

        /// <summary>
        /// 成功绑定语音后
        /// </summary>
        /// <param name="voiceData"></param>
        void OnBindVoice(TTSAudioClip voiceData)
        {
            // The bound voice is registered with both the role center and the TTS module.
            Editor.RoleCenter.AddBindVoice(voiceData);
            Editor.TTSModule.AddBindVoice(voiceData);
        }

        private void OnUnbindVoice(VoiceBindingData value)
        {
            Editor.RoleCenter.RemoveBoundVoice();
            Editor.TTSModule.RemoveBoundVoice(value.ID);
        }

        void UpdateBoundVoiceProperty()
        {
            // If the TTS module has no voice for this ID, an error message is shown and the
            // previous entry is kept.
            var boundVoice = Editor.TTSModule.GetBoundVoice(dialogContent.BoundVoiceID);
            if (boundVoice == null)
            {
                GlobalCanvas.Message("更新已绑定语音属性失败", MessageType.Error);
                return;
            }
            var vbData = new VoiceBindingData(dialogContent.BoundVoiceID, boundVoice.start, boundVoice.end);
            // The new entry needs its unbind listener wired again, because it replaces the object
            // that had it.
            this.boundVoice = new Property_VoiceBinding(boundVoice.AudioName, vbData);
            this.boundVoice.OnUnbindVoice.AddListener(OnUnbindVoice);
        }

        float tcenter;
        internal void TouchTimeline()
        {
            // Seeks to the clip midpoint stored by Renew, so the edited dialog is visible right
            // away.
            Role.ReferenceTimeline.dialogTimeline.Touch();
            Role.DialogCtrl.Seek(tcenter);
        }

        /// <summary>
        /// 当该提供者负责的面板被关闭时触发
        /// </summary>
        public void OnDeactivedPropertiesPanel() => _txtinfo_monitor?.Kill();
    }
}
