/*
 * Builds a message box layout from a title label and a message label, then creates the box's UI
 * component of type T. It gives that component a sliced background and an edge frame that covers
 * it exactly. Each subclass supplies two hooks: createOthers builds its own extra elements, and
 * getMsgBtns returns the buttons that get a rounded sprite. After the check phase, the labels'
 * Text components are handed to the box.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using QualaDex.Serializable;
using Image = UnityEngine.UI.Image;

namespace PeldaRel
{
    public abstract class MessageBoxCommon<T> : UGUILayout where T : MessageBoxGeneric
    {
        public T MsgBox;

		protected Label titleLabel, msgField;

		protected abstract IEnumerator createOthers();

		protected abstract ButtonUI[] getMsgBtns();

		public MessageBoxCommon(string name, params UGUILayoutOption[] opts) : base(name, opts)
		{
			this.titleLabel = new Label("Title", Color.white, fontsize: 15,  textalignment: TextAnchor.MiddleLeft, opts: UGUILayoutOptions.Height(20, 1, 15, 20, -20));
			this.msgField = new Label("This is an message.", Color.white, fontsize: 13, lineSpacing: 1.5F, textalignment: TextAnchor.MiddleLeft, opts: UGUILayoutOptions.Padding(20, 20, 55, 67));
			this.AddElements(this.titleLabel, this.msgField);
		}

		protected override IEnumerator CreateElements()
        {
			// Element and MsgBox point to the same new instance, and everything below reads
			// MsgBox, so it must be set first.
			this.Element = MsgBox = this.CreateBlankInstance<T>();
			this.UpdateGUIOptions();
			var bg = MsgBox.gameObject.AddComponent<Image>();
			bg.sprite = ResMgr.Load<Sprite>("rectangle_r8");
			bg.type = Image.Type.Sliced;
			bg.color = ResMgr.GenericColors["背景1"];

			var edgr = new GameObject("Edge Frame", typeof(Image));
			edgr.transform.SetParent(MsgBox.transform);
			RectTransform rtrans = edgr.GetComponent<RectTransform>();
			rtrans.anchorMin = Vector2.zero;
			rtrans.anchorMax = Vector2.one;
			// With anchors spanning 0 to 1 and zero offsets, the frame covers the box exactly.
			rtrans.offsetMin = rtrans.offsetMax = Vector2.zero;
			var bgr = edgr.GetComponent<Image>();
			bgr.sprite = ResMgr.Load<Sprite>("BackGround_RectBox2_8");
			bgr.type = Image.Type.Sliced;
			bgr.color = ResMgr.Load<ColorProfile>("Settings/FileBrowserColors")["提示弹窗边框颜色"];

			// The subclass elements are created here, and getMsgBtns reads their Element, so the
			// buttons are fetched only after this step.
			yield return this.createOthers();
			var btns = getMsgBtns();
			// A null array, as from the operation tip, skips the rounding step.
			if (btns != null)
			{
				var sp = ResMgr.Load<Sprite>("rectangle_r6");
				System.Action<ButtonUI> setRounded = (btn) =>
				{
					btn.MainGraphic.sprite = sp;
					btn.MainGraphic.type = Image.Type.Sliced;
				};
				foreach (var btn in btns)
				{
					setRounded(btn);
				}
			}
        }

		protected override IEnumerator AfterCheckUI()
		{
			MsgBox.titleText = titleLabel.Text;
			MsgBox.msgText = msgField.Text;
			if (Element == null)
			{
				yield return null;
			}
		}
	}
}
