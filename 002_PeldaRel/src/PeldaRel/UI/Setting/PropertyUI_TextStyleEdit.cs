/*
 * Edits a subtitle style split across four tabbed panels: surface, outline, shadow and glow.
 * SetData selects tab 0 and gives each panel its part of Property.Value. Each panel's RefreshData
 * callback writes its part back and raises Property.OnValueChanged, and is skipped while
 * isSettingData is set. Selecting a tab hides all panels, shows the chosen one, resizes this item
 * to that panel's height and asks the properties drawer to relayout. Panels also call RefreshSize
 * when their own height changes.
 */
using UnityEngine;
using PeldaRel.Datas;

namespace PeldaRel.UI.Setting
{
    /// <summary>
    /// 打字属性的UI组件
    /// </summary>
    [Alias(prefabName = "EditorUI/SettingUI/Item/TextStyleEditItem")]
    internal class PropertyUI_TextStyleEdit : BaseItem<Property_TextStyleEdit>
    {
        [SerializeField] RectTransform rect;
        [SerializeField] private TabElement tabElement;
        [SerializeField] private SurfaceSetting surfaceItem;
        [SerializeField] private OutlineSetting outlineItem;
        [SerializeField] private ShadowSetting shadowItem;
        [SerializeField] private GlowSetting glowItem;
        /// <summary>
        /// The panel whose height drives Height; set by SelectTab.
        /// </summary>
        private SubtitlesBaseSetting currentItem;
        /// <summary>
        /// 判断为赋值状态,防止影响属性赋值
        /// </summary>
        private bool isSettingData = false;
        protected override void Start()
        {
            InitListener();
        }

        protected override void InitListener()
        {
            tabElement.DrawData= SelectTab;
            // One handler serves all four panels, so a size change in any panel resizes this item.
            surfaceItem.onRefreshSize=
            outlineItem.onRefreshSize =
            shadowItem.onRefreshSize =
            glowItem.onRefreshSize = RefreshSize;
            surfaceItem.RefreshData = RefreshSurfaceSetting;
            outlineItem.RefreshData = RefreshOutlineSetting;
            shadowItem.RefreshData = RefreshShadowSetting;
            glowItem.RefreshData = RefreshGlowSetting;
        }

        public override void SetData(Properties.Core.IProperty property)
        {
            isSettingData = true;
            base.SetData(property);
            // Tab 0 is the surface panel; the panels are filled after it, still under the guard.
            tabElement.SetIndex(0);
            surfaceItem.SetData(Property.Value.SurfaceSetting);
            outlineItem.SetData(Property.Value.OutlineSetting);
            shadowItem.SetData(Property.Value.ShadowSetting);
            glowItem.SetData(Property.Value.GlowSetting);
            isSettingData = false;
        }

        private void SelectTab(int index)
        {
            // Hiding every panel first leaves only the newly chosen one active.
            CloseTabs();
            switch (index)
            {
                case 0:
                    currentItem = surfaceItem ;
                    break;
                case 1:
                    currentItem = outlineItem ;
                    break;
                case 2:
                    currentItem = shadowItem;
                    break;
                case 3:
                    currentItem = glowItem ;
                    break;
                default:
                    currentItem = null ;
                    break;
            }
            currentItem.gameObject.SetActive(true);
            RefreshSize();
        }

        private void CloseTabs()
        {
            surfaceItem.gameObject.SetActive(false);
            outlineItem .gameObject.SetActive(false); 
            shadowItem .gameObject.SetActive(false);   
            glowItem .gameObject.SetActive(false);    
        }


        /// <summary>
        /// Tab部分所使用的总高度加上10像素高
        /// </summary>
        public float Height => currentItem.Height + 10 + 32 + 10;

        private void RefreshSize()
        {
            // The world position is saved before sizeDelta changes and restored afterwards, so the
            // item stays in place while it grows or shrinks.
            Vector3 first = this.rect.position;
            // Height adds 52 pixels to the current panel, so a panel 200 high gives 252.
            rect.sizeDelta=new Vector2(rect.sizeDelta.x, Height);
            rect.position = first;
            // Lets the surrounding panel relayout its items around the new height.
            Editor.PropertiesDrawer.RefreshPanel();
        }


        private void RefreshSurfaceSetting(Surface surfaceSetting)
        {
            // Ignored while SetData fills the panels, so loading data does not echo back as a
            // change.
            if (isSettingData) return;
            Property.Value.SurfaceSetting = surfaceSetting;
            Property.OnValueChanged();
        }
        private void RefreshOutlineSetting(Outline outlineSetting)
        {
            if (isSettingData) return;
            Property.Value.OutlineSetting = outlineSetting;
            Property.OnValueChanged();
        }
        private void RefreshShadowSetting(Shadow shadowSetting)
        {
            if (isSettingData) return;
            Property.Value.ShadowSetting = shadowSetting;
            Property.OnValueChanged();
        }
        private void RefreshGlowSetting(Glow glowSetting)
        {
            if (isSettingData) return;
            Property.Value.GlowSetting = glowSetting;
            Property.OnValueChanged();
        }

    }
}
