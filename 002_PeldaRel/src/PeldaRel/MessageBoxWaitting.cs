/*
 * Waiting box with an optional Cancel button. A click on Cancel calls SendClick on the box, which
 * hides it and runs the cancel action.
 */
using System.Collections;
using UnityEngine;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel
{
    public class MessageBoxWaitting : MessageBoxCommon<MessageBoxWaittingUI>
    {
		private Button cancelButton;

		public MessageBoxWaitting() : base("信息盒子 - 等待", UGUILayoutOptions.Size(380, 173, 4))
		{
			cancelButton = new Button("取消", null, onCancelButtonClicked, new Vector2(), true, UGUILayoutOptions.Size(72, 32, 7, 0, 15));
			this.AddElements(cancelButton);
		}

		private void onCancelButtonClicked()
		{
			MsgBox?.SendClick();
		}

		protected override IEnumerator createOthers()
		{
			yield return cancelButton.CheckUI();
		}

		protected override ButtonUI[] getMsgBtns() => new ButtonUI[] { cancelButton.Element as ButtonUI };

		protected override IEnumerator AfterCheckUI()
		{
			yield return base.AfterCheckUI();
			// Show uses btn to hide Cancel when no cancel action is given, and the base OnDisable
			// resets its state.
			MsgBox.btn = cancelButton.Element as ButtonUI;
		}
	}
}
