/*
 * Wraps the breadcrumb path display: it places its UI inside the search bar's path box and
 * forwards DrawList to it.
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

namespace PeldaRel.FIleBrowser
{
    class FilePathList : UGUILayout
    {
        internal FilePathListUI filePathListUI;
        internal SearchBar searchBar;
        public FilePathList(string name, SearchBar searchBar, params UGUILayoutOption[] options)
         : base(name, options)
        {
            this.searchBar = searchBar;
        }

        protected override IEnumerator checkMe()
        {
            yield return null;  //采用这个方法可以让uil先生成子级

            if (Element == null)
            {
                // Parented to the search bar's PathBox, so SearchBar.checkMe must already have
                // created searchBarUI when this runs.
                Element = filePathListUI = UIMgr.Load<FilePathListUI>(searchBar.searchBarUI.PathBox);
                UpdateGUIOptions();

            }
        }

        internal void DrawList(string path)
        {
            filePathListUI.DrawList(path);
        }
    }
}
