/*
 * Supplies the property panel for the selected subtitle: a text-style property plus either a
 * bind-voice button or the bound voice's details. GetProperties refills the shared TextInfo from
 * the module's global font settings and the clip content each time the panel asks. While the panel
 * is active, a monitor hashes the text settings; on a change the content is written back to the
 * clip, the font settings go to the module and the subtitle player re-seeks. Binding and unbinding
 * a voice update both the subtitles and TTS modules.
 */
using PeldaRel.Properties;
using TMPro;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using PeldaRel.Common;
using PeldaRel.Datas;
using PeldaRel.EditorUI;
using PeldaRel.Module;
using PeldaRel.Properties.Core;
using PeldaRel.UI;
using PeldaRel.UI.Setting;

using static PeldaRelEditor;

namespace PeldaRel
{
    class SubtitlesProperties : IPropertiesProvider, IPanelObserver
    {
        SubtitlesModule subtitlesModule;

        TextInfoProperty textInfoProperty;
        Property_Function bindVoice;
        Property_VoiceBinding boundVoice;

        PropertiesApply applyor;
        public SubtitlesProperties()
        {
            // The same TextInfo instance is shared by the applier and the property, so panel edits
            // reach UpdateValue and the monitor hash.
            TextInfo info = new TextInfo();
            applyor = new PropertiesApply(info, this);
            textInfoProperty = new TextInfoProperty(applyor);
            textInfoProperty.Value = info;
            bindVoice = new Property_Function("绑定语音", OnClickBindVoice);
            // Placeholder binding with ID 0, replaced by UpdateBoundVoiceProperty once the clip
            // has a voice.
            VoiceBindingData data = new VoiceBindingData(0, 0, 0);
            boundVoice = new Property_VoiceBinding("", data);
            boundVoice.OnUnbindVoice.AddListener(OnUnbindVoice);
        }

        public object TargetObject => this;

        public string PropertyPanelName => "字幕属性面板";

        public IProperty[] Properties => GetProperties();

        private class PropertiesApply : TextInfoApplyor
        {
            SubtitlesProperties srtp;

            public PropertiesApply(TextInfo info, SubtitlesProperties srtp) : base(info)
            {
                this.srtp = srtp;
            }

            public override void UpdateValue()
            {
                //注释这行将导致TEXT内容无法刷新。
                srtp.currentClip.content = info.Content;
                // Writes straight to the TMP_Text given through renew, so renew must have been
                // called before any edit.
                srtp.tmp_text.text = this.info.Content;

                EvravelDebug.LogError("内容发生了变化. ");
            }


        }

        public Subtitle Current
        {
            get => currentClip;
            set => currentClip = value;
        }
        /// <summary>
        /// Set through Current; GetProperties, the monitor callback and the voice handlers all read
        /// it, so it must be set before the panel is shown.
        /// </summary>
        Subtitle currentClip;


        IProperty[] GetProperties()
        {
            // Resolved on the first call and cached; OnSubtitlePropertyChanged relies on this
            // having run.
            if (subtitlesModule == null) subtitlesModule = Editor.Subtitles;


            textInfoProperty.Value.Font = (subtitlesModule.GlobalSubtitleFontData.font);
            textInfoProperty.Value.fontSize = subtitlesModule.GlobalSubtitleFontData.size;
            textInfoProperty.Value.fontColor = subtitlesModule.GlobalSubtitleFontData.color;
            textInfoProperty.Value.style = subtitlesModule.GlobalSubtitleFontData.fontStyle;
            textInfoProperty.Value.Content = currentClip.content;

            //混合字体属性、讯飞语音绑定属性。

            if (Current.TTSObjectID == 0)
            {
                // A subtitle whose voice ID is 0 gets the bind button instead of the binding
                // details.
                return new IProperty[] { textInfoProperty, bindVoice };
            }
            else if (Current.TTSObjectID != boundVoice.Value.ID)
            {
                // An ID different from the cached binding causes a rebuild; e.g. after binding
                // voice 7, the first call compares 7 with the placeholder's 0 and rebuilds, while
                // later calls reuse it.
                UpdateBoundVoiceProperty();
                return new IProperty[] { textInfoProperty, boundVoice };

            }
            else
            {
                return new IProperty[] { textInfoProperty, boundVoice };

            }
        }

