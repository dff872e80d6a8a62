/*
 * Drives the editor's resource panel: it loads the category list for the selected resource type,
 * queries that type's assets and hands the results to the list drawer. Public entry points (Init,
 * UpdateAssetType, category and search callbacks) only set flags such as isNewAssets and isDirty,
 * and Update turns those flags into work once the three sub-elements exist. A new resource type
 * first reloads categories through coroutines, and only after the category block reports ready
 * does a dirty flag trigger ReloadItems. A keyword search sends two queries, one by keyword and
 * one by containment, and merges them before drawing.
 */
using Evravel.AnimizRest;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityGUIFramework.Core;
using System.Collections.Generic;
using UnityGUIFramework.Essential;
using PeldaRel.ExAssets;
using System.Linq;
using UnityEngine.UI;

namespace PeldaRel.UI.EditorUI
{
    public class ResourcePanelBehaviour : UIElement
    {
        private ResourcePanelDrawer resourcePanelDrawer;
        internal ResourcePanelLister drawer;
        internal ResourcePanelCategory category;
        internal ResourcePanelSearchBlock search;
        /// <summary>
        /// Keyword from the search block; empty means a plain category listing instead of the
        /// two-query search.
        /// </summary>
        private string submitKeyword;
        private mResources asset;
        /// <summary>
        /// Name of the toggle picked in the category block, matched against loadedCats by name in
        /// ReloadItems.
        /// </summary>
        private string activedCatName;
        /// <summary>
        /// Set whenever the listing must be re-queried; cleared by Update just before ReloadItems
        /// runs.
        /// </summary>
        private bool isDirty;
        /// <summary>
        /// Set by UpdateAssetType so that the next Update reconfigures the drawer and restarts the
        /// category download.
        /// </summary>
        private bool isNewAssets;
        /// <summary>
        /// Stays false until Init has wired the search and category callbacks, so Update does
        /// nothing before then.
        /// </summary>
        private bool isRunInit;
        /// <summary>
        /// Categories from the last download, or an empty array if the download reported an error.
        /// </summary>
        private CategoryInfo[] loadedCats;
        private CategoryInfo rootCategory;
        public int pageSize = 999;
        private int currentPage;
        /// <summary>
        /// Keyword-query and contains-query results; each stays null until its callback fires,
        /// which is what waitResponsesFinishedCallback polls on.
        /// </summary>
        private AnimizQueryResponse responseA;
        private AnimizQueryResponse responseB;
        /// <summary>
        /// Set by processingAsset and used as the target of every query in ReloadItems.
        /// </summary>
        private AnimizAsset loadedAsset;
        bool isReady() => drawer?.Element && category?.Element && search?.Element;
        void Update()
        {
            if (!isRunInit)
                return;
            if (!isReady()) return;

            // This runs before the dirty check. Clearing category.isReady here makes a dirty
            // reload set in the same call to UpdateAssetType wait until the new categories are
            // drawn.
            if (isNewAssets)
            {
                category.isReady = false;
                drawer.ConfigNewAssetType(asset);
                CoroutineProcessor.Begin(reloadAssetCategory(), "加载素材分类中");
                isNewAssets = false;
            }

            if (!category.isReady)
                return;

            if (isDirty)
            {
                isDirty = false;
                ReloadItems();
            }
        }

        private void ReloadItems()
        {
            CategoryInfo cat = this.rootCategory;
            // Falls back to the root category when no loaded category has the active name, for
            // example the "全部" name that submitKw sets.
            var findedACat = loadedCats.Where(c => string.Equals(c.name, activedCatName)).FirstOrDefault();
            if (findedACat != null) cat = findedACat;
            if (null == cat) return;
            isDirty = false;
            // Always the first page; with pageSize 999 a single request covers up to 999 items.
            currentPage = 1;
            int page = currentPage;
            QueryInfo queryInfo = new QueryInfo()
            {
                page = page,
                pagesize = pageSize,
                category = cat,
                keyword = this.submitKeyword,
            };

            if (string.IsNullOrEmpty(queryInfo.keyword))
            {
                // 正常加载
                EvravelNetworkUtil.LoadAssets<AnimizQueryResponse>(this.loadedAsset, queryInfo, onPanelItemLoaded);
                return;
            }
            // 搜索
            // 1.using key
            // 2.using contain key
            responseA = responseB = null;
            EvravelNetworkUtil.LoadAssets<AnimizQueryResponse>(this.loadedAsset, queryInfo, res => responseA = res);
            // The same QueryInfo is reused, so the second request moves the term from keyword to
            // contain and clears keyword.
            queryInfo.contain = queryInfo.keyword;
            queryInfo.keyword = string.Empty;
            EvravelNetworkUtil.LoadAssets<AnimizQueryResponse>(this.loadedAsset, queryInfo, res => responseB = res);

            CoroutineProcessor.Begin(waitResponsesFinishedCallback(), "等待对象加载完毕");
            return;
        }

