/*
 * A typed setting element with a text label: the serialized label is shown on Start, and Value is
 * a plain stored property that subclasses set before reporting.
 */
using UnityEngine;

namespace PeldaRel.UI.Setting
{
    public class TextElement<T> : BaseElement<T>
    {
        [SerializeField]
        protected string label;
        [SerializeField]
        protected UnityEngine.UI.Text text;

        protected override T Value { get; set; }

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
