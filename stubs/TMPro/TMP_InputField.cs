// Stand-in for TextMesh Pro's input field (TMPro.TMP_InputField): holds its text and raises its
// events; there is no caret or keyboard input.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        string m_Text = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public TMP_Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public TMP_FontAsset fontAsset { get; set; }
        public Color caretColor { get; set; } = Color.black;
        public Color selectionColor { get; set; } = new Color(0.66f, 0.81f, 1f, 0.75f);
        public bool isFocused { get; private set; }

        public string text
        {
            get => m_Text;
            set
            {
                var v = value ?? "";
                if (v == m_Text) return;
                m_Text = v;
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }

        public void ActivateInputField() => isFocused = true;
        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(m_Text);
        }
    }
}
