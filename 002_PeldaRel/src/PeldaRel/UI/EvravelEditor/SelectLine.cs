/*
 * Binds the Select export prefab to a UI element type with no members.
 */
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using UnityEngine;
using UnityEngine.UI;

namespace PeldaRel.UI.EvravelEditor
{
    [Alias(prefabName = "EditorUI/ExportUI/Select")]
    public class SelectLine : UIElement
    {
    }
}
