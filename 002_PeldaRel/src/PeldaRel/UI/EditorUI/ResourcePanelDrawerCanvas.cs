/*
 * Custom drawer for the canvas resource type that shows only a create-canvas button; a click asks
 * the editor's canvas module to begin creating a canvas. CreateElements instantiates the button
 * from a prefab and, unlike the other drawers, does not wait a frame first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EditorUI
{
    /// <summary>
    /// Holder for the drawer's button.
    /// </summary>
    class ResPanelCanvasUI : UIElement
    {
        public Button Button { get; internal set; }
    }

    public class ResourcePanelDrawerCanvas: ResourcePanelDrawerCustom
    {
        public const string CUSTOM_CONTENT_TYPE = "canvas";
        internal ResPanelCanvasUI Panel { get; private set; }

        public ResourcePanelDrawerCanvas():base("画布资源绘制器")
        {
        }

        protected override IEnumerator CreateElements()
        {
            Element = Panel = CreateBlankInstance<ResPanelCanvasUI>();
            UpdateGUIOptions();
            var prefab = ResMgr.Load<Button>("GlobalUI/Button-6px-2");
            var button = Panel.Button = UnityEngine.Object.Instantiate(prefab,Rect);
            var rect = button.transform as RectTransform;
            button.onClick.AddListener(createCanvasButtonClicked);
            // Stretches the button across the top with 5-pixel insets on each side and a height of
            // 48.
            rect.pivot = rect.anchorMin = Vector2.up;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.right * 5;
            rect.offsetMax = Vector2.left * 5;
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 48);

            var text = button.GetComponentInChildren<Text>();
            if (text)
                text.text = "创建一个画布";
            else
                EvravelDebug.LogError("无法创建画布");
            yield break;
        }

        private void createCanvasButtonClicked()
        {
            PeldaRelEditor.Editor.CanvasModule.BeginCreateAnCanvas();
        }

        /// <summary>
        /// Only shows the drawer; the resource itself is not used.
        /// </summary>
        public override void ActiveResource(mResources res)
        {
            base.ActiveResource(res);
        }
    }
}
