/*
 * Subtitle style editor that groups the Surface, Outline, Shadow and Glow sections under a tab
 * strip for the global subtitles panel. Start builds a name-to-section dictionary with all four
 * sections hidden and holding default values, then wires the tabs, switch events and size
 * callbacks. SetData reads a FontStyleData. When the style name changes it rebuilds the tabs from
 * the shader name and feature keywords, and on every call it turns the shader property blocks into
 * section values. Switching a section off sends a default value to the editor; switching it on
 * sends the section's current value.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityGUIFramework.Core;
using PeldaRel.FontMats;
using static PeldaRelEditor;

namespace PeldaRel.UI.Setting
{
    [Alias(prefabName = "EditorUI/SettingUI/Item/SubtitlesStyleItem")]
    public class SubtitlesStyleItem : UIElement
    {
        [SerializeField]
        private RectTransform rect;
        [SerializeField]
        private TabElement tabElement;

        [SerializeField]
        private SurfaceSetting surfaceItem;
        [SerializeField]
        private OutlineSetting outlineItem;
        [SerializeField]
        private ShadowSetting shadowItem;
        [SerializeField]
        private GlowSetting glowItem;

        private string panelId;

        /// <summary>
        /// Keys are the tab labels. The order of Keys is what the tab strip shows, and OnSelectTab
        /// maps an index back through that same order.
        /// </summary>
        private Dictionary<string, SubtitlesBaseSetting> tabs;

        /// <summary>
        /// Section whose height drives this item's height. Refresh needs it set, which InitUI does
        /// before its own Refresh.
        /// </summary>
        private SubtitlesBaseSetting currentItem;

        private FontStyleData fontStyleData; 

        /// <summary>
        /// Current section height plus fixed margins of 10, 32 and 10: a collapsed section of 26
        /// gives 78.
        /// </summary>
        public float Height => currentItem.Height + 10 + 32 + 10;

        protected override void Start()
        {
            panelId = GlobalCanvas.Singleton.SubtitlesPanel.name;
            InitUI();
            InitListener();
        }

        private void InitUI()
        {
            tabs = new Dictionary<string, SubtitlesBaseSetting>();

            tabs.Add("表面", surfaceItem);
            tabs.Add("描边", outlineItem);
            tabs.Add("阴影", shadowItem);
            tabs.Add("发光", glowItem);

            // Each section starts with a default value and its switch off, so each one begins
            // collapsed at 26.
            surfaceItem.SetData(new Surface());
            surfaceItem.SetVisible(false);
            outlineItem.SetData(new Outline());
            outlineItem.SetVisible(false);
            shadowItem.SetData(new Shadow());
            shadowItem.SetVisible(false);
            glowItem.SetData(new Glow());
            glowItem.SetVisible(false);
            currentItem = surfaceItem;

            Refresh();
        }

        private void InitListener()
        {
            tabElement.DrawData = OnSelectTab;
            // Reading OnToggleSwitched creates each section's event, which is what lets DrawOnOff
            // raise it.
            surfaceItem.OnToggleSwitched.AddListener(OnSurfaceSwitched);
            outlineItem.OnToggleSwitched.AddListener(OnOutlineSwitched);
            shadowItem.OnToggleSwitched.AddListener(OnShadowSwitched);
            glowItem.OnToggleSwitched.AddListener(OnGlowSwitched);
            // Any section that resizes makes this item recompute its own height.
            surfaceItem.onRefreshSize = outlineItem.onRefreshSize = shadowItem.onRefreshSize = glowItem.onRefreshSize = Refresh;

        }

        public void SetData(FontStyleData fontStyleData)
        {
            // The first style always builds the tabs. A later style rebuilds them only when its
            // Name differs, so the same style sent again keeps the tabs and only refreshes the
            // values.
            if (this.fontStyleData == null)
            {
                this.fontStyleData = fontStyleData;
                SetTabElement(fontStyleData.Shader, fontStyleData.GetFeatures());
            }
            else if (this.fontStyleData.Name != fontStyleData.Name)
            {                
                SetTabElement(fontStyleData.Shader, fontStyleData.GetFeatures());
                this.fontStyleData = fontStyleData;
            }
            // Values are applied on every call, after any tab rebuild.
            SetStyleSettingData(fontStyleData.Properties);
        }

        private void SetTabElement(string shaderName, string[] features)
        {
            // The surface tab is always first and switched on; any tab not re-added below drops
            // out of the strip.
            tabs.Clear();
            tabs.Add("表面", surfaceItem);
            surfaceItem.SetVisible(true);

            // An outline tab comes from either this shader name or the OUTLINE_ON keyword, and
            // AddOrCover lets both happen without a duplicate key.
            if(shaderName=="TextMeshPro/Distance Field")
            {
                tabs.Add("描边", outlineItem);
                outlineItem.SetVisible(true);
            }            

            for (int i = 0; i < features.Length; i++)
            {                
                switch (features[i])
                {
                    // BEVEL_ON has no section here and adds no tab.
                    case "BEVEL_ON":
                        break;
                    case "OUTLINE_ON":
                        tabs.AddOrCover("描边", outlineItem);
                        outlineItem.SetVisible(true);
                        break;
                    case "UNDERLAY_ON":
                       tabs.Add("阴影", shadowItem);
                        shadowItem.SetVisible(true);
                        break;
                    case "GLOW_ON":
                       tabs.Add("发光", glowItem);
                        glowItem.SetVisible(true);
                        break;
                }
            }
            // The list is built from Keys, so its indices are the ones OnSelectTab receives.
            tabElement.SetTabList(tabs.Keys.ToList());
        }

        private void SetStyleSettingData(ShaderPropertyBlock[] properties)
        {
            for (int i = 0; i < properties.Length; i++)
            {
                // Blocks are matched by name; a block with any other name is skipped and leaves
                // that section's data unchanged.
                string name = properties[i].BlockName;
                switch (name)
                {
                    case "FACE":
                        var surface = NewSurface(properties[i].Fields);
                        surfaceItem.SetData(surface);
                        break;
                    case "OUTLINE":
                        var outline = NewOutline(properties[i].Fields);
                        outlineItem.SetData(outline);
                        break;
                    case "UNDERLAY_ON":
                        var shadow = NewShadow(properties[i].Fields);
                        shadowItem.SetData(shadow);
                        break;
                    case "GLOW_ON":
                        var glow = NewGlow(properties[i].Fields);
                        glowItem.SetData(glow);
                        break;                   
                }
            }
        }

        private Surface NewSurface(ShaderProperty[] properties)
        {
            // Fields not found in the block keep the defaults, a white color and 0 values; each
            // match continues straight to the next field.
            Surface surface = new Surface();
            for (int i = 0; i < properties.Length; i++)
            {
                switch (properties[i].FieldName)
                {
                    case "_FaceColor":
                        surface.color = (Color)properties[i].Value;
                        continue;
                    case "_FaceDilate":
                        surface.distance = (float)properties[i].Value;
                        continue;
                    case "_OutlineSoftness":
                        surface.blur = (float)properties[i].Value;
                        continue;
                }
            }
            return surface;
        }

        private Outline NewOutline(ShaderProperty[] properties)
        {
            Outline outline = new Outline();
            for (int i = 0; i < properties.Length; i++)
            {
                switch (properties[i].FieldName)
                {
                    case "_OutlineColor":
                        outline.color = (Color)properties[i].Value;
                        continue;
                    case "_OutlineWidth":
                        outline.thickness = (float)properties[i].Value;
                        continue;
                }
            }
            return outline;
        }

        private Shadow NewShadow(ShaderProperty[] properties)
        {
            Shadow shadow = new Shadow();
            for (int i = 0; i < properties.Length; i++)
            {
                switch (properties[i].FieldName)
                {
                    case "_UnderlayColor":
                        shadow.color = (Color)properties[i].Value;
                        continue;
                    case "_UnderlayOffsetX":
                        // The X offset fills angle and the Y offset fills distance.
                        shadow.angle = (float)properties[i].Value;
                        continue;
                    case "_UnderlayOffsetY":
                        shadow.distance = (float)properties[i].Value;
                        continue;
                    case "_UnderlayDilate":
                        shadow.size = (float)properties[i].Value;
                        continue;
                    case "_UnderlaySoftness":
                        shadow.blur = (float)properties[i].Value;
                        continue;
                }
            }
            return shadow;
        }

        private Glow NewGlow(ShaderProperty[] properties)
        {
            Glow glow = new Glow();
            for (int i = 0; i < properties.Length; i++)
            {
                switch (properties[i].FieldName)
                {
                    case "_GlowColor":
                        glow.color = (Color)properties[i].Value;
                        continue;
                    case "_GlowOffset":
                        // _GlowOffset fills skew and _GlowPower fills intensity, so those Glow
                        // fields carry these shader values.
                        glow.skew = (float)properties[i].Value;
                        continue;
                    case "_GlowInner":
                        glow.innerGlow = (float)properties[i].Value;
                        continue;
                    case "_GlowOuter":
                        glow.outerGlow = (float)properties[i].Value;
                        continue;
                    case "_GlowPower":
                        glow.intensity = (float)properties[i].Value;
                        continue;
                }
            }
            return glow;
        }

        private void OnSelectTab(int index)
        {
            // Hides the previous section and shows the one whose key sits at index in Keys, then
            // resizes to the new section's height.
            currentItem.gameObject.SetActive(false);
            string tabName = tabs.Keys.ToList()[index];
            currentItem = tabs[tabName];
            currentItem.gameObject.SetActive(true);
            Refresh();            
        }

        private void Refresh()
        {
            // Keeps the world position while the height changes. Runs after tab switches and
            // whenever a section reports a resize.
            Vector3 pos = rect.position;
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, Height);
            rect.position = pos;
        }


        private void OnSurfaceSwitched(bool isOn, Surface surface)
        {
            // Off sends a new Surface, white with zero distance and blur. The section keeps its
            // own Value, which is sent again when it is switched back on.
            if (!isOn)
            {
                Editor.Subtitles.SetSurfaceSetting(panelId,new Surface());
                return;
            }
            Editor.Subtitles.SetSurfaceSetting(panelId, surface);
        }

        private void OnOutlineSwitched(bool isOn, Outline outline)
        {
            if (!isOn)
            {
                // Same rule as the surface: off sends a default outline, white with zero
                // thickness.
                Editor.Subtitles.SetOutlineSetting(panelId, new Outline());
                return;
            }
            Editor.Subtitles.SetOutlineSetting(panelId, outline);
        }

        private void OnShadowSwitched(bool isOn, Shadow shadow)
        {
            if (!isOn)
            {
                // Off sends a default shadow, white with all numbers at 0.
                Editor.Subtitles.SetShadowSetting(panelId, new Shadow());
                return;
            }
            Editor.Subtitles.SetShadowSetting(panelId, shadow);
        }

        private void OnGlowSwitched(bool isOn, Glow glow)
        {
            if (!isOn)
            {
                // Off sends a new Glow from its parameterless constructor.
                Editor.Subtitles.SetGlowSetting(panelId, new Glow());
                return;
            }
            Editor.Subtitles.SetGlowSetting(panelId, glow);
        }

    }
}
