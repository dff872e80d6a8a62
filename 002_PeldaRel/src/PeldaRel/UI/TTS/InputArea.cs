/*
 * Framework element that builds a text input area inside a coroutine. CreateElements adds an
 * InputFieldUI to a new hoster. It then creates two labels, one for the typed text and a grey
 * italic one that shows the tips as placeholder, and waits for each to build. It hands both to the
 * InputFieldUI and lets it create the real input field and background. Only after that are the
 * value-changed and end-edit events forwarded to onTypingText and onSubmitText.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI.TTS
{
    /// <summary>
    /// 文本框
    /// </summary>
    public class InputArea : UGUIEssential
    {

        public ButtonColorBlock Transition;
        public Sprite background;
        public Action<string> onSubmitText;//提交输入文本方法

        public Action<string> onTypingText;

        protected string tips;

        protected InputFieldUI inputComponent;


        /// <summary>
        /// Both pass straight through to the input field, so they are only usable after
        /// CreateElements has finished initialGraphics.
        /// </summary>
        public UnityEngine.UI.InputField.OnChangeEvent onInputChanged => inputComponent.onInputChanged;
        public UnityEngine.UI.InputField.SubmitEvent onSubmit => inputComponent.onSubmit;

        public ButtonColorBlock SearchIconColors = ButtonColorBlock.Light;

        /// <summary>
        /// Read when the labels are built, so changing it afterwards has no effect.
        /// </summary>
        public int padding = 5;
        public InputArea(string name, string tips, params UGUILayoutOption[] opts) : base(string.IsNullOrEmpty(name) ? "InputField" : name, opts)
        {
            this.tips = tips;
        }

        protected override IEnumerator CreateElements()
        {
            var rect = CreateHoster();
            Element = inputComponent = rect.gameObject.AddComponent<InputFieldUI>();

            var sholderHolder = new Label("Text Label", 13, FontStyle.Normal, 1f, false, TextAnchor.UpperLeft, HorizontalWrapMode.Wrap, VerticalWrapMode.Overflow, null, true, true, new UGUILayoutOption[]
            {
                UGUILayoutOptions.Padding(padding, padding, padding, padding)
            });
            sholderHolder.Parent = this;
            yield return sholderHolder.CheckUI();

            var inputText = new Label(tips, UnityEngine.Color.grey, 13, FontStyle.Italic, 1f, false, TextAnchor.UpperLeft, HorizontalWrapMode.Wrap, VerticalWrapMode.Overflow, null, false, true, new UGUILayoutOption[]
            {
                UGUILayoutOptions.Padding(padding, padding, padding, padding)
            });
            inputText.Parent = this;
            yield return inputText.CheckUI();

            inputComponent.SetComponents(sholderHolder.Text, inputText.Text);
            yield return initialGraphics();
            // Subscribed after initialGraphics because these events belong to the input field that
            // step creates.
            onInputChanged.AddListener((t) =>
            {
                onTypingText?.Invoke(t);
            });
            onSubmit.AddListener((t) =>
            {
                onSubmitText?.Invoke(t);
            });
        }
        /// <summary>
        /// Raises the end-edit event with the current text as if editing had ended, so onSubmitText
        /// is called too.
        /// </summary>
        protected void submitContent()
        {
            inputComponent.onSubmit.Invoke(inputComponent.GetContent());
        }

        /// <summary>
        /// Virtual so subclasses can replace the default graphics; the final yield waits one more
        /// frame.
        /// </summary>
        protected virtual IEnumerator initialGraphics()
        {
            yield return inputComponent.CreateDefaultGraphics(this);
            yield return null;
        }

    }
}
