/*
 * Lays out resource category toggles in one row, taking items from Source.Pool; categories that do
 * not fit go into a dropdown opened from a 26-unit square button at the right end. UpdateDirty
 * only stores the list and sets a flag, and the rebuild runs in the next Update. Each rebuild
 * recycles every shown item, refits the row and selects the first item. On overflow it also builds
 * the caption, dropdown panel and option template the first time they are needed.
 */
using QualaDex;
using QualaDex.Serializable;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using Evravel.AnimizRest;
using Image = UnityEngine.UI.Image;
using ToggleGroup = UnityGUIFramework.Essential.ToggleGroup;

namespace PeldaRel.UI.EditorUI
{
	/// <summary>
	/// ResourcePanel分类框体在列表模式下的表现
	/// </summary>
	internal class ResourcePanelCategoryBehaviour : RectMonoBehaviour
	{
		/// <summary>
		/// Supplies the item pool and the category-activated callback; Refresh dereferences it once
		/// a list is set.
		/// </summary>
		internal ResourcePanelCategory Source;
		/// <summary>
		/// Null until a refresh first overflows and the caption is created.
		/// </summary>
		public CategoriesLister DropDownlister { get; private set; }
		List<ResourceCategory> lst;
		bool isDirty;
		List<ResourceCategoryUI> displayed = new List<ResourceCategoryUI>();
		DropDownCaptionUI Caption;
		DropDownPanelUI DropDownPanel;
		ToggleUI captionToggle;

		void Update()
		{
			if (isDirty)
				Refresh();
		}

		/// <summary>
		/// Deferring to Update means several calls in one frame cost one layout pass, using the
		/// width current at that time.
		/// </summary>
		public void UpdateDirty(List<ResourceCategory> lst)
		{
			this.lst = lst;
			isDirty = true;
		}

		void DropDownActiveNewCatelog()
		{
			Source.OnActiveNewCategory?.Invoke(DropDownlister.Actived.name);
		}

