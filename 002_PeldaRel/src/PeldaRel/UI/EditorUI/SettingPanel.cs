/*
 * Editor panel that switches between a properties drawer and a scene hierarchy view through a
 * navigation strip, and can flash an orange frame over itself. The UI is built once: the panel
 * view first, then both children, then the blink overlay, and finally the first pane is shown.
 * Each check also adds a RectMask2D if one is missing and registers the properties drawer with the
 * editor.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using PeldaRel.Properties;
using PeldaRel.UI.Setting;
using Strong = H5.Strong;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI.EditorUI
{
    class SettingPanel : EditorPanel
    {
        SettingPanelUI pnl;
        PropertiesDrawer settingContainer;
        SceneHierarchyView sceneHierarchyView;
        SettingNavigation navigation;
        public SettingPanel(string name, UGUILayoutOption layoutControl) : base(name, layoutControl)
        {
            // Selecting index 0 shows the properties drawer and index 1 the hierarchy; other
            // indices leave both as they are.
            navigation = new SettingNavigation()
            {
                onSelectIndex = ReplacePnl
            };
            AddElements(navigation);

            settingContainer = new PropertiesDrawer
            {
                onRefreshSize = Refresh,
                container = this
            };
            sceneHierarchyView = new SceneHierarchyView();

            AddElements(settingContainer);
            AddElements(sceneHierarchyView);
        }

        protected override IEnumerator checkMe()
        {
            if (Element == null)
            {
                Element = uiComp = pnl = CreateBlankInstance<SettingPanelUI>();
                UpdateGUIOptions();

                yield return settingContainer.CheckUI();
                yield return sceneHierarchyView.CheckUI();

                GameObject blinkGrphGO = new GameObject("[blink rectangle]");
                RectTransform blinkGrphRT = blinkGrphGO.AddComponent<RectTransform>();
                blinkGrphGO.transform.SetParent(Rect);
                blinkGrphRT.SetAsDefaultValue();
                blinkGrphRT.SetAsAlignParentAnchor();
                blinkGraphic = blinkGrphGO.AddComponent<Image>();
                blinkGraphic.sprite = ResMgr.Load<Sprite>("rectangle_r4_frame");
                blinkGraphic.type = Image.Type.Sliced;
                // The overlay stretches to the panel's rect, starts fully transparent and ignores
                // raycasts, so it never blocks clicks.
                blinkGraphic.color = new Color(1, 0.5f, 0, 0);
                blinkGraphic.raycastTarget = false;

                ReplacePnl(0);
            }

            if (Element && Element.gameObject.GetComponent<RectMask2D>() == null)
            {
                // Padding is left, bottom, right, top, so -1 on the right and top widens the clip
                // area by one unit on those sides.
                Element.gameObject.AddComponent<RectMask2D>().padding = new Vector4(0, 0, -1, -1);
            }

            // Re-assigned on every check, not only on first creation.
            PeldaRelEditor.Editor.PropertiesDrawer = settingContainer;
        }

        Image blinkGraphic;
        /// <summary>
        /// Alpha is |sin(πv)|: v = 0.5 gives 1 and v = 1 gives 0, so each whole-number step is one
        /// pulse; the tween is given 0 and 2, which would give two pulses.
        /// </summary>
        float blinkColorAlpha { get => 0; set { float alpha = Mathf.Abs(Mathf.Sin(value * Mathf.PI)); blinkGraphic.color = new Color(1, 0.5f, 0f, alpha); } }
        bool isTweening;
        public void Blink()
        {
            if (blinkGraphic == null)
            {
                return;
            }

            EvravelDebug.LogError("SetAsSame Properties");

            UIAnim.tween(this, 0f, 2f, Strong.PropertyInfo((SettingPanel pnl) => pnl.blinkColorAlpha), 1f, "tween...");
        }

        void Refresh()
        {
        }

        public void PopupProperties()
        {
            navigation.ActiveIndex(0);
        }

        void ReplacePnl(int index)
        {
            switch (index)
            {
                case 0:
                    sceneHierarchyView.SetVisible(false);
                    settingContainer.SetVisible(true);
                    break;
                case 1:
                    sceneHierarchyView.SetVisible(true);
                    settingContainer.SetVisible(false);
                    break;
            }
        }

        protected override IEnumerator AfterCheckUI()
        {
            yield return null;
        }
    }
}
