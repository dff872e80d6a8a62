/*
 * Drives the home template list. It builds the content, loading, empty and reload elements,
 * creates its TemplateScrollViewUI on the first UI check, and requests template categories.
 * Templates are queried only after a successful category response. The results go to the UI for
 * layout, each thumbnail is downloaded by its own coroutine into a temporary Thumbnail folder, and
 * the UI then moves already downloaded templates. Both request operations are handed to the UI so
 * it can show loading and failure states. SearchTemplate resets the UI and repeats the template
 * query with a keyword.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Evravel.AnimizRest;
using QualaDex.RemoteResource;
using UnityEngine;
using UnityEngine.Networking;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using PeldaRel.UI.Common;
using PeldaRel.UI.EditorUI;
using PeldaRel.UI.Home;

namespace PeldaRel.UI
{
    class TemplateScrollView : UGUILayout
    {
        AssetRequestOperation<CategoryResponse> categoryRequest;
        AssetRequestOperation<AnimizQueryResponse> templateRequest;

        string thumbnailStoragePath;

        TemplateScrollViewUI templateScrollViewUI;
        UGUILayout content;
        LoadingFlag loadingFlag;
        NoProject noProject;
        ReloadButton reloadButton;

        public TemplateScrollView(string name, params UGUILayoutOption[] options) : base(name, options)
        {
            InitializeComponent();
            // The thumbnail folder is created at construction, before any download writes into it.
            InitStoragePath();
        }

        private void InitializeComponent()
        {
            content = new UGUILayout("Content", UGUILayoutOptions.Padding(0), UGUILayoutOptions.MaskGraphic(0, 0, 0, 0, 0, 0));

            loadingFlag = new LoadingFlag();
            noProject = new NoProject("No Project");
            reloadButton = new ReloadButton();

            AddElements(content, loadingFlag, noProject,reloadButton);
        }

        private void InitStoragePath()
        {
            thumbnailStoragePath = Path.Combine(Storage.Temp, "Thumbnail");
            Storage.EnsureFolder(thumbnailStoragePath);
        }

        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                Element = templateScrollViewUI = CreateBlankInstance<TemplateScrollViewUI>();
                templateScrollViewUI.scrollView = this;
                UpdateGUIOptions();
            }
        }

        protected override IEnumerator AfterCheckUI()
        {
            yield return null;
            // The UI must be initialized before the request starts, because the object pool that
            // SetTemplateData draws from is created here.
            templateScrollViewUI.Initialize(content.Rect, loadingFlag, noProject, reloadButton);
            RequestCategory();
        }

        /// <summary>
        /// 请求模板分类数据
        /// </summary>
        internal void RequestCategory()
        {
            categoryRequest = RRSUtil.HomeTemplate.GetCategory(OnGetCategory);
            templateScrollViewUI.SetCategoryRequest(categoryRequest);
        }

        private void OnGetCategory()
        {
            var response = categoryRequest.GetContent();

            // A null response, or a code that is not "ok" ignoring case, logs the message and
            // returns without requesting templates.
            if(response == null || response.code.ToLower() != "ok")
            {
                EvravelDebug.LogError($"获取模板分类错误：{response?.msg}");
                return;
            }
            RequestTemplate();
        }

        /// <summary>
        /// 获取模板数据
        /// </summary>
        private void RequestTemplate(string keyword = "")
        {
            var sproRoot = RRSUtil.HomeTemplate.Template.GetRootCategory();
            // A single page of up to 1000 templates under the root category is requested, and an
            // empty keyword gives the unfiltered list.
            var queryInfo = new QueryInfo()
            {
                category = sproRoot,
                keyword = keyword,
                page = 1,
                pagesize = 1000
            };

            templateRequest = RRSUtil.HomeTemplate.QueryTemplateListResponse(queryInfo, OnRequestTemplate);
            templateScrollViewUI.SetTemplateRequest(templateRequest);
        }

        private void OnRequestTemplate(AnimizQueryResponse response)
        {
            if(response.code.ToLower( ) == "ok")
            {
                var infoCount = response.data.total;
                // Page count is the total divided by 1000, rounded up. For example, 2500 gives 2 +
                // 1 = 3 and 2000 gives 2. The count is only logged; just page 1 is queried.
                var page = infoCount / 1000 + (infoCount % 1000 == 0 ? 0 : 1);
                EvravelDebug.Log($"共计{infoCount}个模板，可以加载{page}页");
                templateScrollViewUI.SetTemplateData(response.data.list);

                // Thumbnails are cached and downloaded templates moved only after an "ok"
                // response.
                CacheThumbnails(response.data.list);
                templateScrollViewUI.MoveDownloadedTemplate();
            }
            else
            {
                EvravelDebug.LogError("网络异常，请求模板失败");
            }
        }

        /// <summary>
        /// 缓存所有模板缩略图
        /// </summary>
        /// <param name="infos"></param>
        private void CacheThumbnails(AnimizAssetInfo[] infos)
        {
            var count = infos.Length;

            for (int i = 0; i < count; i++)
            {
                // Each thumbnail gets its own coroutine, so the downloads run side by side and
                // finish in no fixed order.
                CoroutineProcessor.Begin(CacheThumbnail(infos[i]), "缓存缩略图");
            }
        }

        /// <summary>
        /// 下载并缓存单个缩略图
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private IEnumerator CacheThumbnail(AnimizAssetInfo info)
        {
            var request = UnityWebRequestTexture.GetTexture(info.thumbnail);
            request.downloadHandler = new DownloadHandlerTexture();

            yield return request.SendWebRequest();

            // After an error is logged, the method still goes on to the write below.
            if (!string.IsNullOrWhiteSpace(request.error))
            {
                EvravelDebug.LogError("下载[" + info.name + "]的缩略图失败，错误信息如下：\n" + request.error);
            }

            // The cached file is named after the last segment of the thumbnail URL. Two templates
            // with the same file name therefore write to the same path.
            var fileName = Path.GetFileName(info.thumbnail);
            var filePath = Path.Combine(thumbnailStoragePath, fileName);

            // A failed write is logged inside the coroutine instead of ending it with an
            // exception.
            try
            {
                File.WriteAllBytes(filePath, request.downloadHandler.data);
            }
            catch (System.Exception e)
            {
                EvravelDebug.LogError(e);
            }
        }

        /// <summary>
        /// 搜索模板数据
        /// </summary>
        /// <param name="keyword"></param>
        internal void SearchTemplate(string keyword)
        {
            // Clearing the clips first matters because SetTemplateData adds them with
            // Dictionary.Add, which throws on a key already present from the previous list.
            templateScrollViewUI.Initialize();
            RequestTemplate(keyword);
        }
    }
}
