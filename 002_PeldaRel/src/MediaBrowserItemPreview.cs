/*
 * Grid entry for MediaBrowser that shows one texture and a title. It activates on Prepare,
 * deactivates on Recycle, and on pointer down passes itself to the nearest MediaBrowser ancestor
 * through Use. Its own graphic is fully opaque while the selected flag is set and has alpha 0
 * otherwise, so it works as a selection highlight.
 */
using UnityEngine;
using UnityGUIFramework.Essential;
using PeldaRel;
using UnityEngine.UI;
using Medias.Textures;

public class MediaBrowserItemPreview : Interactable, IObjectPoolObject
{
	[SerializeField]
	RawImage texture;
	[SerializeField]
	Text title;

	MaskableGraphic mainGraphic;
	protected override void Start()
	{
		mainGraphic = gameObject.GetComponent<MaskableGraphic>();
		onGraphicStateChanged.AddListener(graphicStateChanged);
	}

	private void graphicStateChanged(GraphicState state)
	{
		// Only the alpha changes, so the graphic's RGB color set in the prefab is kept.
		var a = state.HasFlag(GraphicState.selected) ? 1f : 0;
		var c = mainGraphic.color;
		c.a = a;
		mainGraphic.color = c;
	}

	protected override void onPointerDown()
	{

		GetComponentInParent<MediaBrowser>().Use(this);
	}
	public void OnInstantiate()
	{
	}

	public void Prepare()
	{
		gameObject.SetActive(true);
	}

	public void Recycle()
	{
		gameObject.SetActive(false);
	}

	internal void SetPosition(Vector2 caret)
	{
		Rect.anchoredPosition = caret;
	}

	internal void SetTexture(Texture value)
	{
		texture.texture = value;
	}

	internal void SetTitle(string v)
	{
		title.text = v;
	}
}
