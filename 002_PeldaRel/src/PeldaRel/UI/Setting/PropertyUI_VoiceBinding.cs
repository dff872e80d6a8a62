/*
 * A row showing one voice binding of a Property_VoiceBinding. SetData displays the binding's
 * start–end time. Play looks up the voice entity by ID in the editor's TTS module and previews its
 * clip through a shared AudioClipUtilPreviewer, while stop and unbind stop that preview. The play
 * and stop buttons swap visibility while a clip plays, and the previewer callback swaps them back.
 * If the row is given new data while it holds a voice entity, Update stops playback on the next
 * frame, and disabling the row also stops it.
 */
using PeldaRel.Audio;
using PeldaRel.Datas;
using PeldaRel.Properties;
using PeldaRel.Properties.Core;
using static PeldaRelEditor;
using UnityEngine;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Item/VoiceBindingItem")]
    class PropertyUI_VoiceBinding : BaseItem<Property_VoiceBinding>
    {
        [SerializeField]
        private SettingIconButton playButton, stopButton,unbindButton;
        [SerializeField]
        private TextElement voiceTime;

        private AudioClipUtilPreviewer audioPreviewer;
        private VoiceBindingData value;
        private AudioBehaviourLocalTTS voiceEntity;

        protected override void OnEnable()
        {
            ResetPlayButton();
        }

        /// <summary>
        /// This is set when SetData runs on a row that already had data, meaning the row is being
        /// reused; it is cleared by Play or once Update has stopped playback.
        /// </summary>
        bool isResetData = false;
        public override void SetData(IProperty property)
        {
            if (value != null)
            {
                isResetData = true;
            }
            base.SetData(property);
            value = Property.Value;
            string start = StringHelper.GetTimeStringMS(value.StartTime);
            string end = StringHelper.GetTimeStringMS(value.EndTime);
            string time = start+" - "+end;
            voiceTime.SetText(time);
        }

        protected override void Start()
        {
            InitListener();
            // The anchors and the pivot are all placed at (1,1), the top-right corner of the
            // parent.
            Rect.anchorMax=Rect.anchorMin=Rect.pivot=Vector2.one;
            audioPreviewer = AudioClipUtilPreviewer.GetAudioPreviewer();
        }

        protected override void InitListener()
        {
            playButton.OnClick=OnPlayButtonClicked;
            stopButton.OnClick = OnStopPlaying;
            unbindButton.OnClick =OnUnbindButtonClicked;
        }

        private void Update()
        {
            IsVoiceDataChange();
        }
        private void IsVoiceDataChange()
        {
            // A voice entity exists only after Play has been pressed at least once, so a row that
            // never played skips the stop.
            if (voiceEntity!=null && isResetData)
            {
                isResetData = false;
                OnStopPlaying();
            }
        }

        private void OnPlayButtonClicked()
        {
            isResetData = false;
            // The entity is looked up again on each click, so it always follows the binding's
            // current ID.
            voiceEntity = Editor.TTSModule.GetVoiceEntity(value.ID);
            if (voiceEntity == null)
            {
                GlobalCanvas.Message("播放语音失败", MessageType.Error);
                return;
            }

            EvravelDebug.Log($"播放语音{value.ID}");
            // ResetPlayButton is registered as the previewer callback before playing, so the
            // previewer can bring back the play button.
            audioPreviewer.SetPreviewCallback(ResetPlayButton);
            audioPreviewer.Play(voiceEntity.audioSource.clip, 1);
            playButton.gameObject.SetActive(false);
            stopButton.gameObject.SetActive(true);
        }
        private void OnStopPlaying()
        {
            EvravelDebug.Log($"停止语音{value.ID}");
            audioPreviewer.Stop();
        }
        private void OnUnbindButtonClicked()
        {
            EvravelDebug.Log($"解绑语音{value.ID}", "#0F0");
            if (voiceEntity != null)
            {
                OnStopPlaying();
            }
            // The binding data is passed to the property's unbind handler, then the timeline is
            // marked dirty and the properties panel is rebuilt, which may rebind or discard this
            // row.
            Property.OnUnbindVoice.Invoke(value);
            Editor.TimelineGUI.SetDirty();
            Editor.PropertiesDrawer.RefreshPanel();
        }
        private void ResetPlayButton()
        {
            playButton.gameObject.SetActive(true);
            stopButton.gameObject.SetActive(false);
        }
        protected override void OnDisable()
        {
            if (voiceEntity!=null)
            {
                OnStopPlaying();
            }
        }
    }
}
