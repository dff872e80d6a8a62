/*
 * Show sets the toggle's label and initial state, stores the callback and displays the box. The
 * label and state are set only when those components are present. Send hides the box, then passes
 * both the pressed button and the toggle's current value to the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Essential;
using Toggle = UnityEngine.UI.Toggle;

namespace PeldaRel
{
	public class MessageBoxYesNoToggleUI : MessageBoxGeneric
	{
		internal ButtonUI btnYes, btnNo;
		internal Toggle Toggle;
		internal Text ToggleText;
        private System.Action<MessageBoxButtons,bool> callback;

		protected override void OnDisable()
		{
			ClearButtonState();
		}

		public void Show(string msg, string title,string toggletex,bool ison, System.Action<MessageBoxButtons,bool> callback)
		{
            if (ToggleText)
                ToggleText.text = toggletex;
            if (Toggle)
                Toggle.isOn = ison;
            this.callback = callback;
			onShowMsgBox(msg, title);
		}

		internal void Send(MessageBoxButtons button)
        {
            gameObject.SetActive(false);
            // Toggle.isOn is read when the button is pressed, so it reflects any change the user
            // made.
            this.callback?.Invoke(button, this.Toggle.isOn);
        }

		internal void toggleValueChanged(bool value)
        {
        }

		private void ClearButtonState()
		{
			// Called from OnDisable so both buttons return to Normal when the box hides.
			btnYes.onGraphicStateChanged.Invoke(GraphicState.Normal);
			btnNo.onGraphicStateChanged.Invoke(GraphicState.Normal);
		}
	}
}
