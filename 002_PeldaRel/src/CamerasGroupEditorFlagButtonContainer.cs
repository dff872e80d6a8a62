/*
 * Fades a UI CanvasGroup on hover. The group goes fully opaque while the pointer is over it and
 * returns to the configured lower alpha on exit. Enabling the component also applies the lower
 * alpha, because OnPointerExit ignores its null argument.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CamerasGroupEditorFlagButtonContainer : RectMonoBehaviour , IPointerEnterHandler, IPointerExitHandler
{
	[SerializeField] private CanvasGroup group;

	[SerializeField, Range(0.01f, 0.8f)] private float alpha = 0.5f;

	protected override void OnEnable()
	{
		OnPointerExit(null);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		group.alpha = 1;
	}

    public void OnPointerExit(PointerEventData eventData)
    {
        group.alpha = this.alpha;
    }
}
