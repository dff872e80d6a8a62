/*
 * Shared base for the message boxes. While enabled, it brings up the global grey background when
 * the canvas is ready and draws above its siblings. When shown, it fills in the texts and grows
 * taller to fit the message.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel
{
	public class MessageBoxGeneric : UIElement
	{
		internal Text titleText, msgText;
		internal ButtonUI btn;

        protected override void OnEnable()
        {
            if (UI.GlobalCanvas.isReady)
                UI.GlobalCanvas.SetGreyBackgroundActive(true);
            // Later siblings render on top, so the box covers the rest of the canvas.
            transform.SetAsLastSibling();
            Rect.anchoredPosition = UnityEngine.Vector2.zero;
        }

        protected override void OnDisable()
		{
            transform.SetSiblingIndex(1);
			btn?.onGraphicStateChanged.Invoke(GraphicState.Normal);
		}

		protected void onShowMsgBox(string msg, string title)
		{
			this.titleText.text = title;
			this.msgText.text = msg;
			// For example, a preferred height of 80 gives a difference of 30 and a box height of
			// 203; a height of 50 or less keeps 173.
			var dif = msgText.preferredHeight - 50;
			if (dif > 0)
				this.Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 173 + dif);
			else
				this.Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 173);
			gameObject.SetActive(true);
		}
	}
}
