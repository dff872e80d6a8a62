/*
 * Drawer for HieProperty_Subtitle that only holds serialized references to an item lister and a
 * scrollbar.
 */
using ExAsset;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ExAsset
{
    public class HiePropertyDrawer_Subtitle : CalraRio.PropertyDrawer<HieProperty_Subtitle>
    {
        [SerializeField] private HiePropertties_SubtitleDrawer itemLister;
        [SerializeField] private Scrollbar slider;
    }
}
