/*
 * Drives one pooled entry in the recent projects list. OnInstantiate gives the thumbnail a rounded
 * material that all entries share, and the pool activates or deactivates the object. InitializeUI
 * positions the entry, fills in the name, the update time and the badges, then loads the thumbnail
 * asynchronously. Hovering swaps the badges for a mask, a highlight and a delete button. The open
 * and delete buttons forward the entry's data to the owning scroll view.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;
using Button = UnityEngine.UI.Button;
using static PeldaRel.ResMgr;

namespace PeldaRel.UI.Home
{
    /// <summary>
    /// 最近工程中的元素
    /// </summary>
    class RecentProjectUI : Interactable, IObjectPoolObject
    {
        /// <summary>
        /// This is static, so every entry reuses the material created by the first OnInstantiate.
        /// </summary>
        static Material material;

        private RecentProjectData data;
        private long statusCode;
        internal RecentProjectScrollViewUI scrollViewUI; // 挂载UI控制器
        
        [SerializeField] private RectTransform recentProjectRect; // 元素矩形区
        [SerializeField] private Text projectName; // 工程名称
        [SerializeField] private Text writeTime; // 更新时间
        [SerializeField] private RawImage thumbnail; // 缩略图
        [SerializeField] private RawImage noThumbnail; // 缺省缩略图
        [SerializeField] private Image rectmask; // 遮罩
        [SerializeField] private Image highlightBox; // 高亮框
        [SerializeField] private Image vipIcon; // 会员
        [SerializeField] private Image commercialIcon; // 商业
        [SerializeField] private Button open; // 点击打开工程按钮
        [SerializeField] private Button delete; // 点击删除工程按钮
        
        // 实例化UI时的逻辑
        public void OnInstantiate()
        {
            EvravelDebug.Log("实例化一个最近工程UI元素");
            if (material == null)
            {
                material = CreateRoundedUIMaterial(6f, 246, 138);
            }

            thumbnail.material = material;
        }

        protected override void Start()
        {
            open.onClick.AddListener(OnOpen);
            delete.onClick.AddListener(OnDelete);
        }

        // 对象池接口函数的实现
        public void Prepare()
        {
            gameObject.SetActive(true);
        }

        public void Recycle()
        {
            gameObject.SetActive(false);
        }

        // 提供的接口，用以初始化UI
        internal void InitializeUI(Vector2 position, RecentProjectData data)
        {
            void InitThumbnail(string filePath)
            {
                // The thumbnail stays hidden until a texture arrives. A blank path, or a path to a
                // file that does not exist, shows the placeholder at once.
                thumbnail.gameObject.SetActive(false);
                if (string.IsNullOrWhiteSpace(filePath) || !System.IO.File.Exists(filePath))
                {
                    noThumbnail.gameObject.SetActive(true);
                    return;
                }

                // Captures the stamp of this call, so a download that finishes after the entry has
                // been reinitialized for another project is ignored.
                var current = this.statusCode;

                DownloadMgr.DownloadThumbnailAsync(filePath,
                    t2d =>
                    {
                        // A null texture or a stale stamp leaves the placeholder showing.
                        if (t2d == null || current != statusCode)
                        {
                            noThumbnail.gameObject.SetActive(true);
                            return;
                        }

                        noThumbnail.gameObject.SetActive(false);
                        thumbnail.texture = t2d;
                        thumbnail.gameObject.SetActive(true);
                    }
                );
            }

            this.data = data;
            // The stamp must be set before InitThumbnail runs, because InitThumbnail captures it.
            this.statusCode = DateTime.Now.Ticks;
            recentProjectRect.anchoredPosition = position;
            // The GameObject's name is also set to the project name.
            name = projectName.text = data.Name;
            writeTime.text = $"更新于 {data.WriteTime}";

            // 显示会员
            commercialIcon.gameObject.SetActive(data.Commercial.ToLower() == "y");
            vipIcon.gameObject.SetActive(data.VIP == 1);

            // 处理缩略图
            InitThumbnail(data.ThumbnailFilePath);
        }

        // 实现的虚函数
        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            // While the entry is hovered, the badges are hidden and the mask, the highlight and
            // the delete button are shown.
            commercialIcon.gameObject.SetActive(false);
            vipIcon.gameObject.SetActive(false);
            rectmask.gameObject.SetActive(true);
            highlightBox.gameObject.SetActive(true);
            delete.gameObject.SetActive(true);
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
            // The same rules as InitializeUI restore the badges from the stored data.
            commercialIcon.gameObject.SetActive(data.Commercial.ToLower() == "y");
            vipIcon.gameObject.SetActive(data.VIP == 1);
            rectmask.gameObject.SetActive(false);
            highlightBox.gameObject.SetActive(false);
            delete.gameObject.SetActive(false);
        }

        // 事件绑定的回调函数
        private void OnOpen()
        {
            // Opening passes the whole data record, while deleting passes only the project name.
            scrollViewUI.OpenProject(data);
        }

        private void OnDelete()
        {
            scrollViewUI.DeleteRecentProject(data.Name);
        }
    }
}
