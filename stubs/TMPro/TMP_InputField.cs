// Stand-in for TextMesh Pro's input field (TMPro.TMP_InputField): holds its text and shows it in
// its text component; there is no caret or keyboard input, so nobody types or submits here.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }

        string m_Text = "";
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public TMP_Text textComponent { get; set; }
        public TMP_FontAsset fontAsset { get; set; }
        public Color caretColor { get; set; } = Color.black;
        public Color selectionColor { get; set; } = new Color(0.66f, 0.81f, 1f, 0.75f);

        /// <summary>True while the field takes input, between ActivateInputField and DeactivateInputField.</summary>
        public bool isFocused { get; private set; }

        public string text
        {
            get => m_Text;
            set
            {
                m_Text = value ?? "";
                if (textComponent != null) textComponent.text = m_Text;
            }
        }

        public void ActivateInputField() => isFocused = true;

        public void DeactivateInputField(bool clearSelection = false) => isFocused = false;
    }
}
