/*
 * Property holding a bool, identified by the type key "bool".
 */
using ExAsset;
using UnityEngine;

namespace ExAsset
{
    public class HieProperty_bool : Property<bool>
    {
        public override string PropertyType => "bool";
    }
}
