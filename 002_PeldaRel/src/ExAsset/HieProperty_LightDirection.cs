/*
 * Float property with type key "lightdir", edited as an angle from 0 to 360.
 */
using UnityEngine;

namespace ExAsset
{

    public class HieProperty_LightDirection : Property<float>
    {
        public override string PropertyType => "lightdir";
    }

}
