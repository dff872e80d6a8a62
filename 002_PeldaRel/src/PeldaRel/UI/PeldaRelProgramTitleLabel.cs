/*
 * A grey title label that starts with a fixed string. UpdateText resizes it and then shows the
 * save name from the editor's save and load component. GetDisplayText builds a separate string
 * from the program name and, when ready, the editor description.
 */
using System;
using System.Net.Sockets;
using Evravel.AnimizRest;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityGUIFramework.Core;
using UnityGUIFramework.Essential;
using Object = UnityEngine.Object;

namespace PeldaRel.UI
{
    internal class PeldaRelProgramTitleLabel : Label
    {
        public PeldaRelProgramTitleLabel(int fontSize = 14, FontStyle fontStyle = FontStyle.Normal, float lineSpacing = 1f, bool supportRichText = false, TextAnchor align = TextAnchor.MiddleCenter, HorizontalWrapMode horizontalWrap = HorizontalWrapMode.Overflow, VerticalWrapMode verticalWrap = VerticalWrapMode.Truncate, Font font = null, bool rayCastTarget = false, bool maskable = true, params UGUILayoutOption[] opts) : base("示例3D", fontSize, fontStyle, lineSpacing, supportRichText, align, horizontalWrap, verticalWrap, font, rayCastTarget, maskable, opts)
        {

        }
        public void UpdateText()
        {
            // The width is read from Text.preferredWidth for the text the label holds when the
            // call begins. The height is always set to 13.
            float w = Text.preferredWidth;
            Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, w);
            Rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 13); ;
            Text.text = PeldaRelEditor.Editor.SaveAndLoad.GetSaveName();
            Text.color = new Color(0.47f, 0.47f, 0.47f);
        }
        public string GetDisplayText()
        {
            // This string only has the editor description added after a space once
            // PeldaRelEditor.isEditorReady is true.
            string pname = AM3D.program.ToString();
            if (PeldaRelEditor.isEditorReady)
            {
                pname += " " + PeldaRelEditor.Editor.GetEditorDesc();
            }
            return pname;
        }
    }
}
