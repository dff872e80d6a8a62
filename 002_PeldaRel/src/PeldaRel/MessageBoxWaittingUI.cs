/*
 * Each frame, Update polls the exit check and hides the box once it returns true. The Cancel
 * button is shown only when a cancel action is passed to Show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel
{
	public class MessageBoxWaittingUI : MessageBoxGeneric
	{
		private Action onCancel;
		private Func<bool> exitCheck;

		internal void SendClick()
		{
			// The box is hidden before onCancel runs.
			this.gameObject.SetActive(false);
			this.onCancel?.Invoke();
		}

		private void Update()
		{
			if (exitCheck != null && exitCheck())
			{
				gameObject.SetActive(false);
			}
		}

		internal void Show(string msg, string title, Func<bool> exitbox, Action onCancel)
		{
			this.onCancel = onCancel;
			exitCheck = exitbox;
			btn.gameObject.SetActive(onCancel != null);
			this.onShowMsgBox(msg, title);
		}
	}
}
