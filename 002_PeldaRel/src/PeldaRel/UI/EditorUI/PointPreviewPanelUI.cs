/*
 * Holds a scroll view and forwards each Draw call with its transform-to-render-texture map to that
 * view unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EditorUI
{
    [Alias(prefabName = "EditorUI/SceneViewUI/PointPreviewPanel")]
    internal class PointPreviewPanelUI : UIElement
    {
        internal PointPreviewPanel dataObject;
        
        [SerializeField]
        private PointPreviewScrollViewUI scrollViewUI;
        
        internal void Draw(Dictionary<Transform,RenderTexture> textures)
        {
            scrollViewUI.Draw(textures);
        }
    }
}
