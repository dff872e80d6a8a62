/*
 * Pooled tile for one downloadable template. Initialize binds a virtual clip's asset, places the
 * tile, works out whether the template file is on disk, queued or downloading, or absent, and
 * starts an async thumbnail fetch. That status, together with the hover state, decides through
 * RefreshUIStatus which overlays and buttons are visible. Download progress goes to
 * templateScrollViewUI and is read back from it every frame, and a finished download is reported
 * through OnDownloadCompleted. Opening a template records a recent-project entry on the home page
 * and then loads the file.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using Evravel.AnimizRest;
using UnityGUIFramework.Essential;
using UnityEngine.EventSystems;
using System;
using System.IO;
using UnityEngine.Video;
using PeldaRel.UI.EditorUI;
using Image = UnityEngine.UI.Image;
using Button = UnityEngine.UI.Button;

namespace PeldaRel.UI.Home
{
    [Alias(prefabName = "HomeUi/TemplateItem")]
    class TemplateItemUI : Interactable, IObjectPoolObject
    {
        /// <summary>
        /// Shared by every tile and created by the first one to be instantiated; the thumbnail and
        /// the error icon both use it.
        /// </summary>
        static Material material;
        private ResourcePanelVirtualClip<AnimizAssetInfo> virtualClip;
        private AnimizAssetInfo assetInfo;
        [SerializeField] private string filePath;
        [SerializeField] private string fileName;
        [SerializeField] private TemplateStatus templateStatus;
        private float lastClickTime;
        /// <summary>
        /// A token for each binding. Initialize sets it to the current ticks, and a thumbnail
        /// callback whose captured token no longer matches belongs to an earlier binding of this
        /// pooled tile and is ignored.
        /// </summary>
        private long statusCode;

        [SerializeField] private RawImage thumbnail;
        [SerializeField] private Image rectMask;
        [SerializeField] private Image backgroundBox;
        [SerializeField] private Image loadingIcon;
        [SerializeField] private Image networkErrorIcon;
        [SerializeField] private Image downloadIcon;
        [SerializeField] private Image progressIcon;
        [SerializeField] private Image realProgressIcon;
        [SerializeField] private Image vipIcon;
        [SerializeField] private Image commercialIcon;
        [SerializeField] private Button downloadButton;
        [SerializeField] private Button openButton;
        [SerializeField] private Button previewButton;
        [SerializeField] private Text templateName;

        private TemplateScrollViewUI templateScrollViewUI;

        #region IObjectPoolObject
        public void OnInstantiate()
        {
            if (!material)
            {
                material = ResMgr.CreateRoundedUIMaterial(6, 246, 138);
            }

            thumbnail.material = material;
            networkErrorIcon.material = material;
        }
        public void Prepare()
        {
            gameObject.SetActive(true);
        }
        public void Recycle()
        {
            gameObject.SetActive(false);
            // Only the status is reset here; the asset and the token are replaced on the next
            // Initialize.
            templateStatus = TemplateStatus.Unknown;
        }
        #endregion

        internal void Initialize(ResourcePanelVirtualClip<AnimizAssetInfo> virtualClip, TemplateScrollViewUI templateScrollViewUI)
        {
            this.statusCode = DateTime.Now.Ticks;
            this.virtualClip = virtualClip;
            this.assetInfo = virtualClip.Asset;
            this.templateScrollViewUI = templateScrollViewUI;
            this.templateStatus = TemplateStatus.Unknown;
            // The GameObject name doubles as the template name used by OnOpen and OnPreview.
            name = templateName.text = assetInfo.name;
            Rect.anchoredPosition = virtualClip.anchorPosition;

            GetTemplateStatus();
            RefreshUIStatus();
            InitThumbnail(statusCode);
        }
        private void GetTemplateStatus()
        {
            // The local copy is named after the URL's last segment: a URL ending in a/b/pack.zip
            // maps to Template/pack.zip under Storage.Download.
            fileName = Path.GetFileName(assetInfo.url);
            filePath = Path.Combine(Storage.Download, "Template", fileName);
            // A file on disk wins over any queued or running download of the same URL.
            if (File.Exists(filePath))
            {
                templateStatus = TemplateStatus.Downloaded;
                return;
            }

            if (DownloadMgr.IsWaitingDownload(assetInfo.url) || DownloadMgr.isDownloading(assetInfo.url))
            {
                templateStatus = TemplateStatus.Downloading;
                return;
            }
            templateStatus = TemplateStatus.NotDownload;
        }
        private void InitThumbnail(long statusCode)
        {
            // The thumbnail is hidden and the loading icon shown until the callback arrives; on
            // failure the error icon takes the loading icon's place.
            thumbnail.color = Color.clear;
            loadingIcon.gameObject.SetActive(true);
            DownloadMgr.DownloadThumbnailAsync(assetInfo.thumbnail, t2d =>
            {
                if (statusCode != this.statusCode)
                {
                    return;
                }
                loadingIcon.gameObject.SetActive(false);
                if (t2d == null)
                {
                    EvravelDebug.LogError("获取模板缩略图失败");
                    networkErrorIcon.gameObject.SetActive(true);
                    return;
                }
                networkErrorIcon.gameObject.SetActive(false);
                thumbnail.texture = t2d;
            });
        }

        protected override void Start()
        {
            downloadButton.onClick.AddListener(OnDownload);
            openButton.onClick.AddListener(OnOpen);
            previewButton.onClick.AddListener(OnPreview);
        }
        private void Update()
        {
            MonitoringDoubleClick();
            UpdateDownloadProgress();
        }
        private void MonitoringDoubleClick()
        {
            // A second press within 0.5 s while hovered counts as a double-click, and it starts a
            // download only if the template is neither on disk nor queued. Resetting lastClickTime
            // to 0 stops a third quick press from counting again: presses at 3.0 s and 3.3 s make
            // a double, and one at 3.6 s starts a new pair.
            if (Input.GetMouseButtonDown(0) && isHovered)
            {
                if (Time.time - lastClickTime < 0.5f)
                {
                    GetTemplateStatus();
                    if (templateStatus == TemplateStatus.NotDownload)
                    {
                        OnDownload();
                    }
                    lastClickTime = 0;
                }
                else
                {
                    lastClickTime = Time.time;
                }
            }
        }
        private void UpdateDownloadProgress()
        {
            if (templateStatus == TemplateStatus.Downloading)
            {
                progressIcon.gameObject.SetActive(true);
                float progress = templateScrollViewUI.GetDownloadProgress(assetInfo.id);
                // A negative progress leaves the last fill amount in place.
                if (progress < 0)
                {
                    return;
                }
                realProgressIcon.fillAmount = progress;
            }
            else
            {
                progressIcon.gameObject.SetActive(false);
            }
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            GetTemplateStatus();
            RefreshUIStatus();
        }
        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            GetTemplateStatus();
            RefreshUIStatus();
        }

        /// <summary>
        /// Every overlay is worked out from GraphicState and templateStatus alone, so repeated
        /// calls give the same result. For example, hovered with NotDownload shows the mask, the
        /// hover background and the download and preview buttons, and hides the open button, the
        /// progress icon and the badges.
        /// </summary>
        private void RefreshUIStatus()
        {
            //1.设置遮罩
            if (GraphicState != GraphicState.Normal && templateStatus != TemplateStatus.Downloaded)
            {
                rectMask.gameObject.SetActive(true);
            }
            else
            {
                rectMask.gameObject.SetActive(false);
            }

            //2.设置滑过时显示的背景
            backgroundBox.gameObject.SetActive(GraphicState != GraphicState.Normal);

            //3.设置下载按钮
            if (GraphicState != GraphicState.Normal && templateStatus == TemplateStatus.NotDownload)
            {
                downloadButton.gameObject.SetActive(true);
            }
            else
            {
                downloadButton.gameObject.SetActive(false);
            }

            //4.设置进度图标
            progressIcon.gameObject.SetActive(templateStatus == TemplateStatus.Downloading);

            //5.设置打开按钮
            openButton.gameObject.SetActive(templateStatus == TemplateStatus.Downloaded);

            //6.设置预览按钮
            previewButton.gameObject.SetActive(GraphicState != GraphicState.Normal);

            //7.设置商业图标
            if (assetInfo.commercial.ToLower() == "y" && GraphicState == GraphicState.Normal)
            {
                commercialIcon.gameObject.SetActive(true);
            }
            else
            {
                commercialIcon.gameObject.SetActive(false);
            }
            //8.设置VIP图标
            if (assetInfo.vip == 1 && GraphicState == GraphicState.Normal)
            {
                vipIcon.gameObject.SetActive(true);
            }
            else
            {
                vipIcon.gameObject.SetActive(false);
            }
        }

        internal void OnDownload()
        {
            // The tile is marked as downloading before the request starts, so it shows progress at
            // once.
            templateStatus = TemplateStatus.Downloading;

            // The id, name and path are captured in locals, so the callbacks report this asset
            // even if the pooled tile is rebound to another one before the download ends.
            int assetId = assetInfo.id;
            string name = string.Copy(assetInfo.name);
            string filePath = string.Copy(this.filePath);
            realProgressIcon.fillAmount = 0;
            RefreshUIStatus();
            // The first progress argument is unused; progress is stored per asset id in the scroll
            // view.
            DownloadMgr.DownloadItsCache(assetInfo.url, (str, progress) =>
            {
                templateScrollViewUI?.AddDownloadProgress(assetId, progress);
            }, (isSuccess, tempPath) =>
            {
                if (isSuccess)
                {
                    try
                    {
                        // The template folder is created if needed and the temp file moved to its
                        // final path. Completion is reported only when the move succeeds, and a
                        // failed move is just logged.
                        Storage.EnsureFolder(Path.Combine(Storage.Download, "Template"));
                        Storage.Move(tempPath, filePath);
                        EvravelDebug.Log("模板[" + name + "]下载完成", "#0F0");

                        templateScrollViewUI?.OnDownloadCompleted(Path.GetFileName(filePath));
                    }
                    catch (Exception e)
                    {

                        EvravelDebug.LogError($"移动临时文件到指定路径异常\n{e.Message}");
                    }
                }
                else
                {
                    // No status is set on failure. The next GetTemplateStatus call, on pointer
                    // enter or exit or on a double-click, works it out again from disk and the
                    // download queue.
                    string fileName = Path.GetFileName(tempPath);
                    EvravelDebug.LogError("下载模板“" + fileName + "”失败");
                }
            });
        }
        internal void SetTemplateStatus(TemplateStatus templateStatus)
        {
            this.templateStatus = templateStatus;
            RefreshUIStatus();
        }

        internal void OnOpen()
        {
            // The record points at a thumbnail path in Storage.Temp named after the thumbnail
            // URL's last segment.
            string thumbnailName = Path.GetFileName(assetInfo.thumbnail);
            string thumbnailPath = Path.Combine(Storage.Temp, "Thumbnail", thumbnailName);

            var recentProjectData = new RecentProjectData()
            {
                Name = name,
                WriteTime = DateTime.Now,
                ThumbnailFilePath = thumbnailPath,
                VIP = assetInfo.vip,
                Commercial = assetInfo.commercial,
                ProjectFilePath = filePath
            };

            UIMgr.Homepage.AddRecentProject(recentProjectData);

            EvravelDebug.Tips("加载模板:" + name, "#0f0");
            SceneMgr.LoadProjectExtra(filePath, false);
        }
        private void OnPreview()
        {
            // The preview window receives the current status plus OnDownload and OnOpen, so it can
            // start either action; it runs as a named coroutine.
            CoroutineProcessor.Begin(GlobalCanvas.Singleton.PreviewWindow.OpenWindow(assetInfo, filePath, templateStatus, OnDownload, OnOpen), "预览" + name + "模板");
        }
    }
}
