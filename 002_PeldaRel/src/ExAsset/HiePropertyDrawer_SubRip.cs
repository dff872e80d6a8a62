/*
 * Accepts a HieProperty_SubRip, but SetProperty changes nothing on the drawer.
 */
using UnityEngine;

namespace ExAsset
{
    public class HiePropertyDrawer_SubRip : CalraRio.PropertyDrawer<HieProperty_SubRip>
    {
        public override void SetProperty(HieProperty_SubRip property)
        {
        }
    }
}
