/*
 * A layout wrapper that stores a button's color, text, text style and click action. It hands them
 * to a pooled UpdateButtonCom when the layout is first checked.
 */
namespace PeldaRel.UI.ServiceUI
{
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityGUIFramework.Core;
    using UnityGUIFramework.Essential;

    /// <summary>
    /// 按钮布局
    /// </summary>
    internal class UpdateButton : UGUILayout
    {
        /// <summary>
        /// Null until checkMe has run. UpdateWindow reaches through this field to relabel and
        /// disable the button, so those calls must come after creation.
        /// </summary>
        internal UpdateButtonCom updateButtonCom;
        private Color color;
        private bool isHideRectBox;
        private string text;
        private string textStyle;
        private Action onClick;
        public UpdateButton(string name, Color color, bool isHideRectBox, Action onClick, string text, string textStyle, 
            params UGUILayoutOption[] options)
            : base(name, options)
        {
            this.color = color;
            this.isHideRectBox = isHideRectBox;
            this.text = text;
            this.textStyle = textStyle;
            this.onClick = onClick;
        }

        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                // Loaded once under the parent's rect and initialized with the layout name. It is
                // then marked for auto layout before the options are applied.
                updateButtonCom = UIMgr.Load<UpdateButtonCom>(Parent.Rect);
                updateButtonCom.Initialize(this.name, color, isHideRectBox, onClick, text, textStyle);
                Element = updateButtonCom;

                UGUILayoutOptions.MarkAsAutoLayoutElement(Element);
                UpdateGUIOptions();
            }
        }
    }
}
