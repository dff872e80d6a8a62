/*
 * Wraps a text field with a hint label shown only while the field is empty. Text goes to
 * RefreshValue on every change and again when editing ends, so listeners receive the final value
 * twice.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using InputField = UnityEngine.UI.InputField;
namespace PeldaRel.UI.Setting
{
    public class SettingInputArea : Interactable
    {

        [SerializeField]
        InputField input;
        [SerializeField]
        Text tips;

        public Action<string> RefreshValue;
        protected override void Start()
        {
            input.onEndEdit.AddListener(DrawEnd);
            input.onValueChanged.AddListener(DrawText);
        }
        private void DrawEnd(string value)
        {
            RefreshValue?.Invoke(value);
        }

        private void DrawText(string value)
        {
            tips.gameObject.SetActive(string.IsNullOrEmpty(value));
            RefreshValue?.Invoke(value);
        }
        /// <summary>
        /// Assigning a different input.text raises onValueChanged, which also reaches RefreshValue.
        /// </summary>
        public void SetText(string text)
        {
            input.text = text;
            tips.gameObject.SetActive(string.IsNullOrEmpty(text));
        }
    }
}
