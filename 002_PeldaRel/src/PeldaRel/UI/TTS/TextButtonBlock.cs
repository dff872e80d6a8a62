/*
 * A text button that tints its background by pointer state and raises onClick on press, but only
 * while active. Start hooks DrawState to the inherited graphic-state event. SetBgColor supplies
 * the three tints, which default to white, and shows the idle one at once. Setting IsActivate dims
 * both text and background to alpha 0.4 or restores 1, and while inactive neither tint changes nor
 * clicks fire.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI.TTS
{
    [Alias(prefabName = "EditorUI/TTSUI/TextButton")]
    public class TextButtonBlock : Interactable
    {
        [SerializeField] protected Image background;
        [SerializeField] protected Text text;
        protected override void Start()
        {
            onGraphicStateChanged.AddListener(DrawState);
        }
        void DrawState(GraphicState state)
        {
            // While inactive the current color, including the 0.4 alpha from IsActivate, is left
            // as it is.
            if (!isActivate)
                return;
            switch (state)
            {
                case GraphicState.None:
                    background.color = noneBgColor;
                    break;
                case GraphicState.OnOver:
                    background.color = overBgColor;
                    break;
                case GraphicState.OnDown:
                    background.color = downBgColor;
                    break;
                default:
                    break;
            }
        }
        internal void SetBgColor(Color noneColor, Color overColor, Color DownColor)
        {
            noneBgColor = noneColor;
            overBgColor = overColor;
            downBgColor = DownColor;
            // This replaces any alpha set by SetAlpha with the idle color's own alpha.
            background.color = noneBgColor;
        }
        internal void SetText(string label, Color color)
        {
            text.text = label;
            text.color = color;
        }
        internal void SetText(string label)
        {
            text.text = label;
        }
        protected virtual void SetAlpha(float value)
        {
            // Only the alpha channel changes and RGB is kept; for example, deactivating turns an
            // opaque red into red at alpha 0.4.
            text.color = new Color(text.color.r, text.color.g, text.color.b, value);
            background.color = new Color(background.color.r, background.color.g, background.color.b, value);
        }
        public UnityEvent onClick = new UnityEvent();
        Color overBgColor = Color.white, noneBgColor = Color.white, downBgColor = Color.white;
        protected bool isActivate = true; 
        protected override void onPointerDown()
        {
            if (isActivate)
            {
                onClick.Invoke();
            }
        }
        public bool IsActivate { get { return isActivate; } set { isActivate = value; if (isActivate) { SetAlpha(1); } else { SetAlpha(0.4f); } } }
        /// <summary>
        /// The preferred width is truncated, so 87.9 becomes 87.
        /// </summary>
        public int textWidth { get { return (int)(text.preferredWidth); } }
    }
}
