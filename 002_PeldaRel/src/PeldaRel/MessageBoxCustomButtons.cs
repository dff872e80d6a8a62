/*
 * Lays out a title, a message and a horizontal row of Cancel, No and Yes buttons. Each button
 * click calls Send on the box with its MessageBoxButtons value.
 */
using System.Collections;
using UnityEngine;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel
{
    public class MessageBoxCustomButtons : MessageBoxCommon<MessageBoxCustomButtonsUI>
    {
		private UGUILayout buttonsContain;
		private Button yesButton, noButton, cancelButton;

		public MessageBoxCustomButtons() : base("信息盒子 - BTNS", UGUILayoutOptions.Size(380, 173, 4))
		{
			this.buttonsContain = new UGUILayout("MessageBox Buttons", UGUILayoutOptions.Height(32, 7, 15, 20, -20), UGUILayoutOptions.AutoLayoutHorizon(15));
			// MsgBox stays null until CreateElements runs, so a click before then does nothing.
			this.yesButton = new Button("是", null, () => MsgBox?.Send(MessageBoxButtons.Yes), new Vector2(72, 32), true, UGUILayoutOptions.AutoLayoutElement());
			this.noButton = new Button("否", null, () => MsgBox?.Send(MessageBoxButtons.No), new Vector2(72, 32), true, UGUILayoutOptions.AutoLayoutElement());
			this.cancelButton = new Button("取消", null, () => MsgBox?.Send(MessageBoxButtons.Cancel), new Vector2(72, 32), true, UGUILayoutOptions.AutoLayoutElement());
			this.buttonsContain.AddElements(cancelButton, noButton, yesButton);
			this.AddElements(this.titleLabel, this.msgField, this.buttonsContain);
		}

		protected override IEnumerator createOthers()
		{
			// Building the row also creates the three ButtonUI elements that getMsgBtns and
			// AfterCheckUI read.
			yield return buttonsContain.CheckUI();
		}

		protected override ButtonUI[] getMsgBtns() => new ButtonUI[] { cancelButton.Element as ButtonUI, yesButton.Element as ButtonUI, noButton.Element as ButtonUI };

		protected override IEnumerator AfterCheckUI()
		{
			// The base labels are wired first, then the button references that Show and
			// ClearButtonState need.
			yield return base.AfterCheckUI();
			MsgBox.btnCancel = cancelButton.Element as ButtonUI;
			MsgBox.btnYes = yesButton.Element as ButtonUI;
			MsgBox.btnNo = noButton.Element as ButtonUI;
		}
	}
}
