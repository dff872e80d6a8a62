/*
 * Prefab-backed text row whose single Text field ExportTextLabel sets through SetArgs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EvravelEditor
{
    [Alias(prefabName = "EditorUI/ExportUI/ExportTextLabelBlock")]
    public class ExportTextLabelBlock : UIElement
    { 
        [SerializeField] Text label;
        internal void SetArgs(string label) {
            this.label.text = label;
        }
    }
}
