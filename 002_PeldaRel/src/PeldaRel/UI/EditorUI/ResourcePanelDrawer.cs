/*
 * Generic resource drawer that stacks a search block, a category bar and a resource lister
 * vertically and hands all three to a ResourcePanelBehaviour. CreateElements creates that
 * behaviour. AfterCheckUI sizes the children and then initialises the behaviour, so ActiveResource
 * works only after both have run.
 */
using Evravel.AnimizRest;
using QualaDex.Serializable;
using System.Collections;
using UnityEngine;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI.EditorUI
{
    /// <summary>
    /// 通用的资源绘制表单
    /// </summary>
    public class ResourcePanelDrawer : UGUILayout
    {
        public ResourcePanelBehaviour Component => com;
        ResourcePanelSearchBlock searchBlock;
        ResourcePanelCategory category;
        ResourcePanelLister lister;
        ResourcePanelBehaviour com;
        public ResourcePanelDrawer() : base("通用资源绘制器",
            getCustomOptions())
        {
            searchBlock = new ResourcePanelSearchBlock();
            category = new ResourcePanelCategory();
            lister = new ResourcePanelLister();
            AddElements(searchBlock, category, lister);
        }

        protected override IEnumerator CreateElements()
        {
            yield return null;

            Element = com = CreateBlankInstance<ResourcePanelBehaviour>();
            UpdateGUIOptions();
        }

        internal void ActiveResource(mResources res)
        {
            Component.gameObject.SetActive(true);
            Component.UpdateAssetType(res);
            searchBlock.UpdateImportMethod(res);
        }


        /// <summary>
        /// Shared with ResourcePanelDrawerCustom so custom drawers fill the same padded area. A new
        /// array is returned on each call.
        /// </summary>
        internal static UGUILayoutOption[] getCustomOptions()
        {
            return new UGUILayoutOption[]{
                UGUILayoutOptions.Padding(75, 15, 20, 20),
                UGUILayoutOptions.AutoLayoutVertical(15, AutoLayoutAlign.BeginVertical)
            };
        }

        protected override IEnumerator AfterCheckUI()
        {
            // The search block is width (32) high at the top, and the category bar is 26 high at
            // 32 + 15 = 47 from the top. The lister is padded by 32 + 26 + 15×2 = 88, so it starts
            // below both.
            var width = 32;
            var categoryHeight = 26;
            var space = 15;
            UGUILayoutOptions.Height(width, UGUILayoutOption.Align.Top).Apply(searchBlock);
            UGUILayoutOptions.Height(categoryHeight, UGUILayoutOption.Align.Top, width + space).Apply(category);
            UGUILayoutOptions.Padding(0, 0, width + categoryHeight + space * 2, 0).Apply(lister);
            yield return base.AfterCheckUI();
            // The behaviour gets its children only after the base check, then Init is called with
            // this drawer.
            Component.search = searchBlock;
            Component.category = category;
            Component.drawer = lister;
            Component.Init(this);
        }

        internal void ClearSearchBox()
        {
            searchBlock.ClearSearchBox();
        }

        internal void ResetSelectedCategory()
        {
            category.ResetSelectedCategory();
        }
    }
    
}
