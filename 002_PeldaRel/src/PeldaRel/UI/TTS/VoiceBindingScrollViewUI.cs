/*
 * Draw rebuilds the rows from pooled items. SelectVoice and PlayVoice deselect or reset the other
 * rows. The confirm button passes the selected voice to Panel.Bind. Panel must be set before
 * Start, which hooks the close button to it.
 */
using System.Collections.Generic;
using PeldaRel.Audio;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.TTS
{
    /// <summary>
    /// View of the voice-binding window: one pooled row per unbound voice, stacked from the top;
    /// a row can be selected and played, and the confirm button binds the selected voice.
    /// </summary>
    internal class VoiceBindingScrollViewUI : UIElement
    {
        [SerializeField] private RectTransform content;
        [SerializeField] private UnbindVoiceItemUI prefab;
        [SerializeField] private Button confirm;
        [SerializeField] private Button close;

        internal VoiceBindingPanel Panel;

        private ObjectPool<UnbindVoiceItemUI> pool;
        private readonly List<UnbindVoiceItemUI> displayedItems = new List<UnbindVoiceItemUI>();
        private TTSAudioClip selected;
        private AudioClipUtilPreviewer previewer;

        protected override void Awake()
        {
            base.Awake();
            // The pool is made in Awake, so Draw can run before this object's Start.
            pool = ObjectPool<UnbindVoiceItemUI>.Create(prefab, content);
        }

        protected override void Start()
        {
            base.Start();
            previewer = AudioClipUtilPreviewer.GetAudioPreviewer();
            confirm.onClick.AddListener(OnConfirm);
            close.onClick.AddListener(Panel.Close);
        }

        internal void Draw(List<TTSAudioClip> voices)
        {
            foreach (var item in displayedItems)
            {
                pool.Push(item);
            }
            displayedItems.Clear();
            // Every redraw drops the selection, so confirm does nothing until a row is picked
            // again.
            selected = null;

            // Rows are stacked by the prefab's height: with 40-unit rows, row 2 sits at y = -80,
            // and three rows make the content 120 tall.
            float height = prefab.Rect.rect.height;
            for (int i = 0; i < voices.Count; i++)
            {
                var item = pool.Pop();
                item.Initialize(new Vector2(0, -i * height), voices[i]);
                displayedItems.Add(item);
            }
            content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, voices.Count * height);
        }

        /// <summary>
        /// Only one row stays selected.
        /// </summary>
        internal void SelectVoice(TTSAudioClip voice)
        {
            selected = voice;
            foreach (var item in displayedItems)
            {
                // Rows are matched to the voice by reference; the chosen row itself is left
                // untouched here.
                if (item.voiceData != voice) item.Deselect();
            }
        }

        internal void PlayVoice(TTSAudioClip voice)
        {
            // If there is no entity for the voice's ObjectID, an error message is shown and no row
            // changes.
            var entity = PeldaRelEditor.Editor.TTSModule.GetVoiceEntity(voice.ObjectID);
            if (entity == null)
            {
                GlobalCanvas.Message("播放语音失败", MessageType.Error);
                return;
            }
            foreach (var item in displayedItems)
            {
                if (item.voiceData != voice) item.ResetPlayButton();
            }
            // The voice must have a displayed row; Find returns null otherwise.
            var row = displayedItems.Find(item => item.voiceData == voice);
            previewer.SetPreviewCallback(row.ResetPlayButton);
            previewer.Play(entity.audioSource.clip, 1);
        }

        internal void StopVoice()
        {
            // previewer is set in Start, so before then this does nothing.
            previewer?.Stop();
        }

        private void OnConfirm()
        {
            if (selected == null) return;
            Panel.Bind(selected);
        }
    }
}
