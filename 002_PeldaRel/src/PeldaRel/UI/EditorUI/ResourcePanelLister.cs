/*
 * Builds the left resource list view. CreateElements makes a transparent
 * ResourcePanelListerBehaviour and a thin scrollbar just outside its right edge. AfterCheckUI then
 * builds three item templates (generic, audio and effect), registers each through ResolvePool and
 * calls Init. Callers fill the view through DrawList, AppendList or ClearList, which edit
 * Component.currentView and mark the behaviour dirty rather than drawing at once.
 * ConfigNewAssetType passes an asset type straight to the behaviour.
 */
using Evravel.AnimizRest;
using QualaDex;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using Image = UnityGUIFramework.Essential.Image;
using Button = UnityGUIFramework.Essential.Button;

namespace PeldaRel.UI.EditorUI
{
	/// <summary>
	/// 左侧资源栏，列表视图框体
	/// </summary>
	public class ResourcePanelLister : UGUILayout
	{
		internal ResourcePanelListerBehaviour Component { get; private set; }

		public ResourcePanelLister()
			: base("资源列表", getListerCustomOptions())
		{ }

		/// <summary>
		/// The base layout receives no custom options.
		/// </summary>
		static UGUILayoutOption[] getListerCustomOptions()
		{
			return new UGUILayoutOption[0];
		}

		protected override IEnumerator CreateElements()
		{
			Element = Component = CreateBlankInstance<ResourcePanelListerBehaviour>();
			// Alpha 0 keeps the background image invisible.
			EvravelHelper.RawComponent<UnityEngine.UI.Image>(Element).color = new Color(1, 1, 1, 0);
			yield return null;
			UpdateGUIOptions();
			yield return CreateAnSliderAsideOfTheContainer();
		}

		public void ConfigNewAssetType(mResources asset)
		{
			Component.UpdateNewContent(asset);
		}

		/// <summary>
		/// 创建滚动条，并排布在容器右侧以示区分
		/// </summary>
		IEnumerator CreateAnSliderAsideOfTheContainer()
		{
			// 创建滚动条
			var prefab = ResMgr.Load<Scrollbar>("GlobalUI/Scrollbar");
			Component.Scroll = Object.Instantiate(prefab, Element.Rect);
			var htg = Component.Scroll.transform as RectTransform;
			// Anchors (1,0)-(1,1) stretch the bar down the whole right edge; shifted 12 right and
			// set 6 wide, it sits just outside the container.
			htg.pivot = htg.anchorMin = Vector2.right;
			htg.anchorMax = Vector2.one;
			htg.offsetMin = htg.offsetMax = Vector2.zero;
			htg.anchoredPosition = Vector2.right * 12;
			htg.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 6);
			htg.name = "Scroller";
			Component.Scroll.onValueChanged.AddListener(Component.onScrollPanel);
			yield return null;
		}

		protected override IEnumerator AfterCheckUI()
		{
			// 只有看到预制体和正式体具备相同结构后，才能做脚步同步
			Component.ChildSize = mResources.defaultSize;
			// 放置显示预制
			var prefab = new ResourceContentDisplayer(new AnimizAssetInfo { name = "1.xxx" });
			prefab.Parent = this;
			yield return prefab.CheckUI();
			prefab.Element.name = prefab.name = "Generic";
			ResourceContentBehaviour prefabBody = prefab.Element as ResourceContentBehaviour;
			Component.ResolvePool(prefabBody, "");

			// 准备所有可能需要的预制
			// 首先是音频的
			var audioRootUI = new Image("rectangle_r6", "audioPrefab");
			audioRootUI.Parent = this;
			yield return audioRootUI.CheckUI();
			var audioRoot = audioRootUI.Element as ImageUI;
			audioRoot.GetComponent<MaskableGraphic>().raycastTarget = true;
			audioRootUI.SetImageMode(UnityEngine.UI.Image.Type.Sliced);
			audioRootUI.SetColor(ResMgr.GenericColors["填充色"]);
			var audioPrefab = audioRoot.gameObject.AddComponent<ResourceAudioBehaviour>();
			audioPrefab.name = "audioPrefab";
			var msp = ResMgr.Load<Sprite>("playButtonBackground");
			var playIcon = ResMgr.Load<Sprite>("playButtonPlayIcon");
			var pauseIcon = ResMgr.Load<Sprite>("playButtonPauseIcon");
			var btn2 = new Button("", playIcon, () => { }, msp.rect.size, true);
			btn2.Parent = audioRootUI;
			yield return btn2.CheckUI();
			audioPrefab.PlayButton.MainGraphic.sprite = msp;
			var timetext = new Label("<color=white>0:0</color>/--:--", ResMgr.GenericColors["文本图标"], 13, FontStyle.Normal, 1f, true,
				TextAnchor.MiddleRight, HorizontalWrapMode.Overflow, VerticalWrapMode.Overflow, null, false, true);
			timetext.Parent = audioRootUI;
			yield return timetext.CheckUI();
			audioPrefab.AudioTimeTextLabel = timetext.Text;
			var rect = timetext.Text.rectTransform;
			// The time text is pinned right-middle 15 units in, mirroring the play button pinned
			// left-middle 15 units in below.
			rect.pivot = rect.anchorMax = rect.anchorMin = new Vector2(1, 0.5f);
			rect.sizeDelta = new Vector2(75, 16);
			rect.anchoredPosition = Vector2.left * 15;
			audioPrefab.PlayButton.MainGraphic.SetNativeSize();
			// 按钮填到左侧
			var play = btn2.Element.Rect;
			play.pivot = play.anchorMax = play.anchorMin = Vector2.up * 0.5f;
			play.anchoredPosition = Vector2.right * 15;
			Component.ResolvePool(audioPrefab, "");

			// 最后是特效的
			var re = Object.Instantiate(prefabBody, Rect.transform);
			var fxObj = re.gameObject;
			// Destroy removes only the copied ResourceContentBehaviour component, keeping the
			// cloned hierarchy for the effect template.
			Object.Destroy(re);
			var fxPrefab = fxObj.AddComponent<ResourceFxBehaviour>();
			fxPrefab.gameObject.SetActive(true);
			fxPrefab.name = "fxPrefab";
			// Wiring by child index depends on the generic template's order: child 0 is the label,
			// child 1 the main graphic, plus an Image/Thumbnail path.
			fxPrefab.mainGraphic = fxPrefab.transform.GetChild(1).GetComponent<MaskableGraphic>();
			fxPrefab.label = fxPrefab.transform.GetChild(0).GetComponent<Text>();
			fxPrefab.thumbnail = fxPrefab.transform.Find("Image/Thumbnail").GetComponent<RawImage>();
			Component.ResolvePool(fxPrefab, "");
			// assign resources table
			Component.Init();
		}

		internal void DrawList(AnimizAssetInfo[] lst)
		{
			ClearList();
			AppendList(lst);
		}

		internal void AppendList(AnimizAssetInfo[] lst)
		{
			// Incoming assets whose md5 is already in the view are dropped, but entries of lst are
			// not checked against each other. So lst [A, B, B] against a view holding A appends B
			// twice.
			var assets = lst.ToList();
			var md5s = this.Component.currentView.Select(c => c.md5).ToList();
			assets.RemoveAll(i => md5s.Contains(i.md5));
			this.Component.currentView.AddRange(assets);
			Component.SetDirty();
		}

		internal void ClearList()
		{
			Component.currentView.Clear();
			Component.SetDirty();
		}
	}
}
