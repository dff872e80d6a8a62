/*
 * Holds the editor's top navigation strip: a navigator, an edit tip and a canvas-capture tip. Each
 * Show method hides the navigator and reveals one tip, and the matching Hide method hides that tip
 * and brings the navigator back. After its elements are created, the bar registers itself as the
 * editor's NavigationBar.
 */
using System;
using System.Collections;
using PeldaRel.UI.Common;
using static PeldaRelEditor;
using UnityEngine;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.EditorUI
{
    class EditorNavigationBar : UGUILayout
    {
        internal EditorNavigator editorNavigator;
        internal EditorTip editorTip;
        internal CanvasEditorTip canvasEditorTip; // 捕获画布元素模式下的提示UI

        public EditorNavigationBar(string name, params UGUILayoutOption[] options) : base(name, options)
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            editorNavigator = new EditorNavigator("导航");
            editorTip = new EditorTip();
            canvasEditorTip = new CanvasEditorTip();
            AddElements(editorNavigator, canvasEditorTip, editorTip);
        }

        protected override IEnumerator CreateElements()
        {
            yield return base.CreateElements();
            // This is assigned only after the base coroutine has finished, so the child elements
            // already exist when other code reaches them through Editor.NavigationBar.
            Editor.NavigationBar = this;
        }

        /// <summary>
        /// 显示编辑提示UI
        /// </summary>
        /// <param name="isShow">是否显示提示文本</param>
        internal void ShowEditTip(string text, bool isShow, Action callback = null)
        {
            editorNavigator.SetVisible(false);
            // The tip content is initialized before the tip is made visible. The callback is
            // handed to the tip UI unchanged and may be null.
            editorTip.tipUI.Initialize(text, isShow, callback);
            editorTip.SetVisible(true);
        }

        /// <summary>
        /// 隐藏编辑提示UI, 并且显示编辑导航
        /// </summary>
        internal void HideEditTip()
        {
            editorTip.SetVisible(false);
            editorNavigator.SetVisible(true);
        }

        /// <summary>
        /// 显示截图元素的提示UI
        /// </summary>
        internal void ShowCanvasEditorTip()
        {
            editorNavigator.SetVisible(false);
            canvasEditorTip.SetVisible(true);
        }

        /// <summary>
        /// 隐藏截取画布的提示UI
        /// </summary>
        internal void HideCanvasEditorTip()
        {
            canvasEditorTip.SetVisible(false);
            editorNavigator.SetVisible(true);
        }
    }
}
