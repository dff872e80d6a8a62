/*
 * Show makes visible only the buttons whose flags are set, stores the callback and displays the
 * box. Send hides the box and reports the pressed button. Disabling the box resets every button to
 * its Normal graphic state.
 */
using UnityGUIFramework.Essential;

namespace PeldaRel
{
	public class MessageBoxCustomButtonsUI : MessageBoxGeneric
	{
		internal ButtonUI btnYes, btnNo, btnCancel;

        private System.Action<MessageBoxButtons> callback;

        protected override void OnDisable()
		{
			ClearButtonState();
		}

        //针对不同按钮显示
        public void Show(string msg, string title, MessageBoxButtons btns,System.Action<MessageBoxButtons> callback)
        {
            // For example, Yes|No shows Yes and No and hides Cancel.
            btnYes.gameObject.SetActive(btns.HasFlag(MessageBoxButtons.Yes));
            btnNo.gameObject.SetActive(btns.HasFlag(MessageBoxButtons.No));
            btnCancel.gameObject.SetActive(btns.HasFlag(MessageBoxButtons.Cancel));
            this.callback = callback;
            onShowMsgBox(msg, title);
        }

        internal void Send(MessageBoxButtons button)
        {
            // Deactivating first runs OnDisable, so button states are reset before the callback
            // runs.
            gameObject.SetActive(false);
            this.callback?.Invoke(button);
        }

		private void ClearButtonState()
		{
			btnYes.onGraphicStateChanged.Invoke(GraphicState.Normal);
			btnNo.onGraphicStateChanged.Invoke(GraphicState.Normal);
			btnCancel.onGraphicStateChanged.Invoke(GraphicState.Normal);
		}
	}
}
