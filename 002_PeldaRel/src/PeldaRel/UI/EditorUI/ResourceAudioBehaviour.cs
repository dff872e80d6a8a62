/*
 * Cell behaviour for an audio asset in the resource list, showing a play button, the clip length
 * and a state-tracker overlay for downloading or adding the audio to the scene. The tracker is
 * created lazily from a prefab the first time Status is read. UpdateTracker points the tracker at
 * the cell's asset and refreshes the overlay and label. Once the tracker reports Ready, metadata
 * is taken from the audio module, a cached .meta file or the downloaded asset, and its presence
 * enables the play button. Playback loads the clip on first use, then previews it while
 * isMarkPlaying stays true.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using PeldaRel.Audio;

namespace PeldaRel.UI.EditorUI
{
    public class ResourceAudioBehaviour : ResourceContentBehaviour
    {
        /// <summary>
        /// Set while a preview runs. The stop callback given to Preview returns true once this is
        /// cleared.
        /// </summary>
        private bool isMarkPlaying = false;

        [SerializeField]
        public Text AudioTimeTextLabel;
        private ButtonUI m_PlayButton;
        /// <summary>
        /// Shown as the label until Meta supplies a duration.
        /// </summary>
        string totalTimeString = "--:--";
        ResourceAudioStateTracker stateTracker;
        AudioMeta meta;

        public ResourceAudioStateTracker Status
        {
            // The tracker is created once, under this cell's transform. If the prefab cannot be
            // loaded, an error is logged and null is returned, which is why callers test the
            // result.
            get
            {
                if (!stateTracker)
                {
                    var prefab = ResMgr.GlobalUI.Load<ResourceAudioStateTracker>("AudioStateTracker");
                    if (prefab)
                    {
                        stateTracker = Instantiate(prefab, transform);
                        InitialStateTracker();
                    }
                    else
                    {
                        EvravelDebug.LogError("没有音频显示的状态追踪模块,且无法生成.这是一个错误");
                    }
                }
                return stateTracker;
            }
        }
        public ButtonUI PlayButton
        {
            get
            {
                // Searches inactive children too and caches the first ButtonUI found.
                if (!m_PlayButton)
                {
                    m_PlayButton = GetComponentInChildren<ButtonUI>(true);
                }
                return m_PlayButton;
            }
        }

        public bool IsPlaying => isMarkPlaying;

        public AudioMeta Meta
        {
            get => meta;
            // Every assignment, null included, refreshes the play button's interactable state
            // through onSetMeta.
            set
            {
                meta = value;
                onSetMeta();
            }
        }

        protected override void Start()
        {
            // Objects whose name ends with Prefab skip the error when no button is found.
            if (PlayButton)
            {
                PlayButton.onPointerClicked.AddListener(playButtonClicked);
                // Binds each state-colour animator under the button to that button.
                foreach (var anim in m_PlayButton.GetComponentsInChildren<ButtonUI.StateColorAnimate>())
                    anim.asignButton(m_PlayButton);
                updatePlayButtonIcon();
            }
            else if (!name.EndsWith("Prefab"))
            {
                EvravelDebug.LogError("无法找到播放按钮, 无法为其创建事件: " + name);
            }
            onGraphicStateChanged.AddListener(updateGraphicState);
        }

        float lastClickTime = 0;

        /// <summary>
        /// Double-click starts a download, but only while the tracker reports Notdownload and the
        /// cell's graphic state is Normal. Two left presses within 0.2 seconds trigger it.
        /// Resetting lastClickTime to 0 keeps a third quick press from counting as another
        /// double-click.
        /// </summary>
        void Update()
        {
            // If no tracker has been created yet, the null-conditional yields null, which differs
            // from Notdownload, so Update returns.
            if (stateTracker?.State != AnimizAssetState.Notdownload) return;
            if (GraphicState != GraphicState.Normal) return;
            if (Input.GetMouseButtonDown(0))
            {
                if (Time.time - lastClickTime < 0.2f)
                {
                    stateTracker.BeginDownloadAsset();
                    lastClickTime = 0;
                    return;
                }
                lastClickTime = Time.time;
            }
        }

        void updateGraphicState(GraphicState state)
        {
            // j is true when the state carries the Normal flag. The tracker overlay follows j,
            // except that a Downloading tracker stays visible. The time label is shown only when j
            // is false.
            var j = state.HasFlag(GraphicState.Normal);

            if (Status)
            {
                if (Status.State == AnimizAssetState.Downloading)
                {
                    Status.gameObject.SetActive(true);
                }
                else
                {
                    Status.gameObject.SetActive(j);
                }

                // Until the asset is Ready the label shows a placeholder. Once Ready with no
                // metadata yet, tryReloadMeta fills it in.
                if (Status.State != AnimizAssetState.Ready)
                {
                    AudioTimeTextLabel.text = "--/--";
                }
                else if (Meta == null)
                {
                    tryReloadMeta();
                }
            }

            if (AudioTimeTextLabel)
            {
                AudioTimeTextLabel.gameObject.SetActive(!j);
            }
        }

        /// <summary>
        /// While playing, the label is the white-tagged current time, a slash, then
        /// totalTimeString. Otherwise it shows only the total.
        /// </summary>
        public void UpdateTimeString(float curr)
        {
            if (IsPlaying)
            {
                AudioTimeTextLabel.text = $"<color=white>{VisionHelper.TimeSpanToTimeString(curr)}</color>/{totalTimeString}";
            }
            else
            {
                AudioTimeTextLabel.text = totalTimeString;
            }
        }

        internal void AssetDownloadFinished()
        {
            // Builds metadata from the downloaded asset, then reruns the graphic update so the
            // overlay and label reflect the new state.
            Meta = PeldaRelEditor.Editor.AudioModule.CreateMeta(Data.Asset);
            updateGraphicState(GraphicState);
        }

        public override void Recycle()
        {
            // Clears metadata, which disables the play button, and drops the cached clip so a
            // reused cell does not play the previous asset.
            base.Recycle();
            Meta = null;
            audioClip = null;
        }

        void onSetMeta()
        {
            // Runs on every Meta set. With null metadata the button is disabled and the total-time
            // text is left unchanged.
            PlayButton.Interactable = Meta != null;
            if (Meta != null)
            {
                // Duration is read as TimeSpan ticks of 100 nanoseconds each; for example,
                // 900000000 ticks is 90 seconds.
                var span = new TimeSpan(Meta.Data.Duration);
                totalTimeString = VisionHelper.TimeSpanToTimeString(span);
                UpdateTimeString(0);
            }
        }

        void tryReloadMeta()
        {
            // Tries three sources in order. First is metadata the audio module already holds for
            // the URL; it is written straight into the field, so onSetMeta is called by hand.
            // Second is a .meta file next to the cached download, and third is fresh metadata from
            // the asset. With no cached file, nothing changes.
            var url = Data.Asset.url;

            if (PeldaRelEditor.Editor.AudioModule.TryRichMetaFromUrl(url, out meta))
            {
                onSetMeta();
                return;
            }
            if (DownloadMgr.TestCacheFile(url, out var path))
            {
                var metapath = path + ".meta";
                if (File.Exists(metapath))
                {
                    Meta = PeldaRelEditor.Editor.AudioModule.CreateMetaByFile(metapath);
                    return;
                }
                else
                {
                    EvravelDebug.LogError("已经找到文件了, 但是似乎meta文件不存在");
                }
                // Reached only when the cached file exists without a .meta file; after logging,
                // metadata is built from the asset instead.
                AssetDownloadFinished();

            }
        }

        /// <summary>
        /// Wired to the tracker's add button in InitialStateTracker.
        /// </summary>
        void addAudioToScene()
        {
            //Begin add audio to scene
            PeldaRelEditor.Editor.AudioModule.CreateAudio(Data.Asset);
        }

        void playButtonClicked()
        {
            // A click while playing only clears the flag, which the preview's stop callback then
            // reads.
            if (isMarkPlaying)
            {
                isMarkPlaying = false;
                return;
            }

            // The first play loads the clip asynchronously and re-enters this method once it
            // arrives, taking the play path with the clip cached.
            if (audioClip == null)
            {
                PeldaRelEditor.Editor.AudioModule.LoadClip(Data.Asset, (clip) =>
                {
                    audioClip = clip;
                    playButtonClicked();
                });
                return;
            }
            isMarkPlaying = true;
            updatePlayButtonIcon();
            // The second callback resets the flag and icon. The third returns true once the flag
            // is cleared or the cell is no longer active in the hierarchy.
            AudioClipUtilPreviewer.Preview(audioClip, ()=> { isMarkPlaying = false; updatePlayButtonIcon(); }, ()=>gameObject.activeInHierarchy? (!isMarkPlaying):true);
        }

        /// <summary>
        /// Reading Status creates the tracker if needed before it is pointed at the cell's current
        /// asset. The label, overlay and play button are then refreshed from that state.
        /// </summary>
        protected override void UpdateTracker()
        {
            Status?.Track(Data.Asset);
            updateGraphicState(GraphicState);
            onSetMeta();
        }

        void updatePlayButtonIcon()
        {
            if (PlayButton != null)
            {
                var image = PlayButton.IconGraphic;
                image.sprite = IsPlaying ? ResMgr.Load<Sprite>("playButtonPauseIcon") : ResMgr.Load<Sprite>("playButtonPlayIcon");
                image.SetNativeSize();
                var rect = image.transform as RectTransform;
                // Centres the icon at its native size on the button.
                rect.anchorMax = rect.anchorMin = (rect.pivot = Vector2.one * 0.5f);
                rect.anchoredPosition = Vector2.zero;
            }
        }

        private void InitialStateTracker()
        {
            // Stretches the tracker over the whole cell and wires its add button and
            // back-reference. This runs once, when Status creates the tracker.
            var rect = stateTracker.Rect;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMax = rect.offsetMin = Vector2.zero;
            stateTracker.addButtonClickCallback = addAudioToScene;
            stateTracker.parent = this;
        }

        AudioClip audioClip;

        /// <summary>
        /// offsetMin (52,20) and offsetMax (-90,-20) inset the scrolling name label 52 pixels on
        /// the left, 90 on the right and 20 at top and bottom. The label uses 13-point white text.
        /// </summary>
        public override void PreparePrefab()
        {
            EnsureScrollableLabel();
            var rect = labelScroll.Rect;
            rect.anchorMin = (rect.pivot = Vector2.zero);
            rect.anchorMax = Vector2.one;
            rect.offsetMin = new Vector2(52, 20);
            rect.offsetMax = new Vector2(-90, -20);
            labelScroll.SetFontSetting(13, Color.white);
        }
    }
}
