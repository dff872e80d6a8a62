/*
 * A tile that tracks one remote asset and shows its download state. track resets the tile, starts
 * an ETag request and reads an initial state from DownloadMgr. A successful ETag reply fixes the
 * local cache path. FixedUpdate hashes the tracked values and redraws only when the hash changes.
 * Pressing a tile whose file is ready raises PointerBeginPress; otherwise the press starts a
 * download. The download coroutine fetches a missing ETag first and stops early if the file is
 * already cached. Otherwise it downloads, ignoring callbacks once the tile tracks another url, and
 * moves the result into the local path.
 */
using Evravel.AnimizRest;
using System;
using System.Collections;
using System.IO;
using UnityGUIFramework.Essential;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using PeldaRel.FIleBrowser;
using Image = UnityEngine.UI.Image;
using Button = UnityEngine.UI.Button;

namespace PeldaRel.UI {
    public class ResourceStatusTracker : Interactable {


        /// <summary>
        /// 可以理解是 確認導入按鈕
        /// </summary>
        public Action ComfirmImport;

        public Action PointerBeginPress;



        [SerializeField] private RectTransform normalBlock;
        [SerializeField] private RectTransform interactableBlock;
        [SerializeField] private Graphic vipIcon;
        [SerializeField] private Graphic businessIcon;

        [SerializeField] private Graphic notReayMask;
        [SerializeField] private Transform loadingIconObject;
        [SerializeField] private Transform networkErrorIcon;

        [SerializeField] private Transform downloading;
        [SerializeField] private Button previewButton;
        [SerializeField] private Button downloadButton;
        [SerializeField] private Image downloadProgressCircle;

        /// <summary>
        /// Static, so the folder last chosen in DownloadItsToLocal is shared by every tracker.
        /// </summary>
        static string savefolder = string.Empty;
        private string etag;
        private AnimizAssetInfo asset;
        /// <summary>
        /// The last state hash seen by FixedUpdate. 0 is also the value for a tile with no asset,
        /// so an unset tile never triggers a redraw.
        /// </summary>
        private long statecode;
        private string m_saveFile = "";

        /// <summary>
        /// 備份本地資源保存位置的事件
        /// </summary>
        [HeaderAttribute("Debug Method")]
        [SerializeField]
        Button SaveLocal;
        [SerializeField]
        bool DebugEnable = false;
        public string LocalFile => m_saveFile;

        AnimizAssetState m_State = AnimizAssetState.Unknow;
        public AnimizAssetState State => m_State;
        public bool hasEtag => !string.IsNullOrWhiteSpace(etag);

        public string Etag => etag;
        public AnimizAssetInfo Asset => asset;
        /// <summary>
        /// Downloading is a state value, not a running-task check, so SetAssetState(Downloading) is
        /// what makes repeat clicks hit the guard.
        /// </summary>
        bool isDownloading => m_State == AnimizAssetState.Downloading;
        string url => asset?.url;

        protected override void Start() {
            this.downloadButton.onClick.AddListener(onDownloadClicked);
            this.previewButton.onClick.AddListener(onPreviewClicked);
            base.onGraphicStateChanged.AddListener(graphicStateChanged);
            // The local-save button is shown and wired only when the program is in debug mode,
            // DebugEnable is ticked and the button is assigned. It is shown by activating its
            // parent.
            if (global::Program.IsDebug && DebugEnable && SaveLocal != null) { 
                SaveLocal.transform.parent.gameObject.SetActive(true);
                SaveLocal?.onClick.AddListener(DownloadItsToLocal);
            }
        }

        /// <summary>
        /// 下載保存到本地
        /// </summary>
        void DownloadItsToLocal() {

            //打開文件夾
            FileBrowserUtil.SelectFolder((folder) => {
                savefolder = folder;
                if (!string.IsNullOrEmpty(savefolder)) {
                    var name = asset.name;
                    //下載預覽圖
                    var img = new UnityWebRequest(asset.thumbnail) { downloadHandler = new DownloadHandlerFile(System.IO.Path.Combine(savefolder, name + ".png")) };
                    img.SendWebRequest();
                    //下載本體
                    var savef = name + System.IO.Path.GetExtension(asset.url);
                    var webRequest = new UnityWebRequest(asset.url) { downloadHandler = new DownloadHandlerFile(System.IO.Path.Combine(savefolder, savef)) };
                    webRequest.SendWebRequest();
                    GlobalCanvas.Message("下载已经开始， 捎带完成", MessageType.Log);
                }
            }, "请选择文件夹");
        }

        private void FixedUpdate() {
            // Polling catches changes that raise no event, such as the cached file appearing on
            // disk or the url changing.
            var sc = computeStateCode();
            if (sc != statecode) {
                statecode = sc;
                GenericStateChanged();
            }
        }

