/*
 * Custom drawer for the CanvasText resource type: an add-text button strip sits at the top and a
 * scroll view of text-style cells sits below it. The constructor creates the scroll view with a
 * 47-pixel padding value, in the same slot ResourcePanelDrawer uses to reserve room above its
 * lister. CreateElements builds the CanvasTextDrawerUI component, instantiates the button, and
 * hands both pieces to that component. ActiveResource shows the drawer through the base class and
 * then forwards the resource to CanvasTextDrawerUI, so CreateElements must already have run.
 */
using Evravel.AnimizRest;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace PeldaRel.UI.EditorUI
{
    public class CanvasTextDrawer : ResourcePanelDrawerCustom
    {
        /// <summary>
        /// Child list of text-style cells. It is added as a layout element in the constructor and
        /// later passed to CanvasTextDrawerUI.Initiaize.
        /// </summary>
        CanvasTextStyleScrollView canvasTextStyleScrollView;

        internal CanvasTextDrawerUI CanvasTextDrawerUI { get; private set; }

        public CanvasTextDrawer() : base("画布文本资源绘制器")
        {
            canvasTextStyleScrollView = new CanvasTextStyleScrollView("画布文本样式滚动视图",
                UnityGUIFramework.Core.UGUILayoutOptions.Padding(0, 0, 47, 0));
            AddElements(canvasTextStyleScrollView);
        }

        protected override IEnumerator CreateElements()
        {
            yield return null;
            // The same instance becomes both the layout's Element and the typed property, so
            // UpdateGUIOptions applies this drawer's layout options to it.
            Element = CanvasTextDrawerUI = CreateBlankInstance<CanvasTextDrawerUI>();
            UpdateGUIOptions();

            // The button is parented to this drawer's Rect, not to the scroll view, so it lies
            // beside the list rather than scrolling with it.
            var addTextButton = Object.Instantiate(ResMgr.Load<Button>("EditorUI/CanvasUI/AddTextButton"), Rect);
            CanvasTextDrawerUI.Initiaize(this, addTextButton, canvasTextStyleScrollView);
            var rect = addTextButton.transform as RectTransform;
            // Pivot (0,1) with anchors (0,1)–(1,1) pins the button to the top edge at full width.
            // Zero offsets and a vertical size of 32 then make a 32-pixel strip, which the scroll
            // view's 47 padding leaves room for.
            rect.pivot = rect.anchorMin = Vector2.up;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = rect.offsetMax = Vector2.zero;
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 32);

            // If the prefab has no Text child, an error is logged and the button keeps its prefab
            // label.
            var text = addTextButton.GetComponentInChildren<Text>();
            if (text)
                text.text = "添加文本";
            else
                EvravelDebug.LogError("无法创建画布");
        }

        /// <summary>
        /// CanvasTextDrawerUI is null until CreateElements has run, so this must not be called
        /// before the UI is built.
        /// </summary>
        public override void ActiveResource(mResources mResources)
        {
            EvravelDebug.Log("激活文本样式资源列表");
            base.ActiveResource(mResources);
            CanvasTextDrawerUI.UpdateAssetType(mResources);
        }
    }

    /// <summary>
    /// Lister that shows text-style cells in 160 by 64 slots and registers a single template cell
    /// as its pool prototype.
    /// </summary>
    class CanvasTextStyleScrollView : ResourcePanelLister
    {
        /// <summary>
        /// Options may be null, in which case only the name is set.
        /// </summary>
        public CanvasTextStyleScrollView(string name,params UnityGUIFramework.Core.UGUILayoutOption[] options)
        {
            this.name = name;
            if (options != null)
                AddCustomOptions(options);
        }

        /// <summary>
        /// Runs after the base lister's own check, so Component exists before the cell size and
        /// pool are set.
        /// </summary>
        protected override IEnumerator AfterCheckUI()
        {
            yield return base.AfterCheckUI();

            Component.ChildSize = new Vector2(160, 64);

            // Builds one displayer for a placeholder asset, parents it to this lister, and waits
            // for its UI before renaming it and zeroing its position.
            var prefab = new ResourceContentDisplayer(new AnimizAssetInfo { name = "Text Style Template" });
            prefab.Parent = this;
            yield return prefab.CheckUI();
            prefab.Element.name = prefab.name = "Text Style Template";
            prefab.Rect.anchoredPosition = Vector2.zero;

            var behaviour = prefab.Element as ResourceContentBehaviour;
            // The template's behaviour becomes the prototype the pool clones for real cells.
            Component.ResolvePool(behaviour, "");

        }

    }


}
