/*
 * Float property with type key "lightheight", edited in the range 0 to 180.
 */
using UnityEngine;

namespace ExAsset
{
    public class HieProperty_LightHeight : Property<float>
    {
        public override string PropertyType => "lightheight";
    }
}
