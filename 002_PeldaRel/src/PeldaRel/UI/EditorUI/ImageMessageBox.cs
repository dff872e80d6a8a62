/*
 * Wraps an image message box. After one frame, checkMe loads ImageMessageBoxUI under the parent,
 * applies the layout options and hides it. SetMessageBox passes the message, texture and buttons
 * straight to that element.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EditorUI
{
    class ImageMessageBox : UGUILayout
    {
        internal ImageMessageBoxUI ImageMessageBoxUI;

        public ImageMessageBox(params UGUILayoutOption[] options) : base("Image Message Box", options)
        {

        }


        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                Element = ImageMessageBoxUI = UIMgr.Load<ImageMessageBoxUI>(Parent.Rect);
                UpdateGUIOptions();
                SetVisible(false);
            }
        }

        internal void SetMessageBox(string message, Texture texture, params MessageButtonArgument[] buttonArguments)
        {
            ImageMessageBoxUI.Initialize(message, texture, buttonArguments);
        }
    }
}
