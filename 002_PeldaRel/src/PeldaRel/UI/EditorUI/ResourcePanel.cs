/*
 * Editor panel for browsing resources, made of a type selector, a generic drawer, custom drawers
 * chosen by asset id, and a shortcut-key help list. UpdateResources stores the resource list and
 * passes it to the selector. When the selected type changes, a coroutine waits until the generic
 * drawer has built its element and the list is non-empty. It then finds the resource by name and
 * activates the matching drawer, hiding the previous one. Refresh repeats the activation for the
 * current resource without changing which drawer is shown.
 */
using Evravel.AnimizRest;
using QualaDex.Serializable;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using PeldaRel.UI.ShortcutKey;

namespace PeldaRel.UI.EditorUI
{
    /// <summary>
    /// 资源面板
    /// </summary>
    public class ResourcePanel : EditorPanel
    {
        //当前选择器抬头
        ResourceTypiesSelector selecter;
        //面板中容器
        ResourcePanelDrawer mainContainer;
        //资源专用绘制器
        Dictionary<string, ResourcePanelDrawerCustom> customPanels;
        HelpButtonInRes btn;
        ShortcutKeyView helpInfos;
        public mResources CurrentResources => activeResource;

        internal ResourceTypiesSelector Selector => selecter;

        public ResourcePanel(string name, UGUILayoutOption layoutControl) : base(name, layoutControl)
        {
            selecter = new ResourceTypiesSelector();
            selecter.onSelectTypeChanged.AddListener(selectedTypeChanged);
            mainContainer = new ResourcePanelDrawer();
            AddElements(selecter, mainContainer);

            // The custom drawers are added as children after the selector and main drawer, and
            // before the help button and group.
            InitCustomPanelDrawer();

            var group = new UGUILayout("帮助信息面板",
                UGUILayoutOptions.Padding(60, 3, 3, 3),
                UGUILayoutOptions.AutoLayoutVertical(15, AutoLayoutAlign.BeginVertical),
                UGUILayoutOptions.MaskGraphic(0, 0, 0, 0)
                );
            btn = new HelpButtonInRes("帮助按钮", "快捷键",
                UGUILayoutOptions.Size(18, 14, UGUILayoutOption.Align.Center, 20, 32));
            helpInfos = new ShortcutKeyView("信息条目",
                UGUILayoutOptions.Padding(0));

            group.AddElements(helpInfos);
            AddElements(btn, group);
        }

        void InitCustomPanelDrawer()
        {
            EvravelDebug.Tips("初始化自定义资源面板绘制器");
            // Keys are compared with each resource's AssetID; an id not listed here falls back to
            // mainContainer.
            customPanels = new Dictionary<string, ResourcePanelDrawerCustom>()
            {
                {ResourcePanelDrawerCanvas.CUSTOM_CONTENT_TYPE,new ResourcePanelDrawerCanvas()},
                {"CanvasText",new CanvasTextDrawer()},
                {"ppt",new PPTDrawer("PPT资源绘制器") }
            };
            foreach (var c in customPanels.Values)
            {
                AddElements(c);
            }
        }

        protected override IEnumerator AfterCheckUI()
        {
            // The help list starts hidden and is handed to the help button as its target.
            helpInfos.SetVisible(false);
            btn.SetTarget(helpInfos);
            yield return NOD();
        }
        internal void selectedTypeChanged(string name)
        {
            lastActivedAssetName = name;
            // Any pending activation is killed before a new one starts, so only the latest
            // selection is applied.
            if (lastOne) lastOne?.Kill();
            lastOne = CoroutineProcessor.Begin(setActivedAssetAsync(), "更新素材面板");
        }
        mResources[] updatedSource;
        internal void UpdateResources(mResources[] ress)
        {
            // Kept for setActivedAssetAsync, which waits until this is non-empty.
            updatedSource = ress;
            selecter.UpdateResources(ress);
        }

        mResources activeResource;
        string lastActivedAssetName;
        CoroutineProcessor lastOne;
        private UGUILayout lastActivedDrawer;

        IEnumerator setActivedAssetAsync()
        {
            //等待当前加载堵塞任务
            while (!mainContainer?.Element || updatedSource == null || updatedSource.Length == 0)
                yield return new WaitForEndOfFrame();
            lastOne = null;
            // Names are compared null-safely and the first match wins. With no match, an error is
            // logged and the previous drawer stays shown.
            activeResource = updatedSource
                .Where(r => string.Equals(r?.Name, lastActivedAssetName)).FirstOrDefault();
            if (activeResource == null)
            {
                EvravelDebug.LogError("asset is null , could not update asset panel");
                yield break;
            }

            // Custom drawers show themselves in ActiveResource; the generic drawer instead
            // activates its component's GameObject.
            lastActivedDrawer?.SetVisible(false);
            var assetId = activeResource.AssetID;
            if (customPanels.ContainsKey(assetId))
            {
                customPanels[assetId].ActiveResource(activeResource);
                lastActivedDrawer = customPanels[assetId];
            }
            else
            {
                mainContainer.ActiveResource(activeResource);
                lastActivedDrawer = mainContainer;
            }
        }

        /// <summary>
        /// Requires activeResource from an earlier selection. It reruns ActiveResource so the
        /// chosen drawer reloads, without hiding or switching drawers.
        /// </summary>
        internal void Refresh()
        {
            var assetId = activeResource.AssetID;
            if (customPanels.ContainsKey(assetId))
            {
                customPanels[assetId].ActiveResource(activeResource);
            }
            else
            {
                mainContainer.ActiveResource(activeResource);
            }
        }

    }
}
