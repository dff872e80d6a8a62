/*
 * Overlay for an audio cell that shows a download button, a progress bar or an add button,
 * depending on whether the asset is not downloaded, downloading or ready. Track reads the state
 * from DownloadMgr. BeginDownloadAsset starts a download whose callbacks are tied to a session id.
 * On success, the tracker re-tracks the asset and tells its parent ResourceAudioBehaviour to build
 * metadata.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PeldaRel.UI.EditorUI
{
    public class ResourceAudioStateTracker : RectMonoBehaviour
    {
        public Action addButtonClickCallback;
        [SerializeField]
        private Button addButton;
        [SerializeField]
        private GameObject downloadblock;
        [SerializeField]
        private GameObject downloadProgressblock;
        [SerializeField]
        private Image downloadProgressField;
        [SerializeField]
        private Button downloadButton;

        Evravel.AnimizRest.AnimizAssetInfo audioAsset;
        /// <summary>
        /// The asset a download was started for. Progress and completion are ignored once it no
        /// longer matches audioAsset.
        /// </summary>
        Evravel.AnimizRest.AnimizAssetInfo downloading;
        private AnimizAssetState m_State;
        internal ResourceAudioBehaviour parent;
        /// <summary>
        /// Tick count of the latest download start. Each callback compares its captured copy, so
        /// only the newest request reaches the UI.
        /// </summary>
        private long sid;
        public AnimizAssetState State => m_State;

        protected override void Start()
        {
            addButton.onClick.AddListener(addButtonClicked);
            downloadButton.onClick.AddListener(BeginDownloadAsset);
        }

        /// <summary>
        /// Called each time the cell is bound. Re-reading the state lets a reused cell show its new
        /// asset's state.
        /// </summary>
        public void Track(Evravel.AnimizRest.AnimizAssetInfo asset)
        {
            m_State = DownloadMgr.Test(asset);
            audioAsset = asset;

            onStateChanged();
        }

        internal void BeginDownloadAsset()
        {
            downloading = audioAsset;
            // Example: if a download is started again, the first request's callbacks hold the
            // older tick value and are dropped.
            sid = DateTime.Now.Ticks;
            var mid = sid;
            DownloadMgr.DownloadItsCache(audioAsset.url
                ,(m,p) => { if (mid == sid) onProgress(m, p); }
                ,(d,m) => { if (mid == sid) onFinished(d, m); });

            // Setting Downloading before onStateChanged makes the progress block visible.
            m_State = AnimizAssetState.Downloading;
            onStateChanged();
        }

        private void onProgress(string arg1, float progress)
        {
            if (downloading != audioAsset)
            {
                return;
            }
            downloadProgressField.fillAmount = progress;
        }

        private void onFinished(bool done,string msg)
        {
            // A failure shows a message box and returns without re-tracking the asset.
            if (!done)
            {
                GlobalCanvas.MessageBox("出错啦,o(╯□╰)o", "下载音频失败,错误:" + msg);
                return;
            }
            // Ignores completion once the cell has been pointed at a different asset.
            if (downloading != audioAsset)
            {
                return;
            }
            Track(audioAsset);
            // parent must be set here, which ResourceAudioBehaviour does in InitialStateTracker.
            parent.AssetDownloadFinished();
        }

        private void addButtonClicked()
        {
            addButtonClickCallback?.Invoke();
        }

        void onStateChanged()
        {
            // When ready, only the add button shows. Otherwise the download block shows the
            // download button for Notdownload or the progress block for Downloading, and any other
            // state hides both.
            var ready = State == AnimizAssetState.Ready;

            downloadblock.gameObject.SetActive(!ready);
            addButton.gameObject.SetActive(ready);
            if (!ready)
            {
                downloadButton.gameObject.SetActive(State == AnimizAssetState.Notdownload);
                downloadProgressblock.gameObject.SetActive(State == AnimizAssetState.Downloading);
            }
        }
    }
}