        public void RefreshPanel()
        {
            Editor.PropertiesDrawer.RefreshPanel();
        }
        internal void renew(TMP_Text text)
        {
            tmp_text = text;
        }
        TMP_Text tmp_text;
        public void deactiveMonitor()
        {
            OnDeactivedPropertiesPanel();
        }

        public void activeMonitor()
        {
            OnActivePropertiesPanel();
        }
        DataMonitor propertyMonitor;
        public void OnActivePropertiesPanel()
        {
            EvravelDebug.Log("开始监测字幕属性", "#0F0");
            // The lambda folds font uid, size, colour, style, alignment and content into one hash
            // and is handed to DataStatusMonitor with the change callback; the monitor is kept so
            // deactivation can kill it.
            propertyMonitor = DataStatusMonitor.Monitoring(() =>
                    {
                        TextInfo info = textInfoProperty.Value;
                        return info.Font.uid.MixHash(info.fontSize)
                                    .MixHash(info.fontColor)
                                    .MixHash(info.style)
                                    .MixHash(info.align)
                                    .MixHash(info.Content);
                    },
                    OnSubtitlePropertyChanged);

        }

        public void OnDeactivedPropertiesPanel()
        {
            // Null-conditional, so deactivating before any activation does nothing.
            propertyMonitor?.Kill();

        }
        private void OnSubtitlePropertyChanged()
        {
            EvravelDebug.Log("更新字幕属性", "#0F0");

            FontStats stats = new FontStats();
            stats.font = textInfoProperty.Value.Font;
            stats.size = textInfoProperty.Value.fontSize;
            stats.color = textInfoProperty.Value.fontColor;
            stats.fontStyle = textInfoProperty.Value.style;

            //更新内容。。。

            currentClip.content = textInfoProperty.Value.Content;

            subtitlesModule.SetFontStats(PropertyPanelName, stats);

            // Re-seeks the subtitle player to the player's current time after the new settings are
            // stored.
            subtitlesModule.SRTPlayer.Seek(Player.Time.time);


        }
        private void OnClickBindVoice()
        {
            GlobalCanvas.Singleton.VoiceBindingPanel.BindVoice(currentClip, OnBindVoice);


        }
        void OnBindVoice(TTSAudioClip voiceData)
        {

            Editor.Subtitles.AddBindVoice(voiceData);
            Editor.TTSModule.AddBindVoice(voiceData);

        }
        void OnUnbindVoice(VoiceBindingData value)
        {
            Editor.Subtitles.RemoveBoundVoice();
            Editor.TTSModule.RemoveBoundVoice(value.ID);

        }

        /// <summary>
        /// 通常在选中时触发更新。
        /// </summary>
        void UpdateBoundVoiceProperty()
        {
            TTSAudioClip bondvoice = Editor.TTSModule.GetBoundVoice(currentClip.TTSObjectID);
            if (bondvoice == null)
            {
                // On failure the previous boundVoice stays in place, and GetProperties still
                // returns it.
                GlobalCanvas.Message("更新已绑定语音属性失败", MessageType.Error);
                return;
            }

            VoiceBindingData data = new VoiceBindingData(currentClip.TTSObjectID, bondvoice.start, bondvoice.end);
            // A new property object is built each time, so the unbind listener has to be attached
            // again.
            boundVoice = new Property_VoiceBinding(bondvoice.AudioName, data);
            boundVoice.OnUnbindVoice.AddListener(OnUnbindVoice);
        }

        /// <summary>
        /// Maps a TextAnchor to a TextMeshPro alignment; any value not listed falls back to
        /// MidlineJustified.
        /// </summary>
        TextAlignmentOptions convertAlign(TextAnchor align)
        {
            switch (align)
            {
                case TextAnchor.UpperLeft: return TextAlignmentOptions.TopLeft;
                case TextAnchor.UpperCenter: return TextAlignmentOptions.TopJustified;
                case TextAnchor.UpperRight: return TextAlignmentOptions.TopRight;
                case TextAnchor.MiddleLeft: return TextAlignmentOptions.MidlineLeft;
                case TextAnchor.MiddleCenter: return TextAlignmentOptions.Midline;
                case TextAnchor.MiddleRight: return TextAlignmentOptions.MidlineRight;
                case TextAnchor.LowerLeft: return TextAlignmentOptions.BottomLeft;
                case TextAnchor.LowerCenter: return TextAlignmentOptions.BottomJustified;
                case TextAnchor.LowerRight: return TextAlignmentOptions.BottomRight;
                default: return TextAlignmentOptions.MidlineJustified;

            }
        }
    }
}
