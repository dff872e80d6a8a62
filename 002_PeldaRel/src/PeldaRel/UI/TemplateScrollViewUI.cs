/*
 * A virtualized grid of template thumbnails. Each asset gets a virtual clip holding its index,
 * size and computed anchor position, and only clips whose position falls near the visible rect get
 * a pooled TemplateItemUI. Each frame, Update mirrors the category and template request states
 * onto the loading, empty and reload elements, applies mouse-wheel scrolling with eased animation,
 * and redraws when the screen or rect size changes. The four-argument Initialize builds the pool
 * from the item prefab loaded in Start. Download progress per template id and completion notices
 * are also kept here for the item views.
 */
using UnityEngine;
using UnityGUIFramework.Essential;
using System;
using System.Collections.Generic;
using PeldaRel.UI.EditorUI;
using System.Linq;
using PeldaRel.UI.Home;
using UnityGUIFramework.Core;
using PeldaRel.UI.UIAlias;
using PeldaRel.UI.Common;
using QualaDex.RemoteResource;
using System.IO;
using Evravel.AnimizRest;
using PeldaRel.Common;
using UnityEngine.SceneManagement;

namespace PeldaRel.UI
{
	/// <summary>
	/// 模板页面滚动列表UI
	/// </summary>
	class TemplateScrollViewUI : Interactable
	{
		internal TemplateScrollView scrollView;

		AssetRequestOperation<CategoryResponse> categoryRequest;
		AssetRequestOperation<AnimizQueryResponse> templateRequest;

		/// <summary>
		/// The array starts empty, so a draw before any data arrives shows the empty state instead
		/// of failing on null.
		/// </summary>
		AnimizAssetInfo[] assetInfos = new AnimizAssetInfo[0];
		/// <summary>
		/// Keyed by the asset info object itself; adding the same object twice throws.
		/// </summary>
		Dictionary<AnimizAssetInfo, ResourcePanelVirtualClip<AnimizAssetInfo>> infoToVirtualClips;
		Dictionary<int,float> downloadProgresses;   // 仅在模板下载界面赋值

		#region UI数据
		/// <summary>
		/// Item size plus the 25 spacing gives a row pitch of 166 + 25 = 191.
		/// </summary>
		float itemWidth = 246f;
		float itemHeight = 166f;

		/// <summary>
		/// Horizontal spacing is recomputed whenever at least two columns fit; with one column it
		/// keeps its last value.
		/// </summary>
		float horizontalSpacing = 25;
		float verticalSpacing = 25;

		[SerializeField]
		float scrollSpeed = 100f;
		[SerializeField]
		float animationSpeed = 5f;

		/// <summary>
		/// The extra offsets allow overscroll past the top and bottom while the wheel turns, and
		/// the boundary check in UpdateScrollView then pulls the view back.
		/// </summary>
		[SerializeField]
		float topExtraOffset = 100f;
		[SerializeField]
		float bottomExtraOffset = 100f;

		
		float scrollViewWidth = 0;
		float scrollViewHeight = 0;
		float contentHeight = 0;
		float scrollableHeight = 0;
		int rows = 0;
		int columns = 0;

		bool isDirty = false;
		bool isAnimatable = false;
		/// <summary>
		/// totalOffset is the target scroll, 0 at the top and negative when scrolled down.
		/// frameTotalOffset is the eased value actually used to place items.
		/// </summary>
		float totalOffset = 0;
		float frameTotalOffset = 0;
		float screenWidth = 0;
		float screenHeight = 0;
		Vector2 lastRectSize;

		#endregion

		#region 组件引用

		RectTransform contentRT;
		TemplateItemUI templateItemUI; // 模板缩略图展示预制体引用

		LoadingFlag loadingFlag;
		NoProject noProject;
		ReloadButton reloadButton;

		#endregion

		#region 数据填入UI
		ObjectPool<TemplateItemUI> objectPool; // 控制显示的模板缩略图对象池
		Dictionary<ResourcePanelVirtualClip<AnimizAssetInfo>, TemplateItemUI> displayedItems; // 正在显示的项
		#endregion

