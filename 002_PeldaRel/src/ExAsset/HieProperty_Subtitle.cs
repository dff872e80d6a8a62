/*
 * Int property with type key "subtitleeditor", adding no members to the base.
 */
using Evravel;
using Evravel.Account;
using UnityEngine;

namespace ExAsset
{
    public class HieProperty_Subtitle : Property<int>
    {
        public override string PropertyType => "subtitleeditor";
    }
}
