/*
 * Unity view for the PPT import panel, paired with PPTImportPanel through dataObject. Each time it
 * is enabled, it moves above its siblings, resets the three step markers to step 1 and shows the
 * parsing loading flag. The logic object then advances the steps and loading text as the import
 * proceeds. Selection buttons are forwarded to the scroll view, Apply hands the selected slides to
 * PPTImportPanel.ApplySelectedPPT as a coroutine, and Close goes through the cancel confirmation.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Video;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using Image = UnityEngine.UI.Image;
using InputField = UnityEngine.UI.InputField;
using TMPro;
using CanvasScaler = UnityEngine.UI.CanvasScaler;
using UnityEngine.Rendering;
using UnityEngine.Networking;
using LitJson;
using PeldaRel.UI.Common;
using PeldaRel.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.Module.BuildBoard
{
    [Alias(prefabName = "EditorUI/BuildBoard/PPTImportPanel")]
    internal class PPTImportPanelUI : UIElement
    {
        internal PPTImportPanel dataObject;

        [SerializeField] private Button close;
        [SerializeField] private Button selectAll;
        [SerializeField] private Button cancelSelect;
        [SerializeField] private Button invertSelect;
        [SerializeField] private Button apply;

        [SerializeField] private Image step1Icon;
        [SerializeField] private Image step2Icon;
        [SerializeField] private Image step3Icon;
        [SerializeField] private Text step1Text;
        [SerializeField] private Text step2Text;
        [SerializeField] private Text step3Text;
        private Color selectedColor;
        [SerializeField] private Text operationTip;

        [SerializeField] private PPTImportScrollViewUI scrollViewUI;

        [SerializeField] private LoadingFlagUI loadingFlagUI;

        protected override void Awake()
        {
            // Highlight colour given to the icon and text of every step reached so far.
            selectedColor = new Color(0.0156862754f, 0.5882353f, 1);
        }

        protected override void OnEnable()
        {
            // The last sibling draws above the other children of the same parent.
            transform.SetAsLastSibling();

            // Clears all steps to white before marking step 1, so a reopened panel does not keep
            // step 2 or 3 highlighted from the last import.
            ResetStepFlag();
            SetStepFlag(1);

            operationTip.text = "正在努力解析PPT中，请稍后……";
            loadingFlagUI.SetLoadingText("解析PPT中……");
            loadingFlagUI.gameObject.SetActive(true);
        }

        protected override void Start()
        {
            close.onClick.AddListener(OnClose);
            selectAll.onClick.AddListener(OnSelectAll);
            cancelSelect.onClick.AddListener(OnCancelSelectAll);
            invertSelect.onClick.AddListener(OnInvertSelectAll);
            apply.onClick.AddListener(OnApply);
        }

        internal void SetStepFlag(int num)
        {
            // Only colours the given step and never clears earlier ones, so reached steps stay
            // highlighted; numbers other than 1 to 3 change nothing.
            switch (num)
            {
                case 1:
                    step1Icon.color = selectedColor;
                    step1Text.color = selectedColor;
                    break;
                case 2:
                    step2Icon.color = selectedColor;
                    step2Text.color = selectedColor;
                    break;
                case 3:
                    step3Icon.color = selectedColor;
                    step3Text.color = selectedColor;
                    break;
                default:
                    break;
            }
        }

        private void ResetStepFlag()
        {
            step1Icon.color = step1Text.color = step2Icon.color = step2Text.color = step3Icon.color = step3Text.color = Color.white;
        }

        internal void SetOperationTip(string text)
        {
            operationTip.text = text;
        }

        internal void DrawScrollView(List<SlideInfo> datas)
        {
            scrollViewUI.Draw(datas);
        }

        internal void EraseScrollView()
        {
            scrollViewUI.Erase();
        }

        internal void SetLoadingFlagActive(bool value)
        {
            loadingFlagUI.gameObject.SetActive(value);
        }

        internal void UpdateLoadingFlag(string text)
        {
            // Reactivates the flag first, since completion or an unknown status may have hidden
            // it.
            loadingFlagUI.gameObject.SetActive(true);
            loadingFlagUI.SetLoadingText(text);
        }

        private void OnApply()
        {
            // An empty selection only shows a message, and no insertion coroutine starts.
            if (scrollViewUI.SelectedSlides.Count == 0)
            {
                MessageBox.Show("导入PPT", "暂未选中任何PPT页，请选择后重试。");
                return;
            }
            EvravelDebug.Log("将已选的PPT页插入白板");
            // Interaction stays off until the panel is disabled after insertion, which blocks
            // further button presses during the coroutine.
            dataObject.SetInteraction(false);
            CoroutineProcessor.Begin(dataObject.ApplySelectedPPT(scrollViewUI.SelectedSlides), "插入PPT");
        }

        private void OnInvertSelectAll()
        {
            scrollViewUI.InvertSelectAll();
        }

        private void OnCancelSelectAll()
        {
            scrollViewUI.CancelSelectAll();
        }

        private void OnSelectAll()
        {
            scrollViewUI.SelectAll();
        }

        private void OnClose()
        {
            dataObject.CancelImport();
        }

        protected override void OnDisable()
        {
            // Undoes the SetInteraction(false) from Apply or Close, so alpha and interactivity are
            // back to normal the next time the panel is shown.
            dataObject.SetInteraction(true);
        }
    }

    public class PPTHistoryInfo
    {
        /// <summary>
        /// 导入的PPT文件路径
        /// </summary>
        public string pptFilePath;
        /// <summary>
        /// 导入的缩略图文件路径
        /// </summary>
        public string thumbnailPath;
        /// <summary>
        /// 转场之后的文件路径
        /// </summary>
        public string transitionFilePath;
        /// <summary>
        /// 转场之后的压缩包文件路径
        /// </summary>
        public string transitionFileZipPath;
    }
}
