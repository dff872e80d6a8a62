/*
 * Holds the progress Slider that GlobalProgressBar creates and assigns while building its panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel
{
    public class GlobalProgressBarUI : UIElement
    {

        public Slider ProgressSlide { get; internal set; }
    }
}
