using UnityEngine;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI.Common
{
    /// <summary>
    /// The software's name in the title bar, as a bold label sized to its text. The label shows
    /// the application's display name; the given name is the UI element's.
    /// </summary>
    class SoftwareName : UnityGUIFramework.Essential.Label
    {
        readonly string elementName;

        public SoftwareName(string name, params UGUILayoutOption[] options)
            : base(AM3D.program.App.ApplicationName_CH, 14, FontStyle.Bold, opts: options)
        {
            elementName = name;
        }

        protected override System.Collections.IEnumerator AfterCreateUI()
        {
            yield return base.AfterCreateUI();
            Element.gameObject.name = elementName;
            Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Text.preferredWidth);
        }
    }
}