        private void Update() {
            if(State == AnimizAssetState.Notdownload) {
                if(GraphicState == GraphicState.Enter) {
                    if(Input.GetMouseButtonDown(0)) {
                        // Two presses on an undownloaded, hovered tile within 0.2 s start a
                        // download. lastClickTime is then reset to 0, so a third quick press does
                        // not count as a second double click.
                        if(Time.time - lastClickTime < 0.2f) {
                            onDownloadClicked();
                            lastClickTime = 0;
                            return;
                        }
                        lastClickTime = Time.time;
                    }
                }
            }
        }
        float lastClickTime = 0;

        /// <summary>
        /// Passing true shows the loading icon and disables the download button. Passing false does
        /// the reverse.
        /// </summary>
        public void SetLoadingIcon(bool isReady) {
            loadingIconObject.gameObject.SetActive(isReady);
            downloadButton.interactable = !isReady;
        }

        internal void SetNetworkErrorIconActive(bool isActive) {
            networkErrorIcon.gameObject.SetActive(isActive);
        }

        /// <summary>
        /// Resets the local path, the ETag and the state before any new request goes out. An ETag
        /// reply that arrives after a later track call is dropped by the url check in
        /// onRichEtagResult. The progress circle is emptied, and the initial state comes from
        /// DownloadMgr.Test.
        /// </summary>
        public void track(AnimizAssetInfo asset, string savef = "") {
            set_local_downloaded_file(savef);
            m_State = AnimizAssetState.Unknow;
            etag = string.Empty;
            this.asset = asset;
            DownloadMgr.RequestETag(asset.url, (tag, success, xurl) => { this.onRichEtagResult(tag, success, xurl); });
            this.downloadProgressCircle.fillAmount = 0f;
            this.SetAssetState(DownloadMgr.Test(this.asset));
            GenericStateChanged();
        }

        public bool GetFileReadyState() {
            // With no path there is nothing to check.
            if(string.IsNullOrEmpty(LocalFile)) { return false; }
            var finfo = new FileInfo(LocalFile);
            // A file of 20 bytes or fewer counts as not downloaded.
            return finfo.Exists && finfo.Length > 20;
        }


        long computeStateCode() {
            if(asset == null) { return 0; }
            long code = 0;
            // The local path, the downloading flag, the url and the asset are combined with
            // MixHash. File existence is added only when a path is set, so a path with no file yet
            // still changes the hash once the file appears.
            code = code.MixHash(LocalFile).MixHash(isDownloading).MixHash(url).MixHash(asset);
            if(!string.IsNullOrWhiteSpace(LocalFile)) { code = code.MixHash(File.Exists(LocalFile)); }
            return code;
        }

        void onAssetStateChanged() {
            GenericStateChanged();
        }

        private void graphicStateChanged(GraphicState a) {
            GenericStateChanged();
        }

        /// <summary>
        /// Disabling clears the ETag and state, so hasEtag stays false until a later ETag reply or
        /// track call.
        /// </summary>
        protected override void OnDisable() {
            etag = string.Empty;
            m_State = AnimizAssetState.Unknow;
        }


        void onPreviewClicked() {
            GlobalCanvas.PreviewAsset(asset, ComfirmImport);
        }
        protected override void onPointerDown() {

            // A ready file starts the press action; a missing one starts a download instead.
            if (GetFileReadyState()) {
                PointerBeginPress?.Invoke();
            } else {
                onDownloadClicked();
            }
        }

        void set_local_downloaded_file(string file) {
            m_saveFile = file;

        }

        /// <summary>
        /// A tile downloads at most one file at a time. The state is set to Downloading before the
        /// coroutine starts, so the view switches at once and a repeat click shows the wait
        /// message.
        /// </summary>
        void onDownloadClicked() {
            if (isDownloading) {
                GlobalCanvas.Message("文件正在下载中,请稍后..", MessageType.Log);
                return;
            }
            SetAssetState(AnimizAssetState.Downloading);
            GenericStateChanged();
            CoroutineProcessor.Begin(this.downloadAssetAsync(), "下载-" + this.asset.name);
        }
        void onRichEtagResult(string etag, bool su, string test_url) {
            // Replies for a url other than the current one are dropped, since the tile may have
            // been retargeted meanwhile.
            if (test_url != url) { return; }
            if (su) {
                this.etag = etag;
                set_local_downloaded_file(DownloadMgr.etagToStoredFile(etag));
                GenericStateChanged();
            } else {
                // A failed request is retried after 0.1 s while the tile is active. Once it is
                // inactive, a warning is logged and retries stop.
                if (gameObject && gameObject.activeInHierarchy) {
                    CoroutineProcessor.Begin(() => {
                        DownloadMgr.RequestETag(asset.url, (tag, success, xurl) => { onRichEtagResult(tag, success, xurl); });
                    }, 0.1f);

                } else {
                    EvravelDebug.TipsWarning($"This gameobject is deactived, should not request etag any more.");
                }
            }
        }