		protected override void Start()
		{
			// Both dictionaries are created here, and the list reset and data setup below rely on
			// them.
			infoToVirtualClips = new Dictionary<AnimizAssetInfo, ResourcePanelVirtualClip<AnimizAssetInfo>>();
			displayedItems = new Dictionary<ResourcePanelVirtualClip<AnimizAssetInfo>, TemplateItemUI>();

			templateItemUI = ResMgr.Load<TemplateItemUI>("HomeUi/TemplateItem");
			downloadProgresses = new Dictionary<int, float>();
			screenWidth = Screen.width;
			screenHeight = Screen.height;
			lastRectSize = Rect.rect.size;

		}

		internal void Initialize(RectTransform contentRT, LoadingFlag loadingFlag, NoProject noProject,ReloadButton reloadButton)
		{
			this.contentRT = contentRT;
			this.loadingFlag = loadingFlag;
			this.noProject = noProject;
			this.reloadButton = reloadButton;
			// Pooled items are parented to the content rect.
			objectPool = ObjectPool<TemplateItemUI>.Create(templateItemUI, contentRT);
		}

		/// <summary>
		/// 用于刷新List
		/// </summary>
		internal void Initialize()
		{
			isDirty = isAnimatable = false;
			infoToVirtualClips.Clear();

			// 像对象池中返回已经显示的模板缩略图
			var selected = displayedItems.Keys.ToList();
			var count = selected.Count;
            for (int i = 0; i < count; i++)
            {
				// Each displayed item goes back to the pool before the map is cleared, so no
				// instance is left orphaned.
				objectPool.Push(displayedItems[selected[i]]);
			}
			displayedItems.Clear();

			// The scroll target and the eased offset are both reset, so a new list starts at the
			// top.
			totalOffset = frameTotalOffset = 0;
		}

		internal void SetCategoryRequest(AssetRequestOperation<CategoryResponse> categoryRequest) => this.categoryRequest = categoryRequest;
		internal void SetTemplateRequest(AssetRequestOperation<AnimizQueryResponse> templateRequest) => this.templateRequest = templateRequest;

		/// <summary>
		/// 设置模板数据
		/// </summary>
		/// <param name="assetInfos"></param>
		internal void SetTemplateData(AnimizAssetInfo[] assetInfos)
		{
			// A missing list counts as empty, so later redraws show the empty state.
			this.assetInfos = assetInfos = assetInfos ?? new AnimizAssetInfo[0];

			var count = assetInfos.Length;
			for (int i = 0; i < count; i++)
			{
				// The index fixes each clip's grid cell, and every clip has the same size.
				infoToVirtualClips.Add(assetInfos[i], new ResourcePanelVirtualClip<AnimizAssetInfo>
				{
					Index = i,
					Asset = assetInfos[i],
					SizeDelta = new Vector2(itemWidth, itemHeight)
				});
			}
			DrawScrollView();
		}

		internal void MoveDownloadedTemplate()
		{
			// For each asset, a file in Download/Temp named after its URL file name without
			// extension is moved to Download/Template with a .vscene extension. For example, a url
			// ending in abc.zip moves Temp/abc to Template/abc.vscene. If the destination already
			// exists, the temporary file is deleted instead.
			var destFolder = System.IO.Path.Combine(Storage.Download, "Template");
			Storage.EnsureFolder(destFolder);

			var count = assetInfos.Length;
            for (int i = 0; i < count; i++)
            {
				var tempName = System.IO.Path.GetFileNameWithoutExtension(assetInfos[i].url);
				string sourcePath = System.IO.Path.Combine(Storage.Download, "Temp", tempName);
				if (System.IO.File.Exists(sourcePath))
				{
					tempName += ".vscene";
					string destPath = System.IO.Path.Combine(destFolder, tempName);
					if (System.IO.File.Exists(destPath)) System.IO.File.Delete(sourcePath);
					else System.IO.File.Move(sourcePath, destPath);
				}
			}
		}

		private void Update()
		{
			// Request states are applied before scrolling, and the resize check runs last.
			MonitoringCategoryRequestStatus();
			MonitoringTemplateRequestStatus();

			UpdateScrollView();

			MonitoringResolutionAndWindowSize();
		}


		#region 监控模块
		private void MonitoringCategoryRequestStatus()
		{
			// While pending, the loading flag shows and the empty state and reload button hide. On
			// failure, loading hides and reload shows. A successful category request changes
			// nothing here.
			if (categoryRequest?.State == RequestState.Pending)
            {
				loadingFlag.SetLoadingText("模板分类正在加载中，请稍后……");
				loadingFlag.Element?.gameObject.SetActive(true);
				noProject.SetVisible(false);
				reloadButton.Element?.gameObject.SetActive(false);
			}
            else if(categoryRequest?.State == RequestState.Failed)
            {
				loadingFlag.Element?.gameObject.SetActive(false);
				reloadButton.Element?.gameObject.SetActive(true);
            }
		}

