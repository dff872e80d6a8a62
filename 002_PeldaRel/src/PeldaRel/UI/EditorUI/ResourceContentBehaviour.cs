/*
 * Shows one pooled asset card with a name label, a thumbnail and a status tracker, and loads the
 * asset into the editor on a click or a drag. SetData stores the clip, resets the tracker, stamps
 * a request id and starts the thumbnail download. LateUpdate turns the dirty flag into a
 * syncPanelAsync coroutine, which applies the name, size, position and thumbnail layout. Prepare
 * and Recycle form the pool lifecycle. The tracker's press callback starts a short watch that
 * chooses between importing on a click and importing on a drag.
 */
using QualaDex.Serializable;
using System.Collections;
using System;
using System.IO;
using Evravel.AnimizRest;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using PeldaRel.Common;
using Color = UnityEngine.Color;

namespace PeldaRel.UI.EditorUI
{
    public class ResourceContentBehaviour : Interactable, IObjectPoolObject
    {
        [SerializeField] public Text label;
        [SerializeField] public RawImage thumbnail;
        [SerializeField] public Graphic mainGraphic;
        [SerializeField] public ScrollTextBlock labelScroll;
        /// <summary>
        /// Holds the asset together with the card's size and anchored position; it is null after
        /// Recycle.
        /// </summary>
        protected ResourcePanelVirtualClip<AnimizAssetInfo> Data;
        /// <summary>
        /// Set by Prepare, Refresh and SetData, and cleared at the start of syncPanelAsync.
        /// </summary>
        protected bool isDirty;
        protected bool bestFitThumbnail;
        protected CoroutineProcessor updateCoroutine;
        protected ResourceStatusTracker tracker;
        /// <summary>
        /// The tick stamp of the latest SetData; thumbnail callbacks compare it with the copy they
        /// captured.
        /// </summary>
        protected long treqId;

        private void LateUpdate()
        {
            // Dirty is not cleared when data is missing, so the check repeats each frame until
            // data arrives.
            if (isDirty)
            {
                if (Data == null || Data.Asset is null) return;

                /* 在数据非空的前提下的状态检查 */
                if (updateCoroutine) updateCoroutine?.Kill();
                updateCoroutine = CoroutineProcessor.Begin(syncPanelAsync(),
                                                        "_更新素材显示信息:" + Data?.Asset?.name);
            }
        }

        /// <summary>
        /// 预先准备, 会导致syncPanelAsync()异步调用
        /// </summary>
        public virtual void Prepare()
        {
            // The search includes inactive children because UpdateTracker hides the thumbnail
            // object.
            thumbnail = this.gameObject.GetComponentInChildren<RawImage>(true);

            var prect = this.Rect;
            // Anchoring at the top-left makes the clip's anchorPosition measured from the parent's
            // top-left corner.
            prect.anchorMin = prect.pivot = prect.anchorMax = Vector2.up;
            
            gameObject.SetActive(true);

            isDirty = true;
        }

        public virtual void Recycle()
        {
            // Clearing the texture keeps a reused card from briefly showing the previous asset's
            // image.
            if (thumbnail) thumbnail.texture = null;
            Data = null;
            isDirty = false;
            this.gameObject.SetActive(false);
        }

        public virtual void OnInstantiate()
        {
        }

        public void Refresh(bool bestFitThumbnail = false)
        {
            this.bestFitThumbnail = bestFitThumbnail;
            isDirty = true;
        }

        internal void SetData(ResourcePanelVirtualClip<AnimizAssetInfo> item)
        {
            Data = item;
            // UpdateTracker reads Data.Asset, so Data must be set first, and the new treqId must
            // exist before OnItemWasSet requests a thumbnail.
            UpdateTracker();
            treqId = DateTime.Now.Ticks;
            isDirty = true;
            OnItemWasSet();
        }

        protected virtual void OnItemWasSet()
        {
            if (thumbnail)
            {
                thumbnail.texture = null;

                //==缩略图准备中, 装配指示器
                if (thumbnail.texture == null) //不要再出现null-null的情况
                {
                    // Fades the thumbnail out almost at once while the new image downloads.
                    thumbnail.CrossFadeAlpha(0, 0.02f, true);
                    var thumbUrl = Data.Asset.thumbnail;
                    tryRequestThumbnail(thumbUrl);
                }
            }
        }

        /// <summary>
        /// Creates the tracker on first use, hides the thumbnail until its download completes,
        /// shows the loading icon, and routes the tracker's import and press events to this card.
        /// </summary>
        protected virtual void UpdateTracker()
        {
            /* 追踪状态 */
            if (tracker == null)
            {
                loadTrackerImmediately();
            }

            thumbnail.gameObject.SetActive(false);
            tracker.SetLoadingIcon(true);
            tracker.SetNetworkErrorIconActive(false);
            tracker.track(Data.Asset, "");
            tracker.ComfirmImport = loadAssetDirect;
            tracker.PointerBeginPress = beginPress;
        }

        public virtual void PreparePrefab()
        {
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);
            actAsBeginDragAsset();
        }

