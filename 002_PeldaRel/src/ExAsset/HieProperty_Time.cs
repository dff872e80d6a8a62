/*
 * Property holding a System.TimeSpan value, identified by the type key "timespan".
 */
using ExAsset;
using UnityEngine;

namespace ExAsset
{
    public class HieProperty_Time : Property<System.TimeSpan>
    {
        public override string PropertyType => "timespan";
    }
}
