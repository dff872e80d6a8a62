/*
 * Hosts the message boxes. checkMe creates a blank MessageBoxViewUI one frame later and applies
 * the layout options, leaving it visible. The two draw methods forward text or image boxes to that
 * element.
 */
using System.Collections;
using UnityEngine;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EditorUI
{
    class MessageBoxView : UGUILayout
    {
        internal MessageBoxViewUI MessageBoxViewUI;

        public MessageBoxView(string name, params UGUILayoutOption[] options) : base(name, options)
        {
        }

        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                Element = MessageBoxViewUI = CreateBlankInstance<MessageBoxViewUI>();
                UpdateGUIOptions();
            }
        }

        internal void DrawTextMessageBox(string message, MessageType messageType)
        {
            MessageBoxViewUI.DrawTextMessageBox(message, messageType);
        }

        internal void DrawImageMessageBox(string message, Texture texture, params MessageButtonArgument[] buttonArguments)
        {
            MessageBoxViewUI.DrawImageMessageBox(message, texture, buttonArguments);
        }
    }
}
