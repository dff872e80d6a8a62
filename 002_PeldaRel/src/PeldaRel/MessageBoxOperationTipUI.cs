/*
 * Pop-up tip shown at a given position, with an optional fixed size. Pointer enter and exit events
 * track whether the mouse is over it. Any left click made outside the tip closes it on the next
 * Update.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PeldaRel
{
	public class MessageBoxOperationTipUI : MessageBoxGeneric, IPointerEnterHandler, IPointerExitHandler
	{
		private bool isEnter;

		void Update()
		{
			if (!isEnter && Input.GetMouseButtonDown(0))
			{
				gameObject.SetActive(false);
			}
		}

		public void Show(string message, Vector2 position, Vector2 size)
		{
			this.onShowMsgBox(message, null);
			// onShowMsgBox has just activated the object, so the tip is turned off while it is
			// resized and turned on again afterwards.
			gameObject.SetActive(false);
			if (size == default)
			{
				// Height fits the text plus 55. For example, a preferred height of 40 gives a tip
				// height of 95.
				Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, msgText.preferredHeight + 55);
				msgText.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, msgText.preferredHeight);
			}
			else
			{
				Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
				Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
				msgText.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, msgText.preferredHeight);
			}
			gameObject.SetActive(true);
			this.Rect.anchoredPosition = position;
		}

		public void OnPointerEnter(PointerEventData pointerEventData)
		{
			isEnter = true;
		}

		public void OnPointerExit(PointerEventData pointerEventData)
		{
			isEnter = false;
		}
	}
}
