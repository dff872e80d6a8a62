using System;
using System.Collections.Generic;
using UnityEngine;

namespace QualaDex.Serializable
{
    [Serializable]
    public class NamedColor
    {
        public string name;
        public Color color = Color.white;
    }

    /// <summary>
    /// A named set of colours, read by key. A missing key logs a warning and reads as white.
    /// </summary>
    [CreateAssetMenu(fileName = "ColorProfile", menuName = "Evravel/Color Profile")]
    public class ColorProfile : ScriptableObject
    {
        public List<NamedColor> colors = new List<NamedColor>();

        public Color this[string key]
        {
            get
            {
                foreach (var item in colors)
                {
                    if (item.name == key) return item.color;
                }
                Debug.LogWarning($"colour '{key}' not in profile '{name}'");
                return Color.white;
            }
        }
    }
}
