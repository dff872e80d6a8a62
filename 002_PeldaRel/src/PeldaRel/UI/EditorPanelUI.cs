/*
 * Gives the panel's component a full-size translucent overlay that stays hidden until
 * SetMaskActive shows it.
 */
using UnityEngine;
using UnityGUIFramework.Core;
using UnityEngine.UI;

namespace PeldaRel.UI
{
	public class EditorPanelUI : UIElement
	{
		internal EditorPanel dataObject;
		Image mask;

		protected override void Start()
		{
			CreateMask();
		}
		void CreateMask()
        {
			var maskRT = new GameObject("Mask").AddComponent<RectTransform>();
			maskRT.SetParent(transform);
			maskRT.anchorMin = Vector2.zero;
			maskRT.anchorMax = Vector2.one;
			maskRT.offsetMin = maskRT.offsetMax = Vector2.zero;
			mask = maskRT.gameObject.AddComponent<Image>();
			mask.sprite = ResMgr.Load<Sprite>("BackGround_Rect_8");
			mask.color = new Color(0, 0, 0, 0.2f);
			mask.type = Image.Type.Sliced;
			mask.gameObject.SetActive(false);
		}
		internal void SetMaskActive(bool value)
        {
			// Moving the mask to the last sibling draws it over children added after Start;
			// calling this before Start has run finds mask still null.
			mask.transform.SetAsLastSibling();
			mask.gameObject.SetActive(value);
		}
	}
}
