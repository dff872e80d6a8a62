/*
 * String property that, when built from a TMP_Text, reads and writes that component's text; it
 * asks for a taller row of 132.
 */
using ExAsset;
using TMPro;
using UnityEngine;

namespace ExAsset
{
    public class HieProperty_Text : Property<string>
    {
        public HieProperty_Text()
        {

        }
        public HieProperty_Text(TMP_Text txt)
        {
            Get = () => { return txt.text; };
            Set = str => { txt.text = str; };
        }

        public override string PropertyType => "string";
        public override int Height => 132;
    }
}
