/*
 * Small tip box with a title, a message and a 24×24 close button that hides the layout. Its
 * anchors and pivot are moved to the bottom-left so a tip can be placed at a given point. It has
 * no extra elements and no buttons to round.
 */
using QualaDex.Serializable;
using System.Collections;
using UnityEngine;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;

namespace PeldaRel
{
	public class MessageBoxOperationTip : MessageBoxCommon<MessageBoxOperationTipUI>
	{
		private Button close;
		public MessageBoxOperationTip() : base("信息盒子 - 操作提示", UGUILayoutOptions.Size(282, 124, 4), UGUILayoutOptions.Background(new Color(0.23f, 0.23f, 0.24f), "BackGround_RectBox_8"))
		{
			var spr = ResMgr.Load<Sprite>("CloseWindow");
			close = new Button("", spr, Close, new Vector2(), false, UGUILayoutOptions.Size(24, 24, 2, -5, -5));
			close.Transition = ButtonColorBlock.Transparent;
			var cs = ResMgr.Load<ColorProfile>("Settings/OperationTipCloseColors");
			// When the color profile cannot be loaded, the close button keeps its transparent
			// transition and default foreground.
			if (cs != null)
			{
				close.Foreground = new ButtonColorBlock()
				{
					Deactived = cs["Deactived"],
					Actived = cs["Actived"],
					Hovered = cs["Hovered"],
					Normal = cs["Normal"],
				};
			}
			this.AddElements(this.titleLabel, this.msgField, close);
		}

		protected override IEnumerator CreateElements()
		{
			yield return base.CreateElements();
			// With anchors and pivot at zero, anchoredPosition counts from the parent's
			// bottom-left corner to the tip's bottom-left corner.
			this.Rect.anchorMax = this.Rect.pivot = this.Rect.anchorMin = Vector2.zero;
		}

		protected override IEnumerator createOthers()
		{
			yield break;
		}

		/// <summary>
		/// Returning null makes the base class skip the rounded-sprite step.
		/// </summary>
		protected override ButtonUI[] getMsgBtns()
		{
			return null;
		}

		protected override IEnumerator AfterCheckUI()
		{
			yield return base.AfterCheckUI();
		}

		private void Close()
		{
			SetVisible(false);
		}
	}
}
