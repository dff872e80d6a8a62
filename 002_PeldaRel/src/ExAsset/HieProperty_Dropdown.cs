/*
 * String property whose value is one of the Options texts, typed "enum".
 */
using ExAsset;
using UnityEngine;

namespace ExAsset
{
    public class HieProperty_Dropdown : Property<string>
    {
        public override string PropertyType => "enum";
        public string[] Options { get; set; }
    }
}
