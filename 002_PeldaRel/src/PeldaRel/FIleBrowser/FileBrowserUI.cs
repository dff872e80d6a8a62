/*
 * Root panel of the file browser: when enabled it moves to the last sibling so it draws over the
 * other children of its parent, and when disabled it moves back to sibling index 1.
 */
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.FIleBrowser
{
    /// <summary>
    /// 文件浏览器根 UI
    /// 
    /// 功能：文件浏览器
    /// </summary>
    [Alias(prefabName = "FileBrowser/FileBrowser")]
    internal class FileBrowserUI : UIElement
    {
        protected override void OnEnable()
        {
            // 不遮挡主程序
            transform.SetAsLastSibling();
        }

        protected override void OnDisable()
        {
            // 遮挡主界面
            transform.SetSiblingIndex(1);
        }

    }


}