		void Refresh()
		{
			// Nothing is laid out until UpdateDirty supplies a list, and the dirty flag stays set.
			if (lst is null)
				return;
			// 先回收
			foreach (var each in displayed)
				RecycleItem(each);
			displayed.Clear();
			// 进行布局
			var nowWidth = Rect.rect.width;
			List<ResourceCategory> overflow = new List<ResourceCategory>();
			// Example with width 300 and items 80 wide: after three items the width goes
			// 300→215→130→45. The fourth passes the 31 check, but 45-80 is negative, so it is
			// recycled into overflow. Because nowWidth stays at -35, every later item overflows
			// too.
			foreach (var each in lst)
			{
				// 一律留出26单位
				if (nowWidth < 26f + 5)
				{
					overflow.Add(each);
				}
				else
				{
					var ui = Source.Pool.Pop();
					ui.Prepare();
					ui.Renew(each);
					nowWidth -= ui.Rect.rect.width;
					if (nowWidth < 0)
					{
						RecycleItem(ui);
						overflow.Add(each);
					}
					else
					{
						nowWidth -= 5;
						displayed.Add(ui);
					}
				}
			}
			isDirty = false;
			if (displayed.Count <= 0)
				return;
			// Selects the first visible category after each rebuild that shows at least one item.
			displayed[0].onValueChanged.Invoke(true);
// 超出部分合并仅显示在下拉列表中
if (overflow.Count > 0)
			{
				if (Caption == null)
					CreateCaption();
				Caption.gameObject.SetActive(true);
				FlatAlreadyDisplayedAndDropBlock();
				DropDownlister.SourceData = overflow;
			}
			else
			{
				Caption?.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Shares the leftover width equally among shown items after reserving 26 for the caption
		/// and 5 per item. Example: width 300 with three items of 80 gives 300-26-240-15 = 19, so
		/// each grows by about 6.33; no leftover leaves the widths unchanged.
		/// </summary>
		void FlatAlreadyDisplayedAndDropBlock()
		{
			var nowWidth = Rect.rect.width;   // Gameobject必然已经Active
			nowWidth -= 26f;
			foreach (var each in displayed)
				nowWidth -= each.Rect.rect.width;
			nowWidth -= displayed.Count * 5;
			if (nowWidth > 0)
			{
				var exact = nowWidth / displayed.Count;
				foreach (var each in displayed)
					each.ExpandWidth(exact);
			}
		}

		/// <summary>
		/// Items are reset before returning to the shared pool, both on teardown and when a trial
		/// item does not fit.
		/// </summary>
		void RecycleItem(ResourceCategoryUI item)
		{
			item.Recycle();
			Source.Pool.Push(item);
		}

		void CreateCaption()
		{
			// separate transform
			var trans = createBlankRect(this.transform);
			// attach Behaviour
			Caption = trans.gameObject.AddComponent<DropDownCaptionUI>();
			// layout
			trans.pivot = trans.anchorMax = trans.anchorMin = Vector2.up * 0.5f + Vector2.right;
			trans.sizeDelta = Vector2.one * 26;
			trans.anchoredPosition = Vector2.zero;
			// bg style
			var background = trans.gameObject.AddComponent<Image>();
			background.sprite = ResMgr.Load<Sprite>("rectangle_r6");
			background.type = Image.Type.Sliced;
			trans.name = "更多选择";
			var key = AM3D.program.App.Setting.Get<ColorProfile>("素材分类Toggle颜色");    // Dropdown与toggle使用相同配色
			background.color = key["Normal"];
			background.raycastTarget = true;

			// caption style
			var display = createBlankRect(trans).gameObject.AddComponent<Image>();
			display.sprite = ResMgr.Load<Sprite>("CategoriesDropDownIcon");
			display.color = Color.white;
			display.SetNativeSize();
			captionToggle = display.gameObject.AddComponent<ToggleUI>();
			display.raycastTarget = false;
			display.name = "Dropdown Icon";
			ToggleGroup.TeamUp(captionToggle);

			CreateDropDown();
		}

		void CreateDropDown()
		{
			// separate transform
			var trans = createBlankRect(Caption.Rect);
			// attach panel
			DropDownPanel = trans.gameObject.AddComponent<DropDownPanelUI>();
			// small linking
			Caption.panel = DropDownPanel;
			// layout
			trans.anchoredPosition = Vector2.zero;
			// bg style
			var background = trans.gameObject.AddComponent<Image>();
			background.sprite = ResMgr.Load<Sprite>("rectangle_r6");
			var key = AM3D.program.App.Setting.Get<ColorProfile>("素材分类Toggle颜色");    // Dropdown与toggle使用相同配色
			background.color = key["Normal"];
			background.type = Image.Type.Sliced;
			trans.name = "下拉模板";
			// layout
			trans.anchorMin = trans.anchorMax = Vector2.right;
			trans.pivot = Vector2.one;
			trans.sizeDelta = new Vector2(110, 120);
			trans.anchoredPosition = Vector2.down * 5;
			DropDownPanel.Init();

			// separate transform
			trans = createBlankRect(trans);
			trans.name = "其他选项";
			trans.anchorMin = Vector2.zero;
			trans.anchorMax = Vector2.one;
			trans.pivot = Vector2.zero;
			// A 5-unit inset leaves 100×110 inside the 110×120 panel, matching the 100-wide
			// options.
			trans.offsetMin = Vector2.one * 5;
			trans.offsetMax = Vector2.one * -5;
			// attach panel
			DropDownlister = trans.gameObject.AddComponent<CategoriesLister>();
			// layout
			DropDownlister.Size = new Vector2(100, 30);
			DropDownlister.Spacing = Vector2.up * 5;
			DropDownlister.Parent = DropDownPanel;
			DropDownlister.onSelectNewItem = DropDownActiveNewCatelog;
			// prefab
			DropDownlister.Prefab = CreatePrefab();
		}

		/// <summary>
		/// Builds the option template: a label starting 30 units from the left and a check mark
		/// inside that strip. It is returned inactive so the template itself never shows.
		/// </summary>
		DropDownLi CreatePrefab()
		{
			// separate transform
			var trans = createBlankRect(DropDownlister.transform);
			trans.sizeDelta = new Vector2(100, 30);
			// attach panel
			var self = trans.gameObject.AddComponent<ResourceCategoryOptionLi>();
			var rotNgon = trans.gameObject.AddComponent<Image>();
			rotNgon.sprite = ResMgr.Load<Sprite>("rectangle_r6");
			rotNgon.type = Image.Type.Sliced;

			// separate transform
			trans = createBlankRect(trans);
			// attach Text
			var display = trans.gameObject.AddComponent<Text>();
			// relayout text
			trans.anchorMin = Vector2.zero;
			trans.anchorMax = Vector2.one;
			trans.offsetMin = Vector2.right * 30;
			trans.offsetMax = Vector2.zero;
			RectTransformUtil_UnityGUIFramework.SetAsDefaultValue(display);
			display.alignment = TextAnchor.MiddleLeft;
			display.fontSize = 13;
			display.color = Color.white;

			// attach Selected Graphic
			trans = createBlankRect(trans.parent);
			var so = trans.gameObject.AddComponent<Image>();
			so.sprite = ResMgr.Load<Sprite>("DropDownCheckOn");
			so.SetNativeSize();
			trans.pivot = trans.anchorMax = trans.anchorMin = Vector2.up * 0.5f;
			// Centres the check mark in the left 30 units; a 14-wide sprite gets offset (30-14)/2
			// = 8 and spans 8 to 22.
			trans.anchoredPosition = Vector2.right * (30 - trans.rect.width) * 0.5f;

			self.mainGraphic = rotNgon;
			self.SelectedGraphic = so;
			self.label = display;
			var colors = ButtonColorBlock.Transparent;
			colors.Hovered = ResMgr.GenericColors["下拉框区块填充颜色"];
			self.Colors = colors;

			self.gameObject.SetActive(false);
			return self;
		}

		RectTransform createBlankRect(Transform parent)
		{
			var holder = new GameObject();
			// SetParent keeps world position by default, so local position and scale are reset to
			// put the rect at the parent's origin.
			holder.transform.SetParent(parent);
			var result = EvravelHelper.RawComponent<RectTransform>(holder);
			holder.transform.localPosition = Vector3.zero;
			holder.transform.localScale = Vector3.one;
			RectTransformUtil_UnityGUIFramework.SetAsDefaultValue(result);
			return result;
		}

		internal void ResetSelectedCategory()
		{
			// Indexes the first shown item directly, so a prior Refresh must have displayed at
			// least one.
			displayed[0].onValueChanged.Invoke(true);
		}
	}
}