        /// <summary>
        /// 载入这个资产到视图中
        /// </summary>
        private void loadAssetDirect()
        {
            // Imports only when the tracker's local file exists; otherwise the path, which may be
            // null, goes to Storage.OnErrorLoadFile.
            if (testAssetLoadable())
            {
                Program.SafeRun(ImportThisAssetToView, "加载内容到场景中央失败");
                return;
            }

            Storage.OnErrorLoadFile(tracker?.LocalFile);
        }

        private void DragDropAssetToView()
        {
            ReactionWithImportAsset(DragDropAsset);

            void DragDropAsset(AnimizAssetInfo a, string s) => PeldaRelEditor.Editor.DragDropAsset(a, s);
        }

        private void ImportThisAssetToView()
        {
            ReactionWithImportAsset(DoImportAction);

            void
                DoImportAction(AnimizAssetInfo a, string s) =>
                    PeldaRelEditor.Editor.Import(a, s, false);
        }

        /// <summary>
        /// Runs exec with the asset and its local file only if the asset's vip level passes the
        /// account check; otherwise it shows a message box and logs a tip.
        /// </summary>
        private void ReactionWithImportAsset(Action<AnimizAssetInfo, string> exec)
        {
            if (TestAuthAsset())
            {
                exec(Data.Asset, tracker.LocalFile);
                return;
            }

            GlobalCanvas.MessageBox("您无权使用此素材, 如需使用请先升级账户哦");
            EvravelDebug.Tips("权限验证失败, 拒绝导入对象");
        }

        private bool TestAuthAsset()
        {
            // Any exception thrown here, including a missing Data, counts as no permission.
            try
            {
                return AccountCenter.Auth(Data.Asset.vip);
            }
            catch
            {
            }

            return false;
        }

        private void tryRequestThumbnail(string thumbUrl)
        {
            // With no URL nothing is requested and the loading icon stays on.
            if (string.IsNullOrEmpty(thumbUrl)) return;

            // Captures the current stamp. For example, if the card is set to asset A and then
            // reused for asset B, A's late texture fails the comparison below and is dropped.
            var tskId = treqId;
            DownloadMgr.DownloadThumbnailAsync(thumbUrl,
                t =>
                {
                    // A default texture means the download failed, so the error icon replaces the
                    // loading icon.
                    if (t == default)
                    {
                        tracker.SetLoadingIcon(false);
                        tracker.SetNetworkErrorIconActive(true);
                        return;
                    }

                    /* 如果目标任务还没有被切换的话, 直接渲染缩略图 */
                    if (tskId == treqId)
                    {
                        UpdateThumbnail(t);
                    }
                });
        }

        private void UpdateThumbnail(Texture2D t)
        {
            if (thumbnail != default)
            {
                // Fades the image back in over 0.1 seconds, undoing the fade-out from
                // OnItemWasSet.
                thumbnail.CrossFadeAlpha(1, 0.1f, true);

                thumbnail.texture = t;
                RefreshThumbnailGraphic();
                tracker?.SetLoadingIcon(false);
                thumbnail.gameObject.SetActive(true);
            }
        }

        private void actAsBeginDragAsset()
        {
            if (testAssetLoadable())
            {
                Program.SafeRun(() => DragDropAssetToView(), "拖拽投掷内容失败.");
                return;
            }

            Storage.OnErrorLoadFile(tracker?.LocalFile);
        }

        /// <summary>
        /// 当用户按下鼠标时的测试
        /// 这里处理单击选中行为, 不再用hint提示信息提示用户单击
        /// </summary>
        private void beginPress()
        {
            CoroutineProcessor.Begin(waitClickAction(), "等待左键单击响应");
        }

        /// <summary>
        /// Watches for up to 0.5 seconds after the press. Moving the mouse more than 1 unit starts
        /// a drag import, and releasing the button in time imports on click. Holding still past the
        /// timeout does neither. For example, a release after 0.2 seconds without movement breaks
        /// the loop with time left, so loadAssetDirect runs.
        /// </summary>
        private IEnumerator waitClickAction()
        {
            var beginPosition = Input.mousePosition;
            var timeout = Time.time + 0.5f;
            var mouseMove = false;

            /* 检查是否移动鼠标, 是否超时 */
            while (timeout > Time.time)
            {
                if (Vector2.Distance(beginPosition, Input.mousePosition) > 1.0f)
                {
                    mouseMove = true;
                    break;
                }

                if (!UserInputUtility.Get(0)) break;
                yield return new WaitForEndOfFrame();
            }

            /* 根据检查结果, 进行载入 单击载入 或 启用拖拽载入 */
            if (mouseMove)
            {
                actAsBeginDragAsset();
            }
            else if (timeout > Time.time)
            {
                loadAssetDirect();
            }
        }

        private bool testAssetLoadable()
        {
            var f = tracker?.LocalFile;
            // Loadable means the tracker has a non-blank local path that exists on disk.
            return !(string.IsNullOrWhiteSpace(f)) && File.Exists(f);
        }

