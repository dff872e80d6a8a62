/*
 * Wraps the point preview panel. checkMe loads PointPreviewPanelUI one frame later, gives it a
 * back-reference, applies the options and hides it. Draw passes a texture per Transform to it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EditorUI
{
    class PointPreviewPanel : UGUILayout
    {
        PointPreviewPanelUI uiComponent;

        public PointPreviewPanel(string name, params UGUILayoutOption[] options) : base(name, options)
        {

        }

        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                Element = uiComponent = UIMgr.Load<PointPreviewPanelUI>(Parent.Rect);
                uiComponent.dataObject = this;
                UpdateGUIOptions();
                SetVisible(false);
            }
        }

        internal void Draw(Dictionary<Transform, RenderTexture> textures)
        {
            uiComponent.Draw(textures);
        }
    }
}
