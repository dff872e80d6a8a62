/*
 * Builds a text-entry element from a host with an InputFieldUI, a right-anchored submit button,
 * and two labels for the typed text and the placeholder. InputFieldUI then attaches the Unity
 * InputField and the background. Creation runs as a coroutine, and each child is awaited through
 * CheckUI before its size or Text is read. Typed text and end-of-edit are relayed to the
 * onTypingText and onSubmitText delegates.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityGUIFramework.Core;
namespace UnityGUIFramework.Essential
{
    public class InputField : UGUIEssential
    {
        public ButtonColorBlock Transition = ButtonColorBlock.Default;
        public Sprite background;
        public ButtonColorBlock SearchIconColors = ButtonColorBlock.Light;

        public System.Action<string> onSubmitText;
        public System.Action<string> onTypingText;

        InputFieldUI inputComponent;
        string placeHolder;
        Sprite submitIcon;
        /// <summary>
        /// Reaches through InputFieldUI to the Unity InputField, which exists only after
        /// initialGraphics has run; reading it earlier throws.
        /// </summary>
        public UnityEngine.UI.InputField.OnChangeEvent onInputChanged
        {
            get
            {
                return inputComponent.onInputChanged;
            }
        }
        public UnityEngine.UI.InputField.SubmitEvent onSubmit
        {
            get
            {
                return inputComponent.onSubmit;
            }
        }

        Label placeHolderText;
        public string PlaceHolderString
        {
            get
            {
                return placeHolder;
            }
            // Stores the text for later creation and, once the placeholder label exists, updates
            // it live.
            set
            {
                placeHolder = value;
                if (placeHolderText != null && placeHolderText.Element)
                {
                    placeHolderText.Text.text = value;
                }
            }
        }
        public int padding = 5;
        public InputField(string name, Sprite searchIcon = null, string placeHolder = "Please ...", params UGUILayoutOption[] opts)
            : base(string.IsNullOrEmpty(name) ? "InputField" : name, opts)
        {
            this.placeHolder = placeHolder;
            submitIcon = searchIcon;
        }

        protected override IEnumerator CreateElements()
        {
            //6.构造 Input
            Element = inputComponent = CreateHoster().gameObject.AddComponent<InputFieldUI>();
            //7.子元素：搜索按钮

            Button submitBtn = new Button("", submitIcon, submitContent, Vector2.zero, false)
            {
                Foreground = SearchIconColors,
                Transition = ButtonColorBlock.Transparent,
                Parent = this,
            };
            yield return submitBtn.CheckUI();

            // Anchors and pivot sit at the right middle, and the button is then moved left by
            // padding, so it hugs the right edge.
            submitBtn.Rect.anchorMax = submitBtn.Rect.anchorMin = submitBtn.Rect.pivot = new Vector2(1, 0.5f);
            submitBtn.Rect.anchoredPosition = Vector2.left * padding;

            // The button's width is added to the labels' second padding value so text stops before
            // the button. With padding 5 and a 24-wide button, the padding arguments are (5, 29,
            // 5, 5).
            int right = (int)submitBtn.Rect.rect.width;
            Label txt = new Label("Text Label", 13, FontStyle.Normal, 1, false, TextAnchor.MiddleLeft, UnityEngine.HorizontalWrapMode.Overflow, UnityEngine.VerticalWrapMode.Truncate, null, true, true,
                UGUILayoutOptions.Padding(padding, padding + right, padding, padding))
            {
                Parent = this,
            };
            yield return txt.CheckUI();
            Label t2 = new Label(placeHolder, Color.grey, 13, FontStyle.Italic, 1, false, TextAnchor.MiddleLeft, UnityEngine.HorizontalWrapMode.Overflow, UnityEngine.VerticalWrapMode.Truncate,null,false,true,
                UGUILayoutOptions.Padding(padding, padding + right, padding, padding))
            {
                Parent = this,
            };
            yield return t2.CheckUI();
            placeHolderText = t2;

            // Must come before initialGraphics, which wires these Text components into the Unity
            // InputField.
            inputComponent.SetComponents(txt.Text, t2.Text, submitBtn);
            yield return initialGraphics();

            // Listeners are added only after initialGraphics because these events live on the
            // Unity InputField created there.
            onInputChanged.AddListener(t => {
                onTypingText?.Invoke(t);
            });
            onSubmit.AddListener(t =>
            {
                onSubmitText?.Invoke(t);
            });


        }
        void submitContent()
        {
            // Raises the end-edit event by hand with the current text, so the submit button
            // reaches onSubmitText the same way as finishing an edit.
            inputComponent.onSubmit.Invoke(inputComponent.GetContent());
        }

        protected virtual IEnumerator initialGraphics()
        {

            yield return inputComponent.CreateDefaultGraphics(this);
            yield return null;
        }
    }
}