        /// <summary>
        /// 同步到UI面板上 
        /// </summary>
        /// <returns></returns>
        private IEnumerator syncPanelAsync()
        {
            // Clears dirty first, so a Refresh made while this coroutine runs schedules another
            // sync.
            isDirty = false;

            if (Data == null) yield break;
            if (Data.Asset is null) yield break;

            /* 设置名称 */
            SetText(Data.Asset.name);

            /* 设置布局 */
            Rect.sizeDelta = Data.SizeDelta;
            // Placed relative to the top-left anchor that Prepare set.
            Rect.anchoredPosition = Data.anchorPosition;

            /* 设置缩略图 */
            RefreshThumbnailGraphic();

            /* 结束渲染 */
            updateCoroutine = null;
            yield return null;
        }

        private void RefreshThumbnailGraphic()
        {
            // With best fit, the thumbnail is centred and sized by ClampSizeUnder against its
            // parent rect. Without it, the thumbnail stretches to fill its parent.
            if (bestFitThumbnail)
            {
                /* 缩略图等比缩放 */
                if (thumbnail?.texture != default)
                {
                    var prect = thumbnail.rectTransform;
                    var texture = thumbnail.texture;
                    Vector2 sidelen = new Vector2(texture.width, texture.height);
                    Vector2 frameside = (prect.transform.parent as RectTransform).rect.size;
                    Vector2 clamped = sidelen.ClampSizeUnder(frameside);

                    prect.anchorMin = prect.pivot = prect.anchorMax = Vector2.one * 0.5f;
                    prect.sizeDelta = clamped;
                    prect.anchoredPosition = Vector2.zero;
                }
            }
            else if (thumbnail)
            {
                var prect = thumbnail.rectTransform;
                prect.SetAsDefaultValue();

                prect.pivot = prect.anchorMin = Vector2.zero;
                prect.anchorMax = Vector2.one;
                prect.offsetMax = prect.offsetMin = Vector2.zero;
            }
        }

        private void SetText(string txt)
        {
            // Keeps only Chinese characters and whitespace. For example, "Tree 树木01" becomes "
            // 树木", while a name with no Chinese characters stays unchanged.
            var clamped = FilterChineseCharacters(txt);
            if (string.IsNullOrEmpty(clamped)) clamped = txt;

            // Also renames the GameObject to the displayed text.
            name = clamped;

            if (label != null)
            {
                // Moves the text into a scroll block and disables the plain Text, so only the
                // scrolling copy is visible.
                checkLabelScroll(label);
                label.text = clamped;
            }

            if (labelScroll) labelScroll.SetText(clamped);
        }

        private void checkLabelScroll(Text value)
        {
            EnsureScrollableLabel();
            SyncAsLabelRect(value);
        }

        /// <summary>
        /// 更新右下标签
        /// </summary>
        protected void EnsureScrollableLabel()
        {
            if (!labelScroll)
            {
                EvravelDebug.TODO("使用可滚动控件,替换文本显示");
                labelScroll = UIMgr.Load<ScrollTextBlock>(Rect);
            }
        }

        /// <summary>
        /// 将自身的布局矩阵附加到文本标签上
        /// </summary>
        /// <param name="value"></param>
        private void SyncAsLabelRect(Text value)
        {
            // Stretches the scroll block along the bottom edge, at the height of the original Text
            // rect, and copies its font settings.
            var prect = labelScroll.Rect;
            prect.anchorMin = prect.pivot = Vector2.zero;
            prect.anchorMax = Vector2.right;
            prect.offsetMin = prect.offsetMax = Vector2.zero;
            labelScroll.Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, value.rectTransform.rect.height);
            value.enabled = false;
            labelScroll.SetFontSetting(value.fontSize, value.color, value.fontStyle,
                value.font, 1f, false, value.alignment, false, true);
        }

        /// <summary>
        /// 加载状态追踪器, 要对其进行布局
        /// </summary>
        private void loadTrackerImmediately()
        {
            var rs = ResMgr.Load<ResourceStatusTracker>("GlobalUI/AssetStatusTracker");
            // The tracker is parented beside the thumbnail, so thumbnail must already be assigned.
            tracker = UnityEngine.Object.Instantiate<ResourceStatusTracker>(rs, thumbnail.transform.parent);
            tracker.name = "Status";
            var rect = tracker.transform as RectTransform;
            rect.localScale = Vector3.one;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            // Stretches the tracker over its parent with 1 unit of overhang on every side.
            rect.offsetMin = -Vector2.one;
            rect.offsetMax = Vector2.one;
        }

        private static string FilterChineseCharacters(string input)
        {
            // The range covers the basic CJK Unified Ideographs block.
            string pattern = @"[^\u4e00-\u9fa5\s]"; // 匹配非汉字字符的正则表达式
            string result = Regex.Replace(input, pattern, ""); // 移除非汉字字符

            if (string.IsNullOrWhiteSpace(result))
            {
                return input;
            }

            return result;
        }
    }
}
