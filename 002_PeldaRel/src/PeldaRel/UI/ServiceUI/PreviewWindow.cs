/*
 * Plays a preview video for an asset in a popup and offers a download or apply action.
 * PreviewWindow loads the prefab-backed PreviewWindowUI lazily. Both OpenWindow coroutines wait
 * for it before initializing it and showing it with the grey background. The UI asks Storage for
 * the preview video and shows a loading or error state until the callback arrives, then plays the
 * video into a render texture. Its button label and action follow the template status, which
 * Update moves from Downloading to Downloaded once the file appears.
 */
using System;
using System.Collections;
using Evravel.AnimizRest;
using UnityEngine;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel.UI.ServiceUI
{
    public class PreviewWindow : UGUILayout
    {
        private PreviewWindowUI previewWindowUI;

        public PreviewWindow()
        {
            name = "Preview Window";
        }

        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                Element = previewWindowUI = UIMgr.Load<PreviewWindowUI>(Parent.Rect);
                Element.gameObject.AddComponent<GlobalPopupPanel>();
            }
        }

        internal IEnumerator OpenWindow(
            AnimizAssetInfo animizAssetInfo,
            string filePath,
            Home.TemplateStatus templateStatus,
            Action onDownload,
            Action onApply)
        {
            // checkMe sets previewWindowUI one frame after layout checking starts, so a call made
            // earlier just waits here.
            while (previewWindowUI == null)
                yield return new WaitForEndOfFrame();

            previewWindowUI.Initialize(animizAssetInfo, filePath, templateStatus, onDownload, onApply);
            GlobalCanvas.SetGreyBackgroundActive(true);
            SetVisible(true);
        }

        /// <summary>
        /// Used when the asset only needs applying; applyNow becomes the apply action.
        /// </summary>
        public IEnumerator OpenWindow(AnimizAssetInfo animizAssetInfo, Action applyNow)
        {
            while (previewWindowUI == null)
                yield return new WaitForEndOfFrame();

            previewWindowUI.Initialize(animizAssetInfo, applyNow);
            GlobalCanvas.SetGreyBackgroundActive(true);
            SetVisible(true);
        }
    }

    [Alias(prefabName = "ServiceUI/PreviewWindow")]
    public class PreviewWindowUI : UIElement
    {
        [SerializeField]
        private UnityEngine.UI.Text title;

        [SerializeField]
        private UnityEngine.UI.Text playbackDuration;

        [SerializeField]
        private UnityEngine.UI.Text applyButtonText;

        [SerializeField]
        private UnityEngine.UI.Button closeButton;

        [SerializeField]
        private UnityEngine.UI.Button playButton;

        [SerializeField]
        private UnityEngine.UI.Button pauseButton;

        [SerializeField]
        private UnityEngine.UI.Button applyButton;

        [SerializeField]
        private UnityEngine.UI.RawImage videoTexture;

        [SerializeField]
        private UnityEngine.Video.VideoPlayer videoPlayer;

        [SerializeField]
        private UnityEngine.GameObject loadingFlag;

        [SerializeField]
        private UnityEngine.GameObject networkErrorIcon;

        [SerializeField]
        private UnityEngine.UI.Slider progressBar;

        private AnimizAssetInfo animizAssetInfo;
        private string filePath;
        private Home.TemplateStatus templateStatus;

        private Action onDownload;
        private Action onApply;

        /// <summary>
        /// Cleared while UpdateVideoProgress writes the slider, so the slider's change event does
        /// not seek the video.
        /// </summary>
        private bool draggable;
        private bool isVideoReady = false;

        internal void Initialize(
            AnimizAssetInfo animizAssetInfo,
            string filePath,
            Home.TemplateStatus templateStatus,
            Action onDownload,
            Action onApply)
        {
            this.animizAssetInfo = animizAssetInfo;
            this.filePath = filePath;
            this.templateStatus = templateStatus;
            this.onDownload = onDownload;
            this.onApply = onApply;

            InitCommonUI();
            // The callback receives a success flag and a playable address; until it arrives the
            // loading indicator stays on and the controls stay disabled.
            Storage.UsingVideoCache(animizAssetInfo.profile.preview, OnUsingVideoCache);
        }

        internal void Initialize(AnimizAssetInfo animizAssetInfo, Action applyNow)
        {
            this.animizAssetInfo = animizAssetInfo;
            // filePath and onDownload keep whatever an earlier call stored; with status Unknown
            // neither is used, since only the apply branch can run.
            templateStatus = Home.TemplateStatus.Unknown;
            onApply = applyNow;

            InitCommonUI();
            Storage.UsingVideoCache(animizAssetInfo.profile.preview, OnUsingVideoCache);
        }

        private void InitCommonUI()
        {
            title.text = $"{animizAssetInfo.name} - 预览";
            videoPlayer.gameObject.SetActive(false);
            loadingFlag.SetActive(true);
            networkErrorIcon.SetActive(false);

            // A status other than these four leaves the label as it was.
            if (templateStatus == Home.TemplateStatus.NotDownload)
            {
                applyButtonText.text = "立即下载";
            }
            else if (templateStatus == Home.TemplateStatus.Downloading)
            {
                applyButtonText.text = "下载中……";
            }
            else if (templateStatus == Home.TemplateStatus.Downloaded || templateStatus == Home.TemplateStatus.Unknown)
            {
                applyButtonText.text = "立即应用";
            }

            SetOperationBarStatus(false);
            isVideoReady = false;
        }

        /// <summary>
        /// On failure the error icon replaces the loading indicator and the controls stay disabled;
        /// on success playback starts at once.
        /// </summary>
        private void OnUsingVideoCache(bool isSuccess, string url)
        {
            if (!isSuccess)
            {
                loadingFlag.SetActive(false);
                networkErrorIcon.SetActive(true);
                return;
            }

            isVideoReady = true;
            loadingFlag.SetActive(false);
            videoPlayer.gameObject.SetActive(true);
            videoPlayer.url = url;
            SetOperationBarStatus(true);
            OnPlayVideo();
        }

        private void SetOperationBarStatus(bool isInteractable)
        {
            pauseButton.interactable = isInteractable;
            progressBar.interactable = isInteractable;
            // The apply button stays disabled while a download runs, even once the video is ready.
            applyButton.interactable = isInteractable && templateStatus != Home.TemplateStatus.Downloading;
        }

        protected override void Start()
        {
            closeButton.onClick.AddListener(OnCloseWindow);
            playButton.onClick.AddListener(OnPlayVideo);
            pauseButton.onClick.AddListener(OnPauseVideo);
            applyButton.onClick.AddListener(OnApplyNow);
            progressBar.onValueChanged.AddListener(OnChangedProgress);
            // The render texture is created once, in Start, from the RawImage size at that moment.
            videoPlayer.targetTexture = GenerateRenderTexture();
            videoTexture.texture = videoPlayer.targetTexture;
        }

        private RenderTexture GenerateRenderTexture()
        {
            var rect = videoTexture.rectTransform.rect;
            // The rect size is truncated to whole pixels, so 640.7 by 360.2 gives a 640 by 360
            // texture.
            int width = (int)rect.width;
            int height = (int)rect.height;
            var renderTexture = RenderTexture.GetTemporary(width, height);
            return renderTexture;
        }

        private void Update()
        {
            UpdateVideoProgress();
            MonitoringTemplateStatus();
        }

        private void UpdateVideoProgress()
        {
            draggable = false;
            // A zero length makes the ratio NaN at time zero, and the bar then shows 0; otherwise,
            // for example, 30 of 120 seconds gives 0.25.
            if (double.IsNaN(videoPlayer.clockTime / videoPlayer.length))
                progressBar.value = 0;
            else
                progressBar.value = (float)(videoPlayer.clockTime / videoPlayer.length);
            playbackDuration.text = $"{ToTime(videoPlayer.clockTime)} / {ToTime(videoPlayer.length)}";
            draggable = true;
        }

        private void MonitoringTemplateStatus()
        {
            // Polls the file each frame during a download; once the file appears, the download is
            // taken as finished and the action switches to apply.
            if (templateStatus == Home.TemplateStatus.Downloading
                && System.IO.File.Exists(filePath))
            {
                templateStatus = Home.TemplateStatus.Downloaded;
                applyButtonText.text = "立即应用";
                applyButton.interactable = true;
            }
        }

        protected override void OnDisable()
        {
            // Resetting to Unknown on disable means that closing the window, which OnCloseWindow
            // does by deactivating it, drops any pending download state; the next Initialize sets
            // the status again.
            templateStatus = Home.TemplateStatus.Unknown;
            transform.SetSiblingIndex(1);
        }

        private void OnCloseWindow()
        {
            gameObject.SetActive(false);
        }

        private void OnPlayVideo()
        {
            videoPlayer.Play();
            playButton.gameObject.SetActive(false);
            pauseButton.gameObject.SetActive(true);
        }

        private void OnPauseVideo()
        {
            videoPlayer.Pause();
            pauseButton.gameObject.SetActive(false);
            playButton.gameObject.SetActive(true);
        }

        private void OnApplyNow()
        {
            // While the status is Downloading no branch matches, so a click does nothing; the
            // button is also disabled then.
            if (templateStatus == Home.TemplateStatus.Downloaded ||
                templateStatus == Home.TemplateStatus.Unknown)
            {
                onApply();
                OnCloseWindow();
            }
            else if (templateStatus == Home.TemplateStatus.NotDownload)
            {
                // The status flips to Downloading before onDownload runs, so Update starts polling
                // filePath on the next frame.
                templateStatus = Home.TemplateStatus.Downloading;
                applyButtonText.text = "下载中";
                applyButton.interactable = false;
                onDownload();
            }
        }

        private void OnChangedProgress(float value)
        {
            if (draggable)
            {
                // Maps the slider fraction to seconds: 0.5 on a 120-second clip seeks to 60.
                videoPlayer.time = value / 1 * videoPlayer.length;
            }
        }

        private string ToTime(double duration)
        {
            int minute = 60;
            // Whole seconds are split into minutes and seconds, each padded to two digits: 125.7
            // gives 02:05, and 6000 seconds gives 100:00.
            int _minute = (int)duration / minute;
            int second = (int)duration - _minute * 60;

            string _minuteString;
            if (_minute < 10)
                _minuteString = $"0{_minute}";
            else
                _minuteString = $"{_minute}";

            string _secondString;
            if (second < 10)
                _secondString = $"0{second}";
            else
                _secondString = $"{second}";

            return $"{_minuteString}:{_secondString}";
        }
    }
}
