/*
 * Builds a progress panel. The constructor sizes the layout and creates the title and message
 * labels, and CreateElements later adds the background, the slider and a VisionProgressBar whose
 * callbacks show, update or hide the panel. Calls made before Element exists are ignored. Showing
 * brings the panel to the front and turns on the global grey background, while hiding only
 * deactivates the panel's game object.
 */
using System;
using System.Collections;
using UnityEngine;
using PeldaRel.UI;
using static PeldaRelEditor;
using UnityGUIFramework;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace PeldaRel
{
    public class GlobalProgressBar : UGUILayout
    {
        protected Label titleLabel;
        protected Label msgField;
        private GlobalProgressBarUI UI;
        private VisionProgressBar progressBar;

        /// <summary>
        /// Callers report progress through this object; it is null until CreateElements has run.
        /// </summary>
        internal VisionProgressBar ProgressBar => progressBar;

        public GlobalProgressBar() : this("进度条通知", new Vector2Int(380, 175))
        {
        }

        public GlobalProgressBar(string name, Vector2Int size) : base(name, new UGUILayoutOption[] {
            UGUILayoutOptions.Size(size.x, size.y, UGUILayoutOption.Align.Middle)
        })
        {
            // Labels share the height left after reserving 35 units: the default 380 x 175 gives
            // 140, so each label is 70 tall, with the title anchored top and the message bottom.
            var oldSize = size - Vector2Int.up * 35;

            titleLabel = new Label("Title",
                Color.white,
                15,
                UnityEngine.FontStyle.Normal,
                1f,
                false,
                TextAnchor.MiddleCenter,
                HorizontalWrapMode.Wrap,
                VerticalWrapMode.Truncate,
                font: null,
                raycastTarget: false, maskable: true,
                UGUILayoutOptions.Height(oldSize.y / 2, UGUILayoutOption.Align.Top, 15, 20, -20));

            msgField = new Label("This is an message.",

                Color.white,
                13,
                FontStyle.Normal,
                1f,
                false,
                TextAnchor.MiddleCenter,
                HorizontalWrapMode.Wrap,
                VerticalWrapMode.Truncate,
                font: null,
                raycastTarget: false, maskable: true,
                UGUILayoutOptions.Height(oldSize.y / 2, UGUILayoutOption.Align.Bottom, 15, 20, -20));

            AddElements(titleLabel, msgField);
        }

        protected override IEnumerator CreateElements()
        {
            // Element and UI refer to the same blank GlobalProgressBarUI, and the callbacks' early
            // returns depend on Element being set here.
            Element = UI = CreateBlankInstance<GlobalProgressBarUI>();

            //轮廓修饰与背景色
            base.UpdateGUIOptions();
            var img = UI.gameObject.AddComponent<Image>();
            img.sprite = ResMgr.Load<Sprite>("rectangle_r8");
            img.type = Image.Type.Sliced;
            img.color = ResMgr.GenericColors["背景1"];

            //创建进度条
            var progressbarPrefab = ResMgr.GlobalUI.Load<GameObject>("SliderX");
            var progressbar = GameObject.Instantiate(progressbarPrefab, UI.transform);
            // The Slider is stored on UI.ProgressSlide for enableProgress, while its RectTransform
            // is laid out below.
            var progressbarSlide = EvravelHelper.RawComponent<RectTransform>(UI.ProgressSlide = progressbar.GetComponent<Slider>());
            RectTransformUtil_UnityGUIFramework.SetAsDefaultValue(progressbarSlide);
            // Anchors at mid-height across the full width with 40 units inset on each side and a
            // fixed height of 6, placing the bar between the two labels.
            progressbarSlide.anchorMin = Vector2.up * 0.5f;
            progressbarSlide.anchorMax = new Vector2(1, 0.5f);
            progressbarSlide.pivot = Vector2.one * 0.5f;
            progressbarSlide.offsetMin = Vector2.right * 40;
            progressbarSlide.offsetMax = Vector2.left * 40;
            progressbarSlide.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 6f);

            //构建进度条调整组件
            this.progressBar = new VisionProgressBar();
            this.progressBar.onProgress = enableProgress;
            this.progressBar.onCancelableProgress = enableCancelableProgress;
            this.progressBar.onClear = disableProgressBar;

            yield return NOD();
        }

        private void disableProgressBar()
        {
            if (!Element)
            {
                return;
            }
            if (UI.gameObject.activeInHierarchy)
            {
                UI.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Displays exactly like enableProgress; the iscanceled flag does not change what is shown.
        /// </summary>
        private void enableCancelableProgress(string title, string msg, float progress, bool iscanceled)
        {
            enableProgress(title, msg, progress);
        }

        private void enableProgress(string title, string msg, float progress)
        {
            if (!Element)
            {
                return;
            }
            // Only the first call after hiding reorders, activates and greys the background; later
            // calls just refresh the slider and the texts.
            if (!UI.gameObject.activeInHierarchy)
            {
                UI.transform.SetAsLastSibling();
                UI.gameObject.SetActive(true);
                GlobalCanvas.SetGreyBackgroundActive(true);
            }
            UI.ProgressSlide.value = progress;
            titleLabel.Text.text = title;
            msgField.Text.text = msg;
        }
    }
}
