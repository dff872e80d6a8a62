/*
 * Holds a color in a private field that starts as white. Every set stores the value and invokes
 * OnValueChanged, even when the color has not changed.
 */
using Evravel;
using TMPro;
using UnityEngine;

namespace ExAsset
{
    public class HieProperty_Color : Property<UnityEngine.Color>
    {
        private Color m_Color = UnityEngine.Color.white;

        public override string PropertyType => "color";

        public HieProperty_Color()
        {
            Get = () => m_Color;
            Set = (value) =>
            {
                m_Color = value;
                OnValueChanged?.Invoke();
            };
        }
    }
}
