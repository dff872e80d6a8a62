/*
 * Declares a drawer holding one Text for audio clip details, and a matching property that adds
 * only its type key.
 */
namespace ExAsset
{
    using CalraRio;
    using UnityEngine;
    using UnityEngine.UI;

    public class HiePropertyDrawer_AudioInfo : PropertyDrawer<HieProperty_AudioClipInfo>
    {
        [SerializeField]
        Text infoText;
    }

    public class HieProperty_AudioClipInfo:Property<int>
    {
        public override string PropertyType => "audioclipinfo";
    }
}
