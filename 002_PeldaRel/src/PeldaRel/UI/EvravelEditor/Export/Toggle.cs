/*
 * Carries only a label, and HeadToggleGroupTab turns each one into a HeadToggle with that label.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Animation;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI.EvravelEditor.Export
{
    public class Toggle : Object
    {
        public string label;

        public Toggle(string label)
        {
            this.label = label;
        }

    }
}
