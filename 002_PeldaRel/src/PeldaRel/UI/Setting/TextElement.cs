/*
 * An untyped, label-only setting element: the serialized label is written to the UI Text on Start,
 * and SetText updates both the field and the display.
 */
using UnityEngine;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Element/LabelSetting")]
    public class TextElement : BaseElement
    {
        [SerializeField]
        protected string label;
        [SerializeField]
        protected UnityEngine.UI.Text text;
        protected override void Start()
        {
            SetText(label);
        }

        public void SetText(string label)
        {
            this.label = label;
            text.text = label;
        }
    }
}
