/*
 * Int property with type key "subtitle", adding no members to the base.
 */
using Evravel;
using Evravel.Account;
using UnityEngine;

namespace ExAsset
{
    public class HieProperty_SubRip : Property<int>
    {
        public override string PropertyType => "subtitle";
    }
}
