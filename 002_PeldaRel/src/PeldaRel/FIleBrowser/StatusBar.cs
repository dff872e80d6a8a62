/*
 * Interprets the selecting and opening of list entries according to the browser's mode. It passes
 * extension and viewing changes between the status bar UI and the browser.
 */
using UnityGUIFramework.Core;
using UnityGUIFramework;
using UnityGUIFramework.Essential;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.Common;
using PeldaRel.UI;
using PeldaRel.UI.Common;
using Object = UnityEngine.Object;

namespace PeldaRel.FIleBrowser
{
    class StatusBar : UGUILayout
    {
        FileBrowser fileBrowser;
        internal StatusBarUI statusBarUI;
        private FileViewingMethod viewingMethod;
        protected override IEnumerator checkMe()
        {
            yield return null;  //采用这个方法可以让uil先生成子级

            if (Element == null)
            {
                fileBrowser = GlobalCanvas.Singleton.fileBrowser;
                Element = statusBarUI = UIMgr.Load<StatusBarUI>(Parent.Rect);
                statusBarUI.statusBar = this;
            }
        }

        /// <summary>
        /// In folder mode, any selected entry becomes the chosen folder and its name is shown. In
        /// the other modes, an existing file fills the name field, while any other path, such as a
        /// folder, is only stored as selectedFolderPath.
        /// </summary>
        internal void SelectFile(string path)
        {
            if (fileBrowser.FileBrowserMode == FileBrowserMode.SelectFolder)
            {
                statusBarUI.fileNameInputField.text = Path.GetFileName(path);
                statusBarUI.selectedFolderPath = path;
            }
            else
            {
                if (File.Exists(path))
                {
                    statusBarUI.fileNameInputField.text = Path.GetFileName(path);
                }
                else
                {
                    statusBarUI.selectedFolderPath = path;
                }
            }
        }

        /// <summary>
        /// Opening a directory always navigates into it. A path that is not a directory is opened
        /// or saved depending on the mode; in folder mode it does nothing.
        /// </summary>
        internal void OpenFile(string path)
        {
            if (Directory.Exists(path))
            {
                fileBrowser.OpenFolder(path);
            }
            else
            {
                if (fileBrowser.FileBrowserMode == FileBrowserMode.OpenFile)
                {
                    statusBarUI.OpenFile(path);
                }
                else if (fileBrowser.FileBrowserMode == FileBrowserMode.SaveFile)
                {
                    statusBarUI.Save(path);
                }
            }
        }

        internal List<string> GetExtensions()
        {
            return statusBarUI.GetExtension();
        }

        /// <summary>
        /// Stored here and forwarded so the file list redraws with the new method.
        /// </summary>
        internal void SetViewingMethod(FileViewingMethod viewingMethod)
        {
            this.viewingMethod = viewingMethod;
            fileBrowser.SetViewingMethod(viewingMethod);
        }
    }
}
