/*
 * Wraps a standard UnityEngine.UI.InputField for InputArea. SetComponents must run first to supply
 * the text and placeholder labels. CreateDefaultGraphics then waits a frame, adds the input field,
 * wires those labels to it, and adds a sliced background image whose tints come from the
 * InputArea's Transition colours. The event properties and GetContent read the input field, so
 * they work only after CreateDefaultGraphics has added it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.TTS
{
    public class InputFieldUI :UnityGUIFramework.Essential.Interactable
    {
        private Text txtComponent;
        private Text placeHolder;
        private UnityEngine.UI.InputField inputComponent;
        private InputArea Component;
        private Image mainGraphic;
        public UnityEngine.UI.InputField.OnChangeEvent onInputChanged => inputComponent.onValueChanged;
        public UnityEngine.UI.InputField.SubmitEvent onSubmit => inputComponent.onEndEdit;

        public Text TextComponent => txtComponent;
        public Text PlaceHolder => placeHolder;
        public UnityEngine.UI.InputField Input => inputComponent;
        public Image BackgroundImage => mainGraphic;
        internal IEnumerator CreateDefaultGraphics(InputArea inputField)
        {
            yield return null;
            inputComponent = this.gameObject.AddComponent<UnityEngine.UI.InputField>();
            Component = inputField;
            inputComponent.textComponent = txtComponent;
            inputComponent.placeholder = placeHolder;
            inputComponent.characterLimit = 820;
            // Input is capped at 820 characters, and Enter inserts a newline instead of ending the
            // edit.
            inputComponent.lineType = UnityEngine.UI.InputField.LineType.MultiLineNewline;

            mainGraphic = this.gameObject.AddComponent<Image>();
            mainGraphic.sprite = inputField.background;
            mainGraphic.type = Image.Type.Sliced;
            var buttonColorBlock = Component.Transition;
            // Selected shares the pressed (Actived) colour, and tints fade over 0.125 seconds.
            inputComponent.colors = new ColorBlock
            {
                disabledColor = buttonColorBlock.Deactived,
                normalColor = buttonColorBlock.Normal,
                highlightedColor = buttonColorBlock.Hovered,
                pressedColor = buttonColorBlock.Actived,
                selectedColor = buttonColorBlock.Actived,
                fadeDuration = 0.125f,
                colorMultiplier = 1f
            };
            // The background takes no raycasts itself but is still the transition target, so the
            // state tints are drawn on it.
            mainGraphic.raycastTarget = false;
            inputComponent.targetGraphic = mainGraphic;
        }
        public void SetComponents(Text txt,Text placeHolder)
        {
            txtComponent = txt;
            this.placeHolder = placeHolder;
        }

        public string GetContent()
        {
            return inputComponent.text;
        }

    }
}
