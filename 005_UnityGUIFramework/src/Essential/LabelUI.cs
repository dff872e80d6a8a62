using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace UnityGUIFramework.Essential
{
    /// <summary>
    /// Component on a label's GameObject. txtComponent is set by Label.CreateElements and is null
    /// before that.
    /// </summary>
    public class LabelUI : UIElement
    {
        internal Text txtComponent;

        public Text Text
        {
            get
            {
                return txtComponent;
            }
        }
    }
}
