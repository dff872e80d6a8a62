/*
 * Pooled list entry for one subtitle style. Initilize binds an asset record and a position, then
 * reads the style's JSON from the download folder and applies it to the preview text's font
 * material. The file is read again only when its path differs from the previous one, so a reused
 * item bound to the same file keeps its parsed data. The highlight box is shown on hover unless
 * the item is selected. A click marks the item selected and passes the asset and parsed style to
 * the owning scroll view, which can later set the state through SetUIState. Recycle hides the item
 * and clears its selection.
 */
using System.IO;
using Evravel.AnimizRest;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using PeldaRel.ExAssets;
using PeldaRel.UI.EditorUI;
using Button = UnityEngine.UI.Button;
using Image = UnityEngine.UI.Image;

namespace PeldaRel.UI
{
    class SubtitleStyleItemUI : Interactable, IObjectPoolObject
    {
        /// <summary>
        /// Must match the folder name the style panel downloads into, or the lookup in Initilize
        /// points at a missing file.
        /// </summary>
        string folderName = "Subtitle Styles";

        [SerializeField] Button selectedButton;
        [SerializeField] Image backgroundBox;
        [SerializeField] TextMeshProUGUI subtitleStyle;
        [SerializeField] Text styleName;

        SubtitleStyleScrollViewUI subtitleStyleScrollViewUI;

        AnimizAssetInfo subtitleStyleData;
        FontStyleData fontStyleData;
        string filePath;

        /// <summary>
        /// While true, pointer enter/exit leave the highlight box alone.
        /// </summary>
        bool isSelected;

        protected override void Start()
        {
            selectedButton.onClick.AddListener(OnSelectSubtitleStyle);
        }

        public void OnInstantiate()
        {
            EvravelDebug.Log("实例化一个字幕样式");
        }

        public void Prepare()
        {
            gameObject.SetActive(true);
        }

        public void Initilize(ResourcePanelVirtualClip<AnimizAssetInfo> item, SubtitleStyleScrollViewUI scrollViewUI)
        {
            EvravelDebug.Log("初始化UI组件");
            subtitleStyleData = item.Asset;
            // The same text becomes both the GameObject name and the visible label.
            name = styleName.text = item.Asset.name;
            Rect.anchoredPosition = item.anchorPosition;

            // The style file is looked up in the download folder under the name the panel saved it
            // as: its etag with .vtsd, or without an etag the file-name part of the asset URL. It
            // must already exist there, or ReadAllText throws.
            string url = DownloadMgr.TryResolveLocalFile(item.Asset.url, out var etag) ? etag + ".vtsd" : Path.GetFileName(item.Asset.url);
            string styleFile = Path.Combine(Storage.Download, folderName, url);
            // Reading is skipped when the path is unchanged, and then fontStyleData and the
            // material keep the values from that earlier read.
            if (styleFile != filePath)
            {
                filePath = styleFile;
                string jsonInfo = File.ReadAllText(styleFile);
                fontStyleData = VisionHelper.ToObject<FontStyleData>(jsonInfo);
                FontStyleDataHelper.ApplyTo(fontStyleData, subtitleStyle.fontMaterial);
            }
            subtitleStyleScrollViewUI = scrollViewUI;
        }

        public void Recycle()
        {
            gameObject.SetActive(false);
            // Clears the highlight as well as the flag, so a pooled item reused later does not
            // start out looking selected.
            backgroundBox.gameObject.SetActive(false);
            isSelected = false;
        }

        #region 处理鼠标事件
        public override void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            if (isSelected) return;
            backgroundBox.gameObject.SetActive(true);
        }

        public override void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            if (isSelected) return;
            backgroundBox.gameObject.SetActive(false);
        }
        #endregion

        private void OnSelectSubtitleStyle()
        {
            EvravelDebug.Log("选择字幕样式-" + subtitleStyleData.name, "#0F0");
            isSelected = true;
            backgroundBox.gameObject.SetActive(true);
            // Passes the parsed style already held by this item, so selecting it does not read the
            // file again.
            subtitleStyleScrollViewUI.OnSelectedSubtitleStyle(subtitleStyleData, this, fontStyleData);
        }

        /// <summary>
        /// Lets the scroll view select or deselect this item; the highlight follows the flag
        /// directly.
        /// </summary>
        internal void SetUIState(bool isSelected)
        {
            this.isSelected = isSelected;
            backgroundBox.gameObject.SetActive(isSelected);
        }
    }
}