        protected IEnumerator waitResponsesFinishedCallback()
        {
            while (responseA == null)
            {
                yield return new WaitForEndOfFrame();
            }

            while (responseB == null)
            {
                yield return new WaitForEndOfFrame();
            }

            // marge and distinct
            AnimizQueryResponse response = new AnimizQueryResponse();
            List<AnimizAssetInfo> allAssets = new List<AnimizAssetInfo>();
            // Total is the sum of both reported totals, not the distinct count: 3 keyword hits
            // plus 5 contains hits sharing 2 urls give 6 listed items but total 8.
            int total = 0;
            var assets = responseB?.data?.list;
            if (assets != null){
                allAssets.AddRange(assets);
                total += responseB.data.total;
            }

            assets = responseA?.data?.list;
            if (assets != null){
                allAssets.AddRange(assets);
                total += responseA.data.total;
            }

            response.data = new AnimizQueryResult();
            IEqualityComparer<AnimizAssetInfo> ctn = new AnimizAssetInfoContentCompare();
            response.data.list = allAssets.Distinct(ctn).ToArray();
            response.data.total = total;
            if (allAssets.Count == 0)
            {
                response.msg = "";
            }
            onPanelItemLoaded(response);
        }

        /// <summary>
        /// Treats two asset infos as the same asset when their url strings are equal; hashing uses
        /// the same field so Distinct stays consistent.
        /// </summary>
        class AnimizAssetInfoContentCompare : IEqualityComparer<AnimizAssetInfo>
        {
            public bool Equals(AnimizAssetInfo x, AnimizAssetInfo y)
            {
                return string.Equals(x.url, y.url);
            }

            public int GetHashCode(AnimizAssetInfo obj)
            {
                return obj.url.GetHashCode();
            }
        }

        protected void onPanelItemLoaded(AnimizQueryResponse response)
        {
            if (!EvravelHelper.isOk(response))
            {
                EvravelDebug.LogError(response?.msg);
                EvravelDebug.LogError("load asset error");
                return;
            }

            int total = response.data.total;
            // Ceiling division: total 1000 with pageSize 999 gives 1 + 1 = 2 pages, total 999
            // gives 1, total 0 gives 0.
            int totalPages = total / pageSize + (total % pageSize == 0 ? 0 : 1);
            EvravelDebug.Tips($"可以加载:{totalPages}页,共计 {total} 对象");

            AnimizAssetInfo[] list = response.data.list;
            drawer.DrawList(list);
        }

        IEnumerator reloadAssetCategory()
        {
            // Polls every two seconds until UpdateAssetType has supplied a resource.
            while (asset == null)
            {
                EvravelDebug.LogWarning("资源未到位,无法请求素材分类");
                yield return new WaitForSeconds(2f);
            }

            // Only AnimizAssetResourcesSolid resources are handled. Any other type is printed, and
            // category.isReady stays false, so Update never reloads items for it.
            if (asset is AnimizAssetResourcesSolid)
            {
                yield return processingAsset(asset as AnimizAssetResourcesSolid);
            }
            else
            {
                print("Unknow Assets type: " + asset.Name);
            }
            yield return new WaitForEndOfFrame();
        }

