/*
 * A text button with no background that raises onClick on every pointer press and has no active
 * flag. SetText also renames the GameObject to the label.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI.TTS
{
    [Alias(prefabName = "EditorUI/TTSUI/TextNotBgButton")]
    public class TextNotBgButtonBlock : Interactable
    {
        [SerializeField] protected Text text;
        [SerializeField] protected RectTransform rect; 
        public void SetText(string label)
        {
            this.name = label; 
            text.text = label;
        }
        public void SetSize(Vector2 size)
        {
            rect.sizeDelta = size;
        }
        protected override void onPointerDown()
        {
            onClick?.Invoke();
        }
        public void SetColor(Color color) { text.color = color; }
        public UnityEvent onClick = new UnityEvent();

    }
}
