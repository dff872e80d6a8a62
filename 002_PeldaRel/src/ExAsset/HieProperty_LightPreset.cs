/*
 * Integer preset-index property; GlobalLighting is static, so every instance shares one
 * LightingData reference.
 */
using ExAsset;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ExAsset
{
    public class HieProperty_LightPreset : Property<int>
    {
        public static LightingData GlobalLighting;
        public System.Action UpdateGlobalLightingCalls;
        public override string PropertyType => "_sys_light_preset";
    }
}
