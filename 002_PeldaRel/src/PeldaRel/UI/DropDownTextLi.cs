/*
 * A dropdown row that also copies the option's OptionName into its label text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PeldaRel.UI
{
    public class DropDownTextLi : DropDownLi
    {
        [SerializeField]
        public Text label;

        public override void SetOption<T>(T value) {
            base.SetOption(value);
            label.text = value.OptionName;
        }
    }
}
