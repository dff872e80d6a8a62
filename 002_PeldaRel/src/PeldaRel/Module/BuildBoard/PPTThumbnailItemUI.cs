/*
 * One pooled thumbnail cell in the slide grid. The scroll view places and fills it through
 * Initialize, and a click toggles its selection marks and reports the change back to the scroll
 * view. The static panel, scroll view and shared rounded material are set by the scroll view's
 * Awake, and Prepare and Recycle show and hide the cell for pooling.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.Module.BuildBoard
{
    class PPTThumbnailItemUI : UIElement, IObjectPoolObject
    {
        [SerializeField]
        private Button change;
        [SerializeField]
        private Image selectedBox;
        [SerializeField]
        private Image checkmark;
        [SerializeField]
        private RawImage thumbnail;
        [SerializeField]
        private Text index;
        /// <summary>
        /// UI所属的面板
        /// </summary>
        internal static PPTImportPanel panel;
        /// <summary>
        /// 所属的滚动视图
        /// </summary>
        internal static PPTImportScrollViewUI scrollView;
        /// <summary>
        /// 圆角材质，这个材质被所有UI引用（用于渲染圆角缩略图）
        /// </summary>
        internal static Material material;

        internal SlideInfo slideInfo;

        private string thumbnailPath;

        protected override void Start()
        {
            change.onClick.AddListener(OnChangeStatus);
        }

        public void OnInstantiate()
        {
            EvravelDebug.Log("实例化一个PPT缩略图项");
            thumbnail.material = material;
        }

        public void Prepare()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Hidden cells also lose their selection marks, so a reused cell starts unselected until
        /// the scroll view marks it again.
        /// </summary>
        public void Recycle()
        {
            gameObject.SetActive(false);
            selectedBox.gameObject.SetActive(false);
            checkmark.gameObject.SetActive(false);
        }

        internal void Initialize(Vector2 position, SlideInfo data)
        {
            Rect.anchoredPosition = position;
            slideInfo = data;
            // The display name is the slide name without its first two characters.
            name = index.text = data.name.Substring(2);
            string thumbPath = data.data.thumbPath;
            // The load finishes later; if the item has been reused for another slide by then, the
            // texture is only applied when it still matches the item's current thumbnail path.
            string fullPath = Path.Combine(panel.CurPPTFolderPath, thumbPath);
            thumbnailPath = fullPath;
            DownloadMgr.DownloadThumbnailAsync(fullPath, t2d => { if (thumbnailPath == fullPath) thumbnail.texture = t2d; });
        }

        /// <summary>
        /// The box's active state serves as the current selection: a shown box means selected, so a
        /// click deselects, otherwise it selects, and the scroll view's list is updated to match.
        /// </summary>
        private void OnChangeStatus()
        {
            bool selected = selectedBox.gameObject.activeInHierarchy;
            selectedBox.gameObject.SetActive(!selected);
            checkmark.gameObject.SetActive(!selected);
            if (selected)
            {
                scrollView.DeslectItem(slideInfo);
            }
            else
            {
                scrollView.SelectItem(slideInfo);
            }
        }

        internal void SetSelectedBox(bool value)
        {
            selectedBox.gameObject.SetActive(value);
            checkmark.gameObject.SetActive(value);
        }
    }
}
