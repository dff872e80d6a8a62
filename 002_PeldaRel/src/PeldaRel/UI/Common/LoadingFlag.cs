/*
 * Wraps the loading-flag prefab as a layout element, loading it once under the parent a frame
 * after the first check; SetLoadingText forwards to it and needs that load done first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityGUIFramework.Core;

namespace PeldaRel.UI.Common
{
    class LoadingFlag : UGUILayout
    {
        LoadingFlagUI loadingFlagUI;

        protected override IEnumerator checkMe()
        {
            yield return null;
            if (Element == null)
            {
                Element = loadingFlagUI = UIMgr.Load<LoadingFlagUI>(Parent.Rect);
                UpdateGUIOptions();
            }
        }

        internal void SetLoadingText(string text)
        {
            loadingFlagUI.SetLoadingText(text);
        }
    }
}
