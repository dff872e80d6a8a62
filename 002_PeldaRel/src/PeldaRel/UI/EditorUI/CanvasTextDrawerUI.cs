/*
 * Keeps a text-style list in step with the chosen resource type and adds new texts to the active
 * canvas. UpdateAssetType stores the resource and raises two flags. Update, polled every frame,
 * starts the ReloadCategory coroutine once per change, then waits until the category download
 * callback sets isDownloadFinished. After that it runs ReloadScrollView, which queries page 1 of
 * the assets and hands the returned list to the scroll view. Start subscribes to the button that
 * Initiaize stores, so Initiaize has to run before Start.
 */
using Evravel.AnimizRest;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using PeldaRel.ExAssets;
using PeldaRel.UI;
using Button = UnityEngine.UI.Button;

namespace PeldaRel.UI.EditorUI
{
    class CanvasTextDrawerUI : UIElement
    {
        CanvasTextDrawer canvasTextDrawer;

        Button addTextButton;
        /// <summary>
        /// Page size sent with every query; since ReloadScrollView always asks for page 1, at most
        /// this many items are drawn.
        /// </summary>
        int pageSize = 999;
        CanvasTextStyleScrollView canvasTextStyleScrollView;

        mResources mResources;
        /// <summary>
        /// UpdateAssetType sets both together: isNewAssetType starts the category reload, and
        /// isDirty requests the list refresh once that reload finishes.
        /// </summary>
        bool isNewAssetType = false, isDirty = false;
        /// <summary>
        /// Gates the list refresh: cleared when a reload starts and set by OnDownloadCategory
        /// whether the download succeeded or not.
        /// </summary>
        bool isDownloadFinished = false;


        AnimizAsset curAssetType;

        CategoryInfo[] categoryInfos;
        /// <summary>
        /// Used as the category of every asset query in ReloadScrollView.
        /// </summary>
        CategoryInfo rootCategory;  //ROOT类型
        CategoryInfo selectedCategory;  //当前选中的分类
        int curPage = 1;

        #region 生命周期函数
        protected override void Start()
        {
            addTextButton.onClick.AddListener(OnAddText);
        }

        public void Initiaize(CanvasTextDrawer canvasTextDrawer, Button addTextButton, CanvasTextStyleScrollView canvasTextStyleScrollView)
        {
            this.canvasTextDrawer = canvasTextDrawer;
            this.addTextButton = addTextButton;
            this.canvasTextStyleScrollView = canvasTextStyleScrollView;
        }

        void Update()
        {
            // Nothing runs until the scroll view and its element exist, so flags raised earlier
            // wait here and are acted on later.
            if (!canvasTextStyleScrollView?.Element)
            {
                return;
            }
            if (isNewAssetType)
            {
                // Cleared before starting so the refresh below waits for the new categories, not
                // the previous download.
                isDownloadFinished = false;
                CoroutineProcessor.Begin(ReloadCategory(), "重新加载二级资源分类");
                // Resetting the flag makes the coroutine start only once per UpdateAssetType call.
                isNewAssetType = false;
            }
            // While waiting, isDirty stays set, so the refresh runs on the first frame after the
            // download ends.
            if (!isDownloadFinished)
            {
                return;
            }
            if (isDirty)
            {
                ReloadScrollView();
                isDirty = false;
            }
        }
        #endregion

        #region 交互逻辑
        void OnAddText()
        {
            // The text starts at the current player time and lasts two seconds, e.g. at 5.0 it
            // spans 5.0 to 7.0.
            float index = Player.Time.time;
            float start = index, end = index + 2f;
            VisionTextBehaviour text = CanvasEditorProperty.CreateText(PeldaRelEditor.Editor.CanvasEditor.ActiveCanvas, start, end);
            text.name = "新建文本";
        }
        #endregion

        #region 二级分类交互
        internal void UpdateAssetType(mResources mResources)
        {
            this.mResources = mResources;
            // The work happens on the next Update, not here.
            isNewAssetType = true;//通知协程加载二级分类
            isDirty = true;//通知刷新UI
        }

        /// <summary>
        /// 加载二级分类
        /// </summary>
        /// <returns></returns>
        IEnumerator ReloadCategory()
        {
            yield return new WaitForEndOfFrame();
            // Polls every two seconds and only leaves the loop once a resource has been set.
            while (mResources == null)
            {
                EvravelDebug.LogWarning("暂未获取到一级资源分类，等待2秒重新加载……");
                yield return new WaitForSeconds(2f);
            }
            if (mResources == null)
            {
                EvravelDebug.LogError("网络异常，需编写异常处理方案");
            }
            // For any other resource type isDownloadFinished stays false, so Update never
            // refreshes the list.
            if (mResources is AnimizAssetResourcesSolid)
            {
                curAssetType = (mResources as AnimizAssetResourcesSolid).Asset;
                rootCategory = curAssetType.GetRootCategory();
                //curAssetType.categories 是最底层的cagegory，根本不是所有的
                AnimizHelper.DownloadCategory(curAssetType, OnDownloadCategory, 10);
                // Holds the coroutine until OnDownloadCategory reports completion.
                while (!isDownloadFinished)
                {
                    yield return new WaitForEndOfFrame();
                }
                EvravelDebug.Log("暂无二级资源分类筛选选项");
            }
            else
            {
                EvravelDebug.LogWarning("未知一级资源类型");
            }
        }

        /// <summary>
        /// 下载二级分类信息的回调
        /// </summary>
        /// <param name="response"></param>
        void OnDownloadCategory(CategoryResponse response, string error)
        {
            try
            {
                // Errors and exceptions are only logged; the flag below is still set, so the
                // waiting coroutine and Update both carry on.
                if (!string.IsNullOrEmpty(error))
                {
                    EvravelDebug.LogError(error);
                }
                else
                {
                    CategoryInfo[] categoryInfoArray = response.data.categories;
                    categoryInfos = categoryInfoArray;
                }
            }
            catch (Exception e)
            {
                EvravelDebug.LogError(e.Message);
            }
            isDownloadFinished = true;
        }
        #endregion

        #region UI加载逻辑
        void ReloadScrollView()
        {
            // Every reload starts again from the first page.
            curPage = 1;
            QueryInfo queryInfo = new QueryInfo()
            {
                category = rootCategory,
                page = curPage,
                pagesize = pageSize,
                keyword = ""
            };
            EvravelNetworkUtil.LoadAssets<AnimizQueryResponse>(curAssetType, queryInfo, OnLoadAssets);
        }

        /// <summary>
        /// 加载素材回调
        /// </summary>
        /// <returns></returns>
        void OnLoadAssets(AnimizQueryResponse response)
        {
            if (!response.isOk())
            {
                EvravelDebug.LogError(response?.msg);
                return;
            }

            int total = response.data.total;
            // Rounds up, e.g. total 2000 with pageSize 999 gives 2 + 1 = 3 pages; the count is
            // only shown in the tip.
            int numberOfPage = total / pageSize + (total % pageSize == 0 ? 0 : 1);
            EvravelDebug.Tips($"可以加载:{numberOfPage}页,共计 {total} 对象");

            canvasTextStyleScrollView.DrawList(response.data.list);
        }
        #endregion
    }
}
