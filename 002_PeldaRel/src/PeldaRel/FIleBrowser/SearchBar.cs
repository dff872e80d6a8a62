/*
 * Loads the search bar UI into its parent and sizes its history dropdown from the path box. It
 * forwards search, clear and refresh requests to the browser.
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

namespace PeldaRel.FIleBrowser
{
    class SearchBar : UGUILayout
    {
        FileBrowser fileBrowser;
        internal SearchBarUI searchBarUI;

        protected override IEnumerator checkMe()
        {
            yield return null;  //采用这个方法可以让uil先生成子级

            if (Element == null)
            {
                fileBrowser = GlobalCanvas.Singleton.fileBrowser;
                Element = searchBarUI = UIMgr.Load<SearchBarUI>(Parent.Rect);
                searchBarUI.searchBar = this;

                float pathBoxWidth = searchBarUI.PathBox.rect.width;
                // The dropdown's left edge is offset by the path box width minus 48, so a box 400
                // wide gives an offsetMin x of -352. Its height is then set to 130.
                searchBarUI.SearchHistoryTemplate.offsetMin = new Vector2(-(pathBoxWidth - 48), -14);
                searchBarUI.SearchHistoryTemplate.offsetMax = new Vector2(38, -14);
                searchBarUI.SearchHistoryTemplate.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 130);
            }
        }

        internal void SearchFile(string key)
        {
            fileBrowser.SearchFile(key);
        }

        internal void ClearSearchBar()
        {
            searchBarUI.ClearSearchBar();
        }

        internal void RefreshFileList(string path)
        {
            fileBrowser.RefreshFileList(path);
        }
    }
}
