/*
 * Yes/No box whose button row also holds a 151×32 slot for a checkbox. After the row is built,
 * createOthers fills the slot with a copy of the global Toggle prefab stretched over it. It then
 * passes that toggle, its first child Text and the two buttons to the box. The box later reports
 * the button pressed together with the toggle's state.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using Image = UnityEngine.UI.Image;
using Toggle = UnityEngine.UI.Toggle;
using Button = UnityGUIFramework.Essential.Button;

namespace PeldaRel
{
    public class MessageBoxYesNoToggle : MessageBoxCommon<MessageBoxYesNoToggleUI>
    {
        private UGUILayout buttonsContain;
        private Button yesButton, noButton;
        private UGUILayout toggleRoot;

        public MessageBoxYesNoToggle() : base("信息盒子 - TOGGLE", UGUILayoutOptions.Size(380, 173, 4))
        {
            this.buttonsContain = new UGUILayout("MessageBox Buttons", UGUILayoutOptions.Height(32, 7, 15, 20, -20), UGUILayoutOptions.AutoLayoutHorizon(15));
            // MsgBox is null until creation, so early clicks are ignored.
            this.yesButton = new Button("是", null, () => MsgBox?.Send(MessageBoxButtons.Yes), new Vector2(72, 32), true, UGUILayoutOptions.AutoLayoutElement());
            this.noButton = new Button("否", null, () => MsgBox?.Send(MessageBoxButtons.No), new Vector2(72, 32), true, UGUILayoutOptions.AutoLayoutElement());
            this.toggleRoot = new UGUILayout("Check Box", UGUILayoutOptions.Size(151,32,3));
            this.buttonsContain.AddElements(toggleRoot, noButton, yesButton);
            this.AddElements(this.titleLabel, this.msgField, this.buttonsContain);
        }
        protected override IEnumerator createOthers()
        {
            // The row must exist before its toggle slot's Rect can be used below.
            yield return buttonsContain.CheckUI();
            var txcont = toggleRoot.Rect;
            var img = txcont.gameObject.AddComponent<Image>();
            // The slot gets an Image with alpha 0, so it draws nothing.
            img.color = new Color(1, 1, 1, 0);
            Toggle ga = UnityEngine.Object.Instantiate(ResMgr.Load<Toggle>("GlobalUI/Toggle"), txcont);
            ga.name = "CheckOn?";
            RectTransform rect = ga.transform as RectTransform;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            // Zero anchorMin, anchorMax of one and zero offsets make the toggle fill the slot
            // exactly.
            rect.pivot = Vector2.zero;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
            MsgBox.Toggle = ga;
            ga.gameObject.SetActive(true);
            // The label is taken as the first Text found under the toggle.
            Text checkText = rect.GetComponentInChildren<Text>();
            MsgBox.ToggleText = checkText;
            MsgBox.btnYes = this.yesButton.Element as ButtonUI;
            MsgBox.btnNo = this.noButton.Element as ButtonUI;
            MsgBox.Toggle.onValueChanged.AddListener(MsgBox.toggleValueChanged);
            
        }

        protected override ButtonUI[] getMsgBtns() => new ButtonUI[] { yesButton.Element as ButtonUI, noButton.Element as ButtonUI };
    }
}
