/*
 * Shows every cut texture from VisionMovieDirectorTextureSheet as a grid of preview items, taken
 * from a DataStrcu pool built on a template prefab. Start fills the grid row by row, left to
 * right. It spreads leftover width between the columns and then hides the scrollbar. Clicking an
 * item calls Use, which deactivates the browser's GameObject.
 */
using System.Linq;
using Medias.Textures;
using PeldaRel.GameFrame;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using Button = UnityEngine.UI.Button;

[Alias(prefabName = "GlobalUI/AssetPreviewBrowser")]
public class MediaBrowser : UIElement
{

	[SerializeField]
	MediaBrowserItemPreview prefab;
	[SerializeField]
	Scrollbar slider;
	[SerializeField]
	VisionSearchField searchField;
	[SerializeField]
	Button close;

	DataStrcu<MediaBrowserItemPreview> ds;
	protected override void Start()
	{
		ds = new();
		ds.prefab = prefab;
		// The template itself stays hidden so only the pooled items appear in the grid.
		prefab.gameObject.SetActive(false);

		searchField.OnKeyWordChanged.AddListener(keywordChanged);
		close.onClick.AddListener(closeWindowClick);
		var cutinfos = VisionMovieDirectorTextureSheet.Instance.CutTextures.ToArray();
		var count = cutinfos.Length;

		var windowsize = (prefab.transform.parent as RectTransform).rect.width;
		var itemsize = prefab.Rect.rect.size;
		// Counts how many item widths fit in the window, with at least one column: a 650-wide
		// window with 200-wide items gives 3 columns, leaving 50 to spread as 25 per gap.
		var colums = Mathf.Max(1, (int)(windowsize / itemsize.x));
		var surplus = windowsize - colums * itemsize.x;
		// Leftover width is shared between the gaps, e.g. 20 / 3 per gap; with a single column
		// there is no gap to share it.
		surplus = colums > 1 ? surplus / (colums - 1) : 0;
		var caret = Vector2.zero;

		for (int i = 0; i < count; i++)
		{
			var info = cutinfos[i];

			var item = ds.GetT();
			item.Prepare();
			ds.alreadyDisplay.Add(item);
			// Item i goes to column i % colums and row i / colums. With 3 columns, item 4 lands in
			// column 1, row 1. Rows step down by item height plus 5.
			var j = i % colums;
			var k = i / colums;
			caret = Vector2.right * j * (itemsize.x + surplus) + Vector2.down * k * (itemsize.y + 5);
			item.SetPosition(caret);
			item.SetTexture(info.Value);
			// Titles count from 1, so the first texture is "纹理_1".
			item.SetTitle($"纹理_{i + 1}");
		}
		slider.gameObject.SetActive(false);
	}

	private void closeWindowClick()
	{
		//显示纹理的地方不再是单例窗口，避免因为relation uuid太相同导致预览界面BUG
	}

	private void keywordChanged(string arg0)
	{

	}

	internal void Use(MediaBrowserItemPreview item)
	{
		gameObject.SetActive(false);
	}
}
