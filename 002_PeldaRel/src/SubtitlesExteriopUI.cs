/*
 * Layout for the subtitle appearance tab. checkMe waits one frame, then loads the settings panel
 * under the parent once and makes it the element; after creation, the panel downloads the subtitle
 * style. The other methods forward to the panel, so they need checkMe to have run first.
 */
using System.Collections;
using UnityGUIFramework.Core;
using UnityEngine;
using UnityGUIFramework.Essential;
using PeldaRel;
using PeldaRel.UI.Setting;

public class SubtitlesExteriopUI : UGUILayout
{
    //字幕样式界
    private SubtitlesSettingPanel settingPanelUI;

    public SubtitlesExteriopUI() : base("字幕外观")
    {

    }
    protected override IEnumerator checkMe()
    {
        yield return null;
        if (Element == null)
        {
            settingPanelUI = UIMgr.Load<SubtitlesSettingPanel>(Parent.Rect);
            Element = settingPanelUI;
            UpdateGUIOptions();
        }
    }
    protected override IEnumerator AfterCreateUI()
    {
        yield return base.AfterCreateUI();
        DownloadSubtitleStyle();
    }

    private void DownloadSubtitleStyle()
    {
        settingPanelUI.DownloadSubtitleStyle();
    }
    internal void OpenSubtitleStylePanel()
    {
        settingPanelUI.OpenSubtitleStylePanel();
    }

    internal void RefreshPanel()
    {
        settingPanelUI.RefreshPanel();
    }
}
