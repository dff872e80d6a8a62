/*
 * Two editable properties over a text style. Property_TextStyle stores its own value and raises
 * onValueChanged from its setter when the value changes. Property_TextStyleEdit relies on the base
 * Value and raises its event only through OnValueChanged.
 */
using System.Windows.Forms;
using PeldaRel.Properties.Core;

namespace PeldaRel.Datas
{
    class Property_TextStyle : Property<TextStyleInfo>
    {
        public override string PropertyName { get; }
        TextStyleInfo value;
        public override TextStyleInfo Value
        {
            get => value; set
            {
                // Assigning an equal value does nothing, so listeners hear only real changes.
                if (value != this.value)
                {
                    this.value = value;
                    onValueChanged.Invoke(value);
                    EvravelDebug.Log("属性改变", "#F00");
                }
            }
        }
        /// <summary>
        /// Raises the event again with the current value, even if nothing changed.
        /// </summary>
        public override void OnValueChanged()
        {
            onValueChanged.Invoke(value);
            EvravelDebug.Log("属性改变", "#F00");
        }

        public UnityTextStyleInfoEvent onValueChanged = new UnityTextStyleInfoEvent();

        public Property_TextStyle(string name)
        {
            this.PropertyName = name;
        }
        /// <summary>
        /// Stores the value directly, so construction raises no event.
        /// </summary>
        public Property_TextStyle(string name, TextStyleInfo textBoxInfo)
        {
            this.PropertyName = name;
            value = textBoxInfo;
        }
    }

    class Property_TextStyleEdit : Property<TextStyleInfo>
    {
        public override string PropertyName { get; }

        public UnityTextStyleInfoEvent onValueChanged = new UnityTextStyleInfoEvent();

        public Property_TextStyleEdit(string name)
        {
            this.PropertyName = name;
            this.Value = new TextStyleInfo();
        }

        public Property_TextStyleEdit(string name, TextStyleInfo textStyleInfo)
        {
            this.PropertyName = name;
            this.Value = textStyleInfo;
        }

        public override void OnValueChanged()
        {
            EvravelDebug.Log($"属性值改变为{Value}", "#F00");
            onValueChanged.Invoke(Value);
        }
    }

}
