/*
 * Pooled row in a voice binding list that shows one TTSAudioClip's text and its start–end time,
 * with select, play and stop buttons that report to the owning scroll view. Through
 * IObjectPoolObject, Prepare shows the row and Recycle hides it and clears its selection and play
 * state. Initialize then binds a clip and positions the row. Play and stop swap which of the two
 * buttons is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using PeldaRel;

namespace PeldaRel.UI.TTS
{

    internal class UnbindVoiceItemUI : UIElement, IObjectPoolObject
    {
        [SerializeField] private VoiceBindingScrollViewUI scrollView;
        [SerializeField] private Button select;
        [SerializeField] private Button play;
        [SerializeField] private Button stop;
        [SerializeField] private Text voiceText;
        [SerializeField] private Text timeRange;
        [SerializeField] private Image unselectFlag;
        [SerializeField] private Image selectFlag;
        [SerializeField] private Image selectBox;

        internal TTSAudioClip voiceData;

        public void OnInstantiate()
        {
            EvravelDebug.Log("实例化一个未绑定语音项");
        }

        public void Prepare()
        {
            gameObject.SetActive(true);
        }

        public void Recycle()
        {
            gameObject.SetActive(false);
            Deselect();
            ResetPlayButton();
        }

        /// <summary>
        /// Clears the selection for the new clip but leaves the play buttons as they are; Recycle
        /// resets those.
        /// </summary>
        internal void Initialize(Vector2 position, TTSAudioClip voiceData)
        {
            this.voiceData = voiceData;
            name = voiceData.AudioName;
            Rect.anchoredPosition = position;

            voiceText.text = voiceData.content;

            string startTimeStr = StringHelper.GetTimeStringMS(voiceData.start);
            string endTimeStr = StringHelper.GetTimeStringMS(voiceData.end);
            timeRange.text = startTimeStr + " - " + endTimeStr;

            Deselect();
        }

        protected override void Start()
        {
            select.onClick.AddListener(OnSelectVoice);
            play.onClick.AddListener(OnPlayVoice);
            stop.onClick.AddListener(OnStopVoice);
        }

        /// <summary>
        /// Marks this row first, then passes its clip to the scroll view.
        /// </summary>
        private void OnSelectVoice()
        {
            Select();
            scrollView.SelectVoice(voiceData);
        }

        /// <summary>
        /// Select and Deselect toggle the box and the flag and set the unselected flag's tint to
        /// one of two fixed colours.
        /// </summary>
        internal void Select()
        {
            selectBox.gameObject.SetActive(true);

            unselectFlag.color = new Color(0.015686275f, 0.5882353f, 1);
            selectFlag.gameObject.SetActive(true);
        }

        internal void Deselect()
        {
            selectBox.gameObject.SetActive(false);

            unselectFlag.color = new Color(0.34117648f, 0.34117648f, 0.34117648f);
            selectFlag.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the stop button before asking the scroll view to play this clip.
        /// </summary>
        private void OnPlayVoice()
        {
            EvravelDebug.Log("播放语音" + voiceData.AudioName);

            SetPlayButton();
            scrollView.PlayVoice(voiceData);
        }

        private void OnStopVoice()
        {
            EvravelDebug.Log("停止语音" + voiceData.AudioName);

            ResetPlayButton();
            scrollView.StopVoice();
        }

        internal void SetPlayButton()
        {
            play.gameObject.SetActive(false);
            stop.gameObject.SetActive(true);
        }

        internal void ResetPlayButton()
        {
            play.gameObject.SetActive(true);
            stop.gameObject.SetActive(false);
        }
    }
}
