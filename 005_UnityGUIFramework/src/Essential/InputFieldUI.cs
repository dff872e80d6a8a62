/*
 * Holds the pieces of a text-entry element and, in CreateDefaultGraphics, adds the Unity
 * InputField and a sliced background Image to its own GameObject. SetComponents must run first,
 * because the Text and placeholder it stores are assigned to the InputField there. The events and
 * GetContent read that InputField, so they fail before it exists. The background's tint colours
 * come from the owning InputField's Transition block.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
namespace UnityGUIFramework.Essential
{
    public class InputFieldUI : Interactable
    {
        Text txtComponent;
        Text placeHolder;
        Button submitButton;
        UnityEngine.UI.Image mainGraphic;
        UnityEngine.UI.InputField inputComponent;
        InputField Component;

        public UnityEngine.UI.InputField.OnChangeEvent onInputChanged
        {
            get
            {
                return inputComponent.onValueChanged;
            }
        }
        /// <summary>
        /// Mapped to end-of-edit, so it fires whenever editing finishes, not only on an explicit
        /// submit.
        /// </summary>
        public UnityEngine.UI.InputField.SubmitEvent onSubmit
        {
            get
            {
                return inputComponent.onEndEdit;
            }
        }

        public Text TextComponent
        {
            get
            {
                return txtComponent;
            }
        }

        public Text PlaceHolder
        {
            get
            {
                return placeHolder;
            }
        }
        public UnityEngine.UI.InputField Input
        {
            get
            {
                return inputComponent;
            }
        }

        public UnityEngine.UI.Image BackgroundImage
        {
            get
            {
                return mainGraphic;
            }
        }


        internal IEnumerator CreateDefaultGraphics(Essential.InputField inputField)
        {
            yield return null;
            //7.构造背景
            inputComponent = this.gameObject.AddComponent<UnityEngine.UI.InputField>();
            Component = inputField;

            inputComponent.textComponent = txtComponent;
            inputComponent.placeholder = placeHolder;

            mainGraphic = gameObject.AddComponent<UnityEngine.UI.Image>();
            mainGraphic.sprite = inputField.background;
            mainGraphic.type = UnityEngine.UI.Image.Type.Sliced;

            // Deactived maps to disabled, Normal to normal, Hovered to highlighted, and Actived to
            // both pressed and selected, with an eighth-second fade.
            var colors = Component.Transition;

            inputComponent.colors = new ColorBlock
            {
                disabledColor = colors.Deactived,
                normalColor = colors.Normal,
                highlightedColor = colors.Hovered,
                pressedColor = colors.Actived,
                selectedColor = colors.Actived,
                fadeDuration = .125f,
                colorMultiplier = 1
            };
            // The background takes no raycasts but is the target graphic, so the colour block
            // tints it.
            mainGraphic.raycastTarget = false;
            inputComponent.targetGraphic = mainGraphic;
        }

        public void SetComponents(Text txt, Text placeHolder, Button submit)
        {
            this.txtComponent = txt;
            this.placeHolder = placeHolder;
            this.submitButton = submit;
        }

        public string GetContent()
        {
            return inputComponent.text;
        }
    }
}
