/*
 * Layout entry that creates one hidden text message box a frame after layout, then fills it with a
 * message and type on request.
 */
using System.Collections;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EditorUI
{
    internal class TextMessageBox : UGUILayout
    {
        internal TextMessageBoxUI TextMessageBoxUI;

        public TextMessageBox( params UGUILayoutOption[] options) : base("Text Message Box",  options)
        {
        }

        protected override IEnumerator checkMe()
        {
            yield return null;
            if (!Element)
            {
                Element = TextMessageBoxUI = UIMgr.Load<TextMessageBoxUI>(Parent.Rect);
                //通过Element进行自定义的处理部分
                UpdateGUIOptions();
                // The box starts hidden, so it is not visible until it is shown elsewhere.
                SetVisible(false);
            }
        }

        /// <summary>
        /// TextMessageBoxUI is assigned only by checkMe, so this must not be called before the
        /// element has been created.
        /// </summary>
        internal void SetMessageBox(string message, MessageType messageType)
        {
            TextMessageBoxUI.Initialize(message, messageType);
        }
    }
}