        private IEnumerator processingAsset(AnimizAssetResourcesSolid ass)
        {
            var loadedAsset = ass.Asset;
            this.loadedAsset = loadedAsset;
            string categoryUrl = loadedAsset.GetCategoryUrl();
            this.rootCategory = loadedAsset.GetRootCategory();
            var web = new UnityWebRequest();
            web.downloadHandler = new DownloadHandlerBuffer();
            web.url = categoryUrl;
            yield return web.SendWebRequest();
            string webResult   = web.downloadHandler.text;
            bool next    = false;
            var  cats    = new CategoryInfo[] { };
            // The callback always sets next, even when it logs an error or catches an exception,
            // so the wait loop below ends in every case where the callback runs.
            AnimizHelper.DownloadCategory(loadedAsset, (category, error) =>
            {
                try
                {
                    if (!string.IsNullOrEmpty(error))
                    {
                        Debug.LogError(error);
                    }
                    else
                    {
                        cats = category.data.categories;
                        loadedCats = cats;
                    }
                }
                catch
                {
                }
                next = true;
            });
            while (next == false)
            {
                yield return new WaitForEndOfFrame();
            }

            // On an error cats is still the empty array, so the category block shows only its "全部"
            // entry and ReloadItems uses rootCategory.
            loadedCats = cats;
            category.DrawOptions(cats);
            // Releases Update, which stops returning early and lets a pending dirty reload run.
            category.isReady = true;
            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Must run before Update does anything; it subscribes to the search and category events
        /// and draws an option list with only the default entry.
        /// </summary>
        internal void Init(ResourcePanelDrawer resourcePanelDrawer)
        {
            this.resourcePanelDrawer = resourcePanelDrawer;
            search.onImportBtnClick += tryImport;
            search.onSubmitText += submitKw;
            category.OnActiveNewCategory = onActivedCategory;
            isRunInit = true;

            this.category.DrawOptions(new CategoryInfo[0]);
        }

        /// <summary>
        /// Resets the keyword and the search box, then flags both a category reload and an item
        /// reload for the next Update.
        /// </summary>
        internal void UpdateAssetType(mResources res)
        {
            this.asset = res;
            submitKeyword = "";
            resourcePanelDrawer.ClearSearchBox();// 强制刷新搜索板

            isDirty = true;
            drawer.ClearList();
            isNewAssets = true;
        }

        /// <summary>
        /// Called with a toggle name from the category block; the list is cleared at once and
        /// refilled on the next ready Update.
        /// </summary>
        private void onActivedCategory(string newName)
        {
            activedCatName = newName;
            drawer.ClearList();
            isDirty = true;
        }

        /// <summary>
        /// A new search clears the category selection and sets the name to "全部", so the query runs
        /// against the root category unless a loaded category has that name.
        /// </summary>
        private void submitKw(string keyword)
        {
            this.resourcePanelDrawer.ResetSelectedCategory();
            activedCatName = "全部";// Reset!
            submitKeyword = keyword;
            drawer.ClearList();
            isDirty = true;
        }

        /// <summary>
        /// Picks the import action from the current resource's Name. Names without a case only show
        /// a warning tip.
        /// </summary>
        void tryImport()
        {
            switch (asset.Name)
            {
                case "音频":
                    Editor.AudioModule.ImportAudioFromFile();
                    break; 
                case "图像":
                    tryEnableImportImage();
                    break;
                case "视频":
                    tryEnableImportVideo();
                    break;
                default:
                    EvravelDebug.TipsWarning("unable import asset:" + asset.Name);
                    break;
            }
        }
        /// <summary>
        /// Video import only works while the build-board editor is running; otherwise it logs a
        /// warning.
        /// </summary>
        private void tryEnableImportVideo()
        {
            if (Editor.isRunningBuildBoardEditor)
            {
                Editor.BuildBoardEditor.ImportVideoToCurrentScene();
            }
            else
            {
                EvravelDebug.LogWarning("无法导入图片,请在场景编辑器中使用.");
            }
        }
        /// <summary>
        /// The canvas editor is checked before the build-board editor, so if both report running,
        /// the image goes to the canvas editor.
        /// </summary>
        private void tryEnableImportImage()
        {
            if (Editor.isRunningCanvasEditor)
            {
                Editor.CanvasEditor.ImportImageToCurrentScene();
            }
            else if (Editor.isRunningBuildBoardEditor)
            {
                Editor.BuildBoardEditor.ImportImageToCurrentScene();
            }
            else
            {
                EvravelDebug.LogWarning("无法导入图片,请在场景编辑器中使用.");
            }
        }
    }
}
