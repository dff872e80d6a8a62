/*
 * Wraps the sort bar UI and forwards sort requests to the browser. It also holds the current sort
 * status, which FileBrowser saves and restores around a refresh.
 */
using UnityGUIFramework.Core;
using UnityGUIFramework;
using UnityGUIFramework.Essential;
using QualaDex;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PeldaRel.UI;
using PeldaRel.UI.Common;
using static UnityEngine.RectTransform;

namespace PeldaRel.FIleBrowser
{
    class SortBar : UGUILayout
    {
        FileBrowser fileBrowser;
        SortBarUI sortBarUI;
        private SortStatus sortStatus;

        /// <summary>
        /// The setter only stores the value; FileBrowser.RefreshFileList calls RefreshUI after
        /// setting it.
        /// </summary>
        internal SortStatus CurSortStatus
        {
            get => sortStatus;
            set
            {
                sortStatus = value;
            }
        }

        protected override IEnumerator checkMe()
        {
            yield return null;  //采用这个方法可以让uil先生成子级

            if (Element == null)
            {
                fileBrowser = GlobalCanvas.Singleton.fileBrowser;
                Element = sortBarUI = UIMgr.Load<SortBarUI>(Parent.Rect);
                sortBarUI.sortBar = this;
                // Marked as an auto-layout element so the content bar's vertical auto layout
                // places it above the scroll view.
                UGUILayoutOptions.MarkAsAutoLayoutElement(Element);
            }
        }

        internal void InitializeUI()
        {
            sortBarUI.Initialize();
        }

        internal void RefreshUI()
        {
            sortBarUI.RefreshUI();
        }

        internal void SortFileList(SortStatus sortStatus)
        {
            fileBrowser.SortFileList(sortStatus);
        }

        internal void SetInteractable(bool value)
        {
            sortBarUI.SetInteractable(value);
        }
    }
}
