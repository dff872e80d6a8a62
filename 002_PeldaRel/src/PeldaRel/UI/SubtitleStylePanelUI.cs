/*
 * Popup that lists subtitle styles. It fetches the text asset records, downloads each style file
 * into a local folder, then gives the list to the scroll view. LoadAssetInfo resolves the asset
 * type and root category and queries one page of up to 1000 records. On failure OnLoadAssets
 * restarts it, up to ten times. On success DownloadAsset handles the assets one at a time: request
 * the etag, build the local path, download only if missing, and wait for OnDownloadFinished to
 * move the temp file there. filePath and isDownloading are shared between the coroutine and that
 * callback. A left click anywhere outside the popup hides it.
 */
using Evravel.AnimizRest;
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using PeldaRel.ExAssets;
using PeldaRel.UI.Setting;
using PeldaRel.UI.EditorUI;

namespace PeldaRel.UI
{
    internal class SubtitleStylePanelUI : RectMonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] SubtitlesSettingPanel subtitlesSettingPanel;

        [SerializeField] SubtitleStyleScrollViewUI subititleStyleScrollView;
        AnimizAsset assetType;

        CategoryInfo rootCategory;

        string filePath = "";

        bool isDownloading = false;

        bool isEnter = false;

        protected override void OnEnable()
        {
            // Moves the popup to the end of its sibling list each time it is enabled, so it draws
            // above its siblings.
            transform.SetAsLastSibling();
        }

        protected override void Start()
        {
            var parentPanel = GetComponentInParent<SubtitlesSettingPanel>();
            // Reparents to the settings panel, keeping world position; if none is found, the null
            // parent moves it to the scene root.
            transform.SetParent(parentPanel?.transform, true);

            Rect.anchorMin = new Vector2(0, 1);
            Rect.anchorMax = new Vector2(1, 1);
            Rect.pivot = new Vector2(.5f, 1);
            // Stretched across the parent's top edge, with its top placed 95 units below it.
            Rect.anchoredPosition = new Vector2(0, -95);

            gameObject.AddComponent<GlobalPopupPanel>();
        }

        private void Update()
        {
            // isEnter is maintained by the pointer handlers below, so any left press while the
            // pointer is outside the popup hides it.
            if (!isEnter && Input.GetMouseButtonDown(0))
            {
                transform.gameObject.SetActive(false);
            }
        }

        #region 处理鼠标进出

        public void OnPointerEnter(PointerEventData eventData)
        {
            isEnter = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            isEnter = false;
        }

        #endregion

        #region 读取资源信息的网络服务

        /// <summary>
        /// 从网络上读取全部的【文本】
        /// </summary>
        /// <returns></returns>
        internal IEnumerator LoadAssetInfo()
        {
            yield return null;
            //获取文本的资源类型
            var mRes = PeldaRelEditor.Editor.CanvasEditor.GetAssetType("文本");
            // If the result is not this resource type, assetType and rootCategory keep their
            // earlier values.
            if (mRes is AnimizAssetResourcesSolid animizAssetResources)
            {
                assetType = animizAssetResources.Asset;
                rootCategory = assetType.GetRootCategory();
            }

            //装载素材的基本条件
            var queryInfo = new QueryInfo()
            {
                category = rootCategory,
                page = 1,
                pagesize = 1000,
                keyword = ""
            };

            // The response arrives asynchronously in OnLoadAssets.
            EvravelNetworkUtil.LoadAssets<AnimizQueryResponse>(assetType, queryInfo, OnLoadAssets);
        }

        /// <summary>
        /// Counts failed loads over the component's lifetime; it is not reset on success.
        /// </summary>
        int overloadCount = 0;

        private void OnLoadAssets(AnimizQueryResponse response)
        {
            if (!EvravelHelper.isOk(response))
            {
                EvravelDebug.LogError(response?.msg);
                // Retries while the count is 0 to 9, so at most ten reloads; the log text shows
                // the count before it is incremented, so the first retry reports 0.
                if (overloadCount < 10)
                {
                    CoroutineProcessor.Begin(LoadAssetInfo(), $"网络异常，第{overloadCount}次重载资源信息");
                    overloadCount++;
                }
                else
                {
                    GlobalCanvas.MessageBox("网络异常", "加载字幕样式下拉列表失败");
                }
                return;
            }

            // pages is total divided by 1000, rounded up: total 2500 gives d = 2, remainder 500 >
            // 0, so 3 pages. It is only reported; the list from this one response is what gets
            // downloaded.
            int total = response.data.total, d = total / 1000,
                pages = (d + (total - 1000 * d > 0 ? 1 : 0));

            EvravelDebug.Tips($"可以加载:{pages}页,共计 {total} 对象");

            CoroutineProcessor.Begin(DownloadAsset(response.data.list), "下载资源");
        }
        #endregion

        private IEnumerator DownloadAsset(AnimizAssetInfo[] assetInfos)
        {
            int count = assetInfos.Length;
            string etag = "";
            var folder = Path.Combine(Storage.Download, folderName);
            if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
            for (int i = 0; i < count; i++)
            {
                // Each asset blocks the loop until its etag callback fires, so etag requests never
                // overlap.
                bool isWaitingEtag = true;
                DownloadMgr.RequestETag(assetInfos[i].url, delegate (string etag1, bool isSuccess, string a)
                {
                    isWaitingEtag = false;
                    if (isSuccess) etag = etag1;
                });
                while (isWaitingEtag)
                {
                    yield return new WaitForEndOfFrame();
                }

                // This naming, etag plus .vtsd or else the URL's file name, must stay in step with
                // the lookup in SubtitleStyleItemUI.Initilize.
                if (!string.IsNullOrWhiteSpace(etag))
                {
                    filePath = Path.Combine(folder, etag);
                    filePath += ".vtsd";  // 自定义的下载文件类型
                }
                else
                {
                    var fileName = Path.GetFileName(assetInfos[i].url);
                    filePath = Path.Combine(folder, fileName);
                }

                // Existing files are not downloaded again; isDownloading then stays false and the
                // wait below passes straight through.
                if (!File.Exists(filePath))
                {
                    isDownloading = true;
                    DownloadMgr.DownloadItsCache(assetInfos[i].url, delegate (string s, float progress)
                    {
                        EvravelDebug.Log($"{assetInfos[i].name}下载进度：{progress}");
                    }, OnDownloadFinished);
                }
                // Waits for OnDownloadFinished, which clears the flag. That keeps filePath
                // unchanged until the callback has used it.
                while (isDownloading)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            // Runs only after every asset has been checked or downloaded.
            subititleStyleScrollView.Initialize(assetInfos);
        }

        private void OnDownloadFinished(bool isSuccess, string tempPath)
        {
            // Cleared before the move so the waiting coroutine continues even if moving the file
            // throws.
            isDownloading = false;
            if (isSuccess)
            {
                try
                {
                    // Move failures are only logged, so the loop goes on to the next asset.
                    Storage.Move(tempPath, filePath);
                }
                catch (Exception e)
                {
                    EvravelDebug.LogError("移动临时文件到指定文件夹异常\n" + e.Message);
                }
            }
            else
            {
                var fileName = Path.GetFileName(tempPath);
                EvravelDebug.LogError($"下载字幕样式“{fileName}”失败");
            }
        }

        /// <summary> 下载资源保存的文件夹名称 </summary>
        const string folderName = "Subtitle Styles";

        /// <summary>
        /// Forwards the chosen style to the settings panel assigned in the inspector.
        /// </summary>
        internal void ChangeSubtitleStyle(string name, FontStyleData fontStyleData)
        {
            subtitlesSettingPanel.SetSubtitleStyle(name, fontStyleData);
        }
    }
}
