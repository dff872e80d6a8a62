using System;
using System.Collections;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.TTS
{
    /// <summary>
    /// The window that binds a subtitle to one of the project's voices that no subtitle uses yet.
    /// It is built hidden and shown by BindVoice.
    /// </summary>
    public class VoiceBindingPanel : UGUILayout
    {
        private VoiceBindingScrollViewUI view;
        private Action<TTSAudioClip> onBind;

        public VoiceBindingPanel(string name, params UGUILayoutOption[] options) : base(name, options)
        {
        }

        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                Element = view = UIMgr.Load<VoiceBindingScrollViewUI>(Parent.Rect);
                view.Panel = this;
                UpdateGUIOptions();
                SetVisible(false);
            }
        }

        /// <summary>
        /// Lists the unbound voices; the one the user confirms goes to onBind.
        /// </summary>
        public void BindVoice(ClipRange clip, Action<TTSAudioClip> onBind)
        {
            this.onBind = onBind;
            view.Draw(PeldaRelEditor.Editor.TTSModule.GetUnbindVoices());
            SetVisible(true);
        }

        internal void Bind(TTSAudioClip voice)
        {
            Close();
            onBind?.Invoke(voice);
        }

        internal void Close()
        {
            view.StopVoice();
            SetVisible(false);
        }
    }
}