		/// <summary>
		/// 监控请求模板状态
		/// </summary>
		private void MonitoringTemplateRequestStatus()
		{
			// 请求分类是个前置条件
			if (categoryRequest?.State != RequestState.Success) return;

			// The loading text and visibility shown here override the category messages once
			// categories have succeeded.
			if(templateRequest?.State == RequestState.Pending)
            {
				loadingFlag.SetLoadingText("模板正在加载中，请稍后……");
				noProject.SetVisible(false);
				loadingFlag.Element?.gameObject.SetActive(true);
			}
            else if(templateRequest?.State == RequestState.Success)
            {
				loadingFlag.Element?.gameObject.SetActive(false);
			}
            else if(templateRequest?.State == RequestState.Failed)
            {
				loadingFlag.Element?.gameObject.SetActive(false);
				reloadButton.Element?.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// 监控分辨率和窗口大小是否发生变化
		/// </summary>
		private void MonitoringResolutionAndWindowSize()
		{
			// A resolution change and a rect-size change can both trigger in one frame, which
			// draws twice.
			if (Screen.width != screenWidth || Screen.height != screenHeight)
			{
				screenWidth = Screen.width;
				screenHeight = Screen.height;
				DrawScrollView();
			}

			if (Rect.rect.size != lastRectSize)
			{
				lastRectSize = Rect.rect.size;
				DrawScrollView();
			}
		}

		/// <summary>
		/// 鼠标滚轮滚动
		/// </summary>
		private void UpdateScrollView()
		{
			// Content that fits in the view is not scrollable at all; an offset left from before
			// is reset.
			if (scrollableHeight <= 0)
			{
				if (totalOffset != 0 || frameTotalOffset != 0)
				{
					totalOffset = frameTotalOffset = 0;
					isAnimatable = false;
					DrawScrollView();
				}
				return;
			}

			float scrollData;
			scrollData = Input.mouseScrollDelta.y;

			// The wheel only affects the list while the mouse is over it.
			if (GraphicState == GraphicState.IsMouseIn)
			{
				// Example: with scrollSpeed 100, one notch down (-1) moves the target by -100. The
				// clamp then keeps it between -(scrollableHeight + 100) and +100.
				if (scrollData != 0)
				{
					// 计算Scroll
					totalOffset += scrollData * scrollSpeed;

					// 限制Scroll
					totalOffset = Mathf.Clamp(totalOffset, -(scrollableHeight + bottomExtraOffset), topExtraOffset);

					isAnimatable = true;
				}
			}

			// 滚轮滚动动画处理
			if (isAnimatable)
			{
				// The eased offset closes a fraction animationSpeed * deltaTime of the gap each
				// frame, about 0.083 at 60 fps. It snaps to the target once within 1 unit.
				frameTotalOffset = Mathf.Lerp(frameTotalOffset, totalOffset, animationSpeed * Time.deltaTime);

				if (Mathf.Abs(frameTotalOffset - totalOffset) < 1)
				{
					frameTotalOffset = totalOffset;
					isAnimatable = false;
				}

				// Every animating frame forces a redraw so item positions follow the eased offset.
				isDirty = true;
			}

			// 数据发生了变化，重绘ScrollView
			if (isDirty)
			{
				DrawScrollView();
				isDirty = false;
			}

			// 限制边界
			if (totalOffset > 0)
			{
				// Once the draw is done, an overscrolled target is reset to 0 or -scrollableHeight
				// and animation resumes, so the view eases back on the next frames.
				totalOffset = 0;
				isAnimatable = true;
			}
			else if (totalOffset < -scrollableHeight)
			{
				totalOffset = -scrollableHeight;
				isAnimatable = true;
			}
		}
		#endregion

		#region 滚动列表绘制模块
		internal void DrawScrollView()
        {
            // With no assets, only the empty state is shown; items already displayed are not
            // returned here.
            if (assetInfos.Length == 0)
            {
				noProject.SetVisible(true);
				return;
			}

			noProject.SetVisible(false);

			// Layout values must be computed before positions, and positions before drawing, since
			// culling reads the anchor positions.
			UpdateScrollViewData();
			UpdateItemPosition();
			DrawItem();
		}

		/// <summary>
		/// 更新ScrollView数据
		/// </summary>
		private void UpdateScrollViewData()
		{
			if (Rect == null) return;

			scrollViewWidth = Rect.rect.width;
			scrollViewHeight = Rect.rect.height;
			// Example: width 800 fits 800 / 246 = 3 columns, with spacing (800 - 738) / 2 = 31.
			// Ten items need 4 rows, so content height is 4 * 191 = 764 and scrollable height is
			// 764 minus the view height.
			columns = (int)(scrollViewWidth / itemWidth);
			if (columns < 1) columns = 1;
			if (columns > 1) horizontalSpacing = (scrollViewWidth - itemWidth * columns) / (columns - 1);
			var rows =(int)Math.Ceiling(assetInfos.Length / (double)columns);
			contentHeight = rows * (itemHeight + verticalSpacing);
			scrollableHeight = contentHeight - scrollViewHeight;
		}

		private void UpdateItemPosition()
		{
			var count = assetInfos.Length;
			for (int i = 0; i < count; i++)
			{
				var row = i / columns;
				var column = i % columns;

				// Example with 3 columns and spacing 31: index 4 is row 1, column 1. That gives x
				// = 277 and y = -(191 + frameTotalOffset), so a negative offset moves items up.
				var position = new Vector2(itemWidth + horizontalSpacing, itemHeight + verticalSpacing);
				position.x *= column;
				position.y *= row;
				position.y += frameTotalOffset;
				position.y *= -1;

				var info = assetInfos[i];
				infoToVirtualClips[info].anchorPosition = position;
			}
		}

		private void DrawItem()
		{
			var needDisplay = infoToVirtualClips.Values.ToList();
			// Clips are kept only if their y lies between one row pitch above the top (191) and
			// the view height plus spacing below it, so partly visible rows are drawn.
			float maxY = itemHeight + verticalSpacing;
			float minY = -Rect.rect.height - verticalSpacing;

			needDisplay.RemoveAll((value) =>
			{
				return value.anchorPosition.y > maxY || value.anchorPosition.y < minY;
			});

			var existList = needDisplay;
			var currentList = displayedItems.Keys.ToList();
			// Clips are split into newly visible, still visible and no longer visible sets.
			var intersect = existList.Where(currentList.Contains).ToList();

			existList.RemoveAll(intersect.Contains);
			currentList.RemoveAll(intersect.Contains);

			// 存在没有的，清理掉
			foreach (var item in currentList)
			{
				objectPool.Push(displayedItems[item]);
				displayedItems.Remove(item);
			}

			// 相同的，UI强制刷新
			foreach (var item in intersect)
			{
				// Items that stay visible are reinitialized on every draw, which moves them to
				// their new anchor positions.
				displayedItems[item].Initialize(item, this);
			}

			// 没有的，插入
			foreach (var item in existList)
			{
				// Newly visible clips take an instance from the pool and bind it to their clip.
				var insItem = objectPool.Pop();
				insItem.Initialize(item, this);
				displayedItems.Add(item, insItem);
			}
		}
        #endregion


        #region
        internal void AddDownloadProgress(int id, float progress) => downloadProgresses.AddOrCover(id, progress);

		internal float GetDownloadProgress(int id)
		{
			// Ids with no recorded progress return -1.
			if (downloadProgresses.ContainsKey(id)) return downloadProgresses[id];
			return -1;
		}

		internal void OnDownloadCompleted(string fileName)
		{
            try
            {
				foreach (var item in displayedItems.Keys)
				{
                    // Items are matched by the file name of the asset URL. Only displayed items
                    // are marked as downloaded and have their progress entry removed.
                    string thisFileName = System.IO.Path.GetFileName(item.Asset.url);
                    if (fileName == thisFileName)
                    {
                        displayedItems[item].SetTemplateStatus(TemplateStatus.Downloaded);
                        downloadProgresses.Remove(item.Asset.id);
                    }
                }
            }
            catch(Exception e)
            {
				// An exception raised while updating the items is logged with its message instead
				// of propagating.
				EvravelDebug.LogError($"UI更新过程中所属对象被摧毁，需优化\n{e.Message}");
            }
        }
        #endregion
    }
}
