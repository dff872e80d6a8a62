using UnityEngine;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.TTS
{
    /// <summary>
    /// View of the TTS page's Slider: the slider component it drives.
    /// </summary>
    public class SliderBlock : UIElement
    {
        [SerializeField]
        private UnityEngine.UI.Slider slider;

        public UnityEngine.UI.Slider Slider => slider;
    }
}