        /// <summary>
        /// While downloading, both blocks are hidden and only the progress view and mask are shown.
        /// Otherwise hover picks the normal or the interactable block, and the VIP icon shows for
        /// vip 3. The business icon shows for commercial "Y", and the preview button shows when a
        /// preview path exists. The download button is shown only until the file is ready. Outside
        /// the downloading view this reads asset fields directly, so track must have set an asset.
        /// </summary>
        void GenericStateChanged() {
            if (isDownloading) {
                normalBlock.gameObject.SetActive(false);
                interactableBlock.gameObject.SetActive(false);
                downloading.gameObject.SetActive(true);
                notReayMask.gameObject.SetActive(true);
                return;
            }

            downloading.gameObject.SetActive(false);

            var answer = this.getIsInteracting();
            normalBlock.gameObject.SetActive(!answer);
            interactableBlock.gameObject.SetActive(answer);
            vipIcon.gameObject.SetActive(asset.vip == 3);
            businessIcon.gameObject.SetActive(asset.commercial == "Y");
            var previewAvaliable = !string.IsNullOrEmpty(asset?.profile?.preview);
            previewButton.gameObject.SetActive(previewAvaliable);

            bool isLocalReady = GetFileReadyState();
            downloadButton.gameObject.SetActive(!isLocalReady);

            // The not-ready mask shows only over the interactable block, and only while the file
            // is missing.
            notReayMask.gameObject.SetActive(!isLocalReady && interactableBlock.gameObject.activeInHierarchy);

        }

        bool getIsInteracting() {
            // Any graphic state other than None counts as interacting, so hover alone switches to
            // the interactable block.
            return this.GraphicState != GraphicState.None;
        }
        /// <summary>
        /// Redraws only on a real change, so repeating the same state costs nothing.
        /// </summary>
        void SetAssetState(AnimizAssetState newState) {
            if(m_State != newState) {
                m_State = newState;
                this.onAssetStateChanged();
            }
        }
        IEnumerator downloadAssetAsync() {
            // Without an ETag, one is requested and the coroutine waits frame by frame. The flag
            // is set on any reply, even a failed or stale one, so the loop always ends once a
            // reply arrives. If the tile was retargeted while waiting, the task is abandoned.
            if (!this.hasEtag) {
                var request_url = asset.url;
                bool waitEtag = false;
                DownloadMgr.RequestETag(asset.url, (e, s, surl) => {
                    waitEtag = true;
                    if (surl != url) { return; }
                    if (s) {
                        etag = e;
                    }
                });
                while (!waitEtag) {
                    yield return new WaitForEndOfFrame();
                }
                if (url != request_url) {
                    yield break;    // 说明此时的asset不是当前资源的asset，因此任务可以被废除。
                }
            }
            // With an ETag, the local path comes from it.
            if(hasEtag) {
                set_local_downloaded_file(DownloadMgr.etagToStoredFile(etag));
            } else {
                DownloadMgr.etagToStoredFile(DownloadMgr.etagToStoredFile(
                        System.IO.Path.GetFileNameWithoutExtension(asset.url)
                ));
            }

            // An already cached file skips the download and marks the tile Ready.
            if (GetFileReadyState()) { SetAssetState(AnimizAssetState.Ready); yield break; }

            // Progress and completion are ignored once the tile has been pointed at another url.
            var forUrl = url;
            DownloadMgr.DownloadItsCache(url, (m, p) => { if (url == forUrl) onFileDownloadingLog(m, p); },
                (d, r) => { if (url == forUrl) onDownloadFileFinished(d, r); });
        }

        /// <summary>
        /// On success, result is the downloaded file, which is moved into LocalFile. If the move or
        /// the download fails, an error is shown and the state is re-read from DownloadMgr.Test. On
        /// failure, result is logged as the error text.
        /// </summary>
        private void onDownloadFileFinished(bool success, string result) {
            if(success) {
                try {
                    Storage.Move(result, LocalFile);
                    SetAssetState(AnimizAssetState.Ready);
                } catch {
                    GlobalCanvas.Message("写入内容到本地缓存失败", MessageType.Error);
                    SetAssetState(DownloadMgr.Test(this.asset));
                }
            } else {
                GlobalCanvas.Message("内容下载失败:" + this.asset.name, MessageType.Error);
                EvravelDebug.LogError(result);
                SetAssetState(DownloadMgr.Test(this.asset));
            }
        }

        private void onFileDownloadingLog(string log, float progress) {
            // Progress goes straight to fillAmount, which Unity clamps to the 0 to 1 range.
            this.downloadProgressCircle.fillAmount = progress;
        }



    }
}
